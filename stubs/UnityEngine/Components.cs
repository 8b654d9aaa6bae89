// Stand-in for the Unity engine's components and assets (UnityEngine): renderers and materials,
// colliders and rays (bounds computed for real), camera rays, legacy Animation with a state per clip
// name, Animator with named states and the StateMachineBehaviours that its controller registers,
// audio that plays for its clip's length, and plain particles, lights, physics bodies and GUI.
// Nothing is drawn or heard, and no physics is simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width = 1, height = 1;
		public TextureWrapMode wrapMode;
	}
	public enum TextureWrapMode { Repeat, Clamp }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Sprite : Object { public Texture2D texture; }
	public class Font : Object { }
	public class TextAsset : Object
	{
		public string text = "";
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; renderQueue = source.renderQueue; name = source.name; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { properties["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { properties["_MainTex_ST_scale"] = value; } }
		T Get<T>(string key, T def) { object v; return properties.TryGetValue(key, out v) ? (T)v : def; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetColor(string n, Color c) { properties[n] = c; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetFloat(string n, float v) { properties[n] = v; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTexture(string n, Texture t) { properties[n] = t; }
		public void SetTextureOffset(string n, Vector2 o) { if (n == "_MainTex") mainTextureOffset = o; else properties[n + "_ST_offset"] = o; }
		/// <summary>
		/// True here only once the property has been set; Unity answers whether the shader declares
		/// it, set or not.
		/// </summary>
		public bool HasProperty(string n) { return properties.ContainsKey(n); }
		public void CopyPropertiesFromMaterial(Material m) { foreach (KeyValuePair<string, object> kv in m.properties) properties[kv.Key] = kv.Value; }
		internal override Object CloneObject() { return new Material(this); }
	}

	/// <summary>A renderer of a unit mesh: its bounds are the unit cube under its transform.</summary>
	public class Renderer : Component
	{
		Material shared = new Material(Shader.Find("Standard"));
		bool instanced;
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		/// <summary>The renderer's own copy of its material, made at first use, as in Unity.</summary>
		public Material material
		{
			get { if (!instanced && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; } return shared; }
			set { shared = value; instanced = true; }
		}
		/// <summary>
		/// Only the first material of a set array is kept, while Unity keeps them all.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return new[] { shared }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }
		public Bounds bounds { get { return Collider.WorldBounds(transform, Vector3.zero, Vector3.one); } }
		internal override void CopyFrom(Component source) { instanced = false; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
	public class TrailRenderer : Renderer { public float time = 1; public void Clear() { } }
	/// <summary>
	/// SetPosition stores nothing here, while Unity keeps the point for the line.
	/// </summary>
	public class LineRenderer : Renderer { public void SetPosition(int i, Vector3 p) { } }
	public class MeshFilter : Component { }

	/// <summary>A collider: a box of its size about its centre (a unit box by default), taken as
	/// the box's world-aligned bounds for rays.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		public Bounds bounds { get { return WorldBounds(transform, LocalCenter, LocalSize); } }

		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				b.Encapsulate(t.TransformPoint(corner));
			}
			return b;
		}

		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float d;
			if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
			// The normal always points back along the ray, while Unity gives the surface normal at
			// the hit.
			hit.distance = d; hit.point = ray.GetPoint(d); hit.collider = this; hit.normal = -ray.direction;
			// The texture coordinate of a unit mesh: the hit's place across the box, 0 to 1.
			Vector3 local = transform.InverseTransformPoint(hit.point) - LocalCenter;
			Vector3 size = LocalSize;
			hit.textureCoord = new Vector2(Mathf.Clamp01(local.x / size.x + 0.5f), Mathf.Clamp01(local.y / size.y + 0.5f));
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, height, radius * 2); } }
	}
	public class MeshCollider : Collider { }

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Vector3 impulse { get { return rigidbody != null ? rigidbody.velocity * rigidbody.mass : Vector3.zero; } }
		public Vector3 relativeVelocity { get { return rigidbody != null ? rigidbody.velocity : Vector3.zero; } }
		public ContactPoint[] contacts { get { return new[] { new ContactPoint { point = collider.bounds.center, otherCollider = collider } }; } }
	}
	public struct ContactPoint { public Vector3 point, normal; public Collider otherCollider; }

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	/// <summary>A body that keeps what is set on it; forces change its velocity, nothing moves it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public float mass = 1, drag, angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			velocity += mode == ForceMode.Force ? f * dt / mass : mode == ForceMode.Acceleration ? f * dt : mode == ForceMode.Impulse ? f / mass : f;
		}
		public void AddTorque(Vector3 t) { if (!isKinematic) angularVelocity += t * Time.fixedDeltaTime / mass; }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion q) { transform.rotation = q; }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		/// <summary>The frame moves a body by its velocity, slowed by its drag; there is no gravity,
		/// and nothing collides.</summary>
		internal void Move(float dt) { velocity *= Mathf.Clamp01(1 - drag * dt); transform.position += velocity * dt; }
		public void WakeUp() { }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>Unity's built-in layers, then each other name that the game asks for gets the next
		/// user layer (from 8), as the project's layer settings would list them.</summary>
		public static int NameToLayer(string name)
		{
			int i = names.IndexOf(name);
			if (i >= 0) return i;
			while (names.Count < 8) names.Add("");
			if (names.Count >= 32) return -1;
			names.Add(name);
			return names.Count - 1;
		}
		public static int GetMask(params string[] layers) { return layers.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
		/// <summary>Names a user layer, as the project's layer settings do.</summary>
		public static void SetLayerName(int layer, string name)
		{
			while (names.Count <= layer) names.Add("");
			names[layer] = name;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers); }
		/// <summary>The nearest enabled, active collider on the mask that the ray meets.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (GameObject g in Engine.Objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
				foreach (Collider c in g.components.OfType<Collider>().ToList())
				{
					RaycastHit h;
					if (c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
				}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hit, maxDistance);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, maxDistance, layerMask); }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	/// <summary>A camera that turns screen points into rays and back, perspective or orthographic,
	/// over the whole screen.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool orthographic;
		public Color backgroundColor;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public static Camera main { get { GameObject g = GameObject.FindGameObjectWithTag("MainCamera"); return g != null ? g.GetComponent<Camera>() : null; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		Vector2 HalfExtents(float distance)
		{
			float h = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		Vector3 ViewPoint(Vector3 screen, float distance)
		{
			Vector2 e = HalfExtents(distance);
			return new Vector3((screen.x / Screen.width * 2 - 1) * e.x, (screen.y / Screen.height * 2 - 1) * e.y, distance);
		}
		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 near = transform.TransformPoint(Unscaled(ViewPoint(screen, nearClipPlane)));
			Vector3 dir = orthographic ? transform.forward : near - transform.position;
			return new Ray(near, dir);
		}
		Vector3 Unscaled(Vector3 local) { Vector3 s = transform.lossyScale; return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z); }
		public Vector3 ScreenToWorldPoint(Vector3 screen) { return transform.position + transform.rotation * ViewPoint(screen, screen.z); }
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			Vector2 e = HalfExtents(v.z);
			return new Vector3((v.x / e.x + 1) / 2 * Screen.width, (v.y / e.y + 1) / 2 * Screen.height, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 world) { Vector3 s = WorldToScreenPoint(world); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour { public float intensity = 1, range = 10; public Color color = Color.white; public LightType type = LightType.Point; }

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
	public class AudioClip : Object
	{
		public float length = 1;
		public AudioDataLoadState loadState = AudioDataLoadState.Loaded;
		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
	}

	/// <summary>A source that plays for its clip's length (or for ever, looping); nothing is heard.</summary>
	public class AudioSource : Behaviour, IAnimated
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, mute, playOnAwake = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public float time;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { time = 0; playing = true; }
		public void Stop() { playing = false; time = 0; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = true; }
		/// <summary>
		/// PlayOneShot plays nothing and changes no state here, while Unity plays the clip over
		/// whatever the source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		void IAnimated.Advance(float dt)
		{
			if (!playing) return;
			time += dt * Mathf.Abs(pitch);
			float length = clip != null ? clip.length : 0;
			if (time >= length) { if (loop && length > 0) time %= length; else Stop(); }
		}
	}
	public class AudioListener : Behaviour { public static float volume = 1; }

	/// <summary>Particles: it keeps playing once started until stopped; nothing is emitted.</summary>
	public class ParticleSystem : Component
	{
		bool playing;
		public Color startColor = Color.white;
		public float startLifetime = 5, startSpeed = 5, startSize = 1, time;
		public bool loop = true;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public MainModule main { get { return new MainModule(this); } }
		public void Play() { playing = true; }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }
		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem s) { system = s; }
			public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
			public float startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
		}
	}

	// ---- legacy Animation -----------------------------------------------------------------------

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>A clip; a blank one lasts a second.</summary>
	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode;
		public bool legacy = true;
		public float averageDuration { get { return length; } }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1, weight;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
		public float normalizedSpeed { get { return length > 0 ? speed / length : 0; } set { speed = value * length; } }
		public int layer;
		public void AddMixingTransform(Transform t) { }
		public void AddMixingTransform(Transform t, bool recursive) { }
	}

	/// <summary>Legacy animation: a state per clip name (a clip that the game names and that is not
	/// there is a blank one-second clip); playing advances time, and a clip that is not looping
	/// holds its last pose, still playing, past its end (ClampForever), unless it is set to Once.</summary>
	public class Animation : Behaviour, IAnimated, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip defaultClip;
		bool clipAssigned, started;
		/// <summary>A clip given to the animation (as its asset would) plays by itself once the
		/// animation runs; a blank one has none.</summary>
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationClip clip
		{
			// With no clip set this gives a blank state's clip, while Unity gives null.
			get { return defaultClip ?? (defaultClip = this["Take 001"].clip); }
			set { defaultClip = value; clipAssigned = value != null; if (value != null) AddClip(value, value.name); }
		}
		public void AddClip(AnimationClip c, string name) { states[name] = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode }; }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					AnimationClip c = new AnimationClip { name = name };
					states[name] = s = new AnimationState { name = name, clip = c };
				}
				return s;
			}
		}
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public AnimationClip GetClip(string name) { return this[name].clip; }

		public bool isPlaying { get { return states.Values.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }
		public bool Play() { return Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		/// <summary>Stops the others; a state that is already playing is not rewound, as in Unity.</summary>
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			// All other states stop whatever their layer or the mode, while Unity's StopSameLayer
			// stops only the states on the same layer.
			foreach (AnimationState o in states.Values) if (o != s) { o.enabled = false; o.time = 0; }
			if (!s.enabled) { s.enabled = true; s.weight = 1; }
			return true;
		}
		/// <summary>
		/// Both CrossFade overloads switch at once, as Play does, while Unity fades over the given
		/// time (0.3 seconds by default).
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		/// <summary>Plays the state alongside the others, at that weight.</summary>
		public void Blend(string name) { Blend(name, 1, 0.3f); }
		public void Blend(string name, float weight, float fade) { AnimationState s = this[name]; s.enabled = true; s.weight = weight; }
		public void CrossFade(string name, float fade) { Play(name); }
		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; s.enabled = false; s.time = 0; }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
		public void Rewind(string name) { this[name].time = 0; }
		/// <summary>
		/// Sample applies no pose here, while Unity writes the current state's pose to the
		/// transforms.
		/// </summary>
		public void Sample() { }

		void IAnimated.Advance(float dt)
		{
			if (!started && (started = true) && playAutomatically && clipAssigned && !isPlaying) Play();
			foreach (AnimationState s in states.Values.Where(s => s.enabled))
			{
				s.time += dt * s.speed;
				WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (w == WrapMode.Once && s.time >= s.length) { s.enabled = false; s.time = 0; }
			}
		}
		internal override void CopyFrom(Component source)
		{
			Animation a = (Animation)source;
			states.Clear();
			foreach (KeyValuePair<string, AnimationState> kv in a.states)
				states[kv.Key] = new AnimationState { name = kv.Value.name, clip = kv.Value.clip, speed = kv.Value.speed, wrapMode = kv.Value.wrapMode };
			defaultClip = a.defaultClip;
			clipAssigned = a.clipAssigned;
		}
	}

	// ---- Animator ------------------------------------------------------------------------------

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	/// <summary>An animator controller as its asset would give it: named states, each with a length,
	/// the state that follows when it ends (none: it holds), and its StateMachineBehaviours; the first
	/// state is the default one. A trigger leads to the state of its name, or where Transition says.</summary>
	public class RuntimeAnimatorController : Object
	{
		public class State
		{
			public string name;
			public float length = 1;
			public string next;
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}
		public readonly List<State> states = new List<State>();
		public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
		/// <summary>Transitions taken as soon as their condition on the parameters holds, from a
		/// state (or from any state, for a null one), in the order added.</summary>
		public readonly List<Tuple<string, string, Func<Animator, bool>>> conditions = new List<Tuple<string, string, Func<Animator, bool>>>();
		public void AddTransition(string from, string to, Func<Animator, bool> when) { conditions.Add(Tuple.Create(from, to, when)); }
		/// <summary>The parameters' values when the animator starts (false, 0 for the others).</summary>
		public readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
		public State AddState(string name, float length, string next, params StateMachineBehaviour[] behaviours)
		{
			State s = new State { name = name, length = length, next = next };
			s.behaviours.AddRange(behaviours);
			states.Add(s);
			return s;
		}
		internal State Find(string name) { return states.FirstOrDefault(s => s.name == name); }
	}
	public class AnimatorOverrideController : RuntimeAnimatorController { }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime;
		public float length;
		public bool IsName(string name) { return stateName == name || (stateName != null && name.EndsWith("." + stateName)); }
		public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public class Animator : Behaviour, IAnimated
	{
		RuntimeAnimatorController controller;
		RuntimeAnimatorController.State current;
		float time;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1;
		public AnimatorCullingMode cullingMode;
		public bool applyRootMotion;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set { controller = value; current = null; Rebind(); }
		}
		/// <summary>
		/// The hash is the string's GetHashCode, so its numbers differ from Unity's, which uses a
		/// hash of its own.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }

		RuntimeAnimatorController.State StateNamed(string name)
		{
			if (controller == null) controller = new RuntimeAnimatorController();
			return controller.Find(name) ?? controller.AddState(name, 1, null);
		}

		void Enter(RuntimeAnimatorController.State s)
		{
			RuntimeAnimatorController.State old = current;
			if (old != null) foreach (StateMachineBehaviour b in old.behaviours) Guard(() => b.OnStateExit(this, Info(), 0));
			current = s; time = 0;
			foreach (StateMachineBehaviour b in s.behaviours) Guard(() => b.OnStateEnter(this, Info(), 0));
		}
		/// <summary>A behaviour's exception is logged, and the frame goes on, as in Unity.</summary>
		static void Guard(Action call) { try { call(); } catch (Exception e) { Debug.LogException(e); } }
		AnimatorStateInfo Info()
		{
			return current == null ? new AnimatorStateInfo { stateName = "" }
				: new AnimatorStateInfo { stateName = current.name, length = current.length, normalizedTime = current.length > 0 ? time / current.length : 1 };
		}

		/// <summary>Plays a state from its start; a state the controller lacks is added blank, so that a
		/// blank placeholder animator follows what the game plays.</summary>
		public void Play(string name) { Play(name, -1, float.NegativeInfinity); }
		public void Play(string name, int layer) { Play(name, layer, float.NegativeInfinity); }
		/// <summary>With no time given, a state that is already playing goes on where it is.</summary>
		public void Play(string name, int layer, float normalizedTime)
		{
			RuntimeAnimatorController.State s = StateNamed(name);
			if (float.IsNegativeInfinity(normalizedTime) && s == current) return;
			Enter(s);
			time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * current.length;
		}
		/// <summary>
		/// CrossFade jumps as Play does and IsInTransition is always false, while Unity blends over
		/// the duration.
		/// </summary>
		public void CrossFade(string name, float duration) { Play(name); }
		public void SetTrigger(string name)
		{
			string target;
			if (controller != null && controller.transitions.TryGetValue(name, out target)) Enter(StateNamed(target));
			else if (controller != null && controller.Find(name) != null) Enter(controller.Find(name));
		}
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool v) { parameters[name] = v; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float v) { parameters[name] = v; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0; }
		public void SetInteger(string name, int v) { parameters[name] = v; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return Info(); }
		public bool IsInTransition(int layer) { return false; }
		/// <summary>Advances the animator by dt at once.</summary>
		public void Update(float dt) { ((IAnimated)this).Advance(dt); }
		public void Rebind()
		{
			parameters.Clear();
			if (controller == null) return;
			foreach (KeyValuePair<string, object> d in controller.defaults) parameters[d.Key] = d.Value;
			if (controller.states.Count > 0) Enter(controller.states[0]);
		}

		void IAnimated.Advance(float dt)
		{
			if (current == null) return;
			time += dt * speed;
			foreach (StateMachineBehaviour b in current.behaviours.ToList()) Guard(() => b.OnStateUpdate(this, Info(), 0));
			Tuple<string, string, Func<Animator, bool>> taken = controller.conditions.FirstOrDefault(c => (c.Item1 == null ? c.Item2 != current.name : c.Item1 == current.name) && c.Item3(this));
			if (taken != null) Enter(StateNamed(taken.Item2));
			else if (time >= current.length && current.next != null) Enter(StateNamed(current.next));
		}
		internal override void CopyFrom(Component source)
		{
			Animator a = (Animator)source;
			runtimeAnimatorController = a.controller;
		}
	}

	// ---- the rest of the scene's settings ------------------------------------------------------

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogDensity = 0.01f, ambientIntensity = 1;
		public static Color fogColor, ambientLight, ambientSkyColor, ambientGroundColor, ambientEquatorColor;
	}

	public static class Handheld
	{
		/// <summary>
		/// Only writes to the log; on a device Unity makes it vibrate.
		/// </summary>
		public static void Vibrate() { Engine.Out.WriteLine("[Device] Vibrate"); }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string method, params object[] args) { }
		/// <summary>
		/// Calls reach no Java code here: the typed Call always gives the default value, while
		/// Unity calls the Java method and returns its result.
		/// </summary>
		public T Call<T>(string method, params object[] args) { return default(T); }
		public void Dispose() { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float v) { values[name] = v; return true; }
		/// <summary>
		/// Only a value set here is found; Unity also reports the mixer's own value for an exposed
		/// parameter that was never set.
		/// </summary>
		public bool GetFloat(string name, out float v) { return values.TryGetValue(name, out v); }
	}
	public class AudioMixerGroup : Object { public AudioMixer audioMixer; }
}
