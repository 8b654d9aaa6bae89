// Stand-in for the Unity engine's player loop (UnityEngine): the live objects, MonoBehaviour messages
// in Unity's order (Awake, OnEnable, Start, rigidbodies moved by their velocity, Update, coroutines,
// animation, LateUpdate, OnGUI, then the frame's Destroy calls), scene loading through scenes that the host registers, and the static
// services Time, Input, Screen, Application, PlayerPrefs, Debug and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The engine's side: what Unity's player does between the game's calls. The host
	/// (the example, a test) registers scenes, feeds input and runs the frames.</summary>
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static int suspended;
		static string pendingScene;
		internal static string sceneName = "";
		internal static bool quitRequested;

		/// <summary>Where log lines go; the host may point it elsewhere.</summary>
		public static TextWriter Out = Console.Out;
		/// <summary>Exceptions that a message threw; Unity logs them and runs on, and so does this.</summary>
		public static int ExceptionCount;
		public static bool QuitRequested { get { return quitRequested; } }

		internal class Invocation { public string method; public float time; public float repeat; }

		/// <summary>The scene's objects: prefab assets and their children are not among them.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToList(); } }

		/// <summary>Takes an object out of the scene as a prefab asset: it gets no messages and no
		/// search finds it; Instantiate makes live copies of it.</summary>
		public static void MakeAsset(GameObject g) { g.isAsset = true; }
		internal static void Register(GameObject g) { objects.Add(g); }

		public static bool IsEngineComponent(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>The project's script execution order: a type with a higher number gets each
		/// message after those with lower ones (0 by default), as Unity's project settings say.</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
		static int Order(MonoBehaviour mb) { int o; return ExecutionOrder.TryGetValue(mb.GetType(), out o) ? o : 0; }

		/// <summary>Clears everything: objects, scenes, time, input and the stored quit request.</summary>
		public static void Reset()
		{
			objects.Clear(); scenes.Clear(); destroyQueue.Clear();
			pendingScene = null; sceneName = ""; quitRequested = false; ExceptionCount = 0; suspended = 0;
			Time.Reset(); Input.Reset(); Screen.Reset();
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>Opens a scene at once: the objects it builds get Awake and OnEnable once all are
		/// built, as when Unity loads a scene.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject g in Objects.Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(g);
			sceneName = name;
			Suspended(build);
		}

		/// <summary>Runs an action that makes objects, then wakes them as Unity does once a scene or
		/// prefab copy is complete.</summary>
		static void Suspended(Action build)
		{
			int count = objects.Count;
			suspended++;
			try { build(); } finally { suspended--; }
			if (suspended == 0) WakeAll(objects.Skip(count).Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToList());
		}

		static void WakeAll(List<GameObject> made)
		{
			List<MonoBehaviour> behaviours = made.SelectMany(g => g.components.OfType<MonoBehaviour>()).OrderBy(Order).ToList();
			foreach (MonoBehaviour mb in behaviours)
				if (!mb.awoken && mb.gameObject.activeInHierarchy) { mb.awoken = true; Message(mb, "Awake"); }
			foreach (MonoBehaviour mb in behaviours)
				if (mb.isActiveAndEnabled) Message(mb, "OnEnable");
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (suspended > 0 || mb == null || !c.gameObject.activeInHierarchy || c.transform.root.gameObject.isAsset) return;
			mb.awoken = true;
			Message(mb, "Awake");
			if (mb.isActiveAndEnabled) Message(mb, "OnEnable");
		}

		internal static List<Behaviour> ActiveBehaviours(GameObject g)
		{
			List<Behaviour> list = new List<Behaviour>();
			Collect(g, list);
			return list;
		}
		static void Collect(GameObject g, List<Behaviour> list)
		{
			if (!g.activeInHierarchy) return;
			list.AddRange(g.components.OfType<Behaviour>().Where(b => (b is MonoBehaviour || b is Animator) && b.enabled && !b.destroyed));
			foreach (Transform c in g.transform.children) Collect(c.gameObject, list);
		}
		static void Subtree(GameObject g, List<MonoBehaviour> list)
		{
			list.AddRange(g.components.OfType<MonoBehaviour>().Where(b => !b.destroyed));
			foreach (Transform c in g.transform.children) Subtree(c.gameObject, list);
		}

		internal static void OnActivationChanged(GameObject g, List<Behaviour> before)
		{
			if (suspended > 0 || g.transform.root.gameObject.isAsset) return;
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			Subtree(g, all);
			foreach (MonoBehaviour mb in all)
				if (!mb.awoken && mb.gameObject.activeInHierarchy) { mb.awoken = true; Message(mb, "Awake"); }
			List<Behaviour> after = ActiveBehaviours(g);
			foreach (MonoBehaviour mb in before.Except(after).OfType<MonoBehaviour>())
			{
				Message(mb, "OnDisable");
				if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
			}
			foreach (MonoBehaviour mb in after.Except(before).OfType<MonoBehaviour>()) Message(mb, "OnEnable");
			// An animator that comes back starts over from its default state and parameters.
			foreach (Animator a in after.Except(before).OfType<Animator>()) a.Rebind();
		}

		internal static void OnEnabledChanged(Behaviour b, bool was)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || suspended > 0 || was == b.isActiveAndEnabled) return;
			Message(mb, was ? "OnDisable" : "OnEnable");
		}

		// ---- messages -------------------------------------------------------------------------

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		static MethodInfo[] Methods(Type t, string name)
		{
			MethodInfo[] found;
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name);
			if (!methodCache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
					list.AddRange(x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls a message on a behaviour, as Unity does: with the arguments where the method
		/// takes them, else without. An exception is logged, and the frame goes on.</summary>
		internal static bool Message(Component c, string name, object[] args = null)
		{
			args = args ?? new object[0];
			MethodInfo m = Methods(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length)
				?? Methods(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static object Call(MonoBehaviour c, string name)
		{
			MethodInfo m = Methods(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m == null ? null : m.Invoke(c, null);
		}

		/// <summary>Sends a message to every active behaviour, as for application pause and quit.</summary>
		public static void Broadcast(string name, params object[] args)
		{
			foreach (GameObject g in Objects.Where(g => g.activeInHierarchy))
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
					if (mb.isActiveAndEnabled) Message(mb, name, args);
		}

		/// <summary>Delivers a physics message between an object and another's collider as the engine
		/// would, to both sides (each collider's object, and the object of the rigidbody it belongs
		/// to): OnCollision* with a Collision, OnTrigger* with the other collider. A collider that is
		/// switched off, or whose object is inactive, touches nothing.</summary>
		public static void SendPhysicsMessage(GameObject target, string message, Collider other)
		{
			Collider own = target.components.OfType<Collider>().FirstOrDefault() ?? target.GetComponent<Collider>();
			if (new[] { own, other }.Any(c => c != null && (!c.enabled || !c.gameObject.activeInHierarchy))) return;
			foreach (KeyValuePair<GameObject, Collider> side in new[] { new KeyValuePair<GameObject, Collider>(target, other), new KeyValuePair<GameObject, Collider>(other.gameObject, own) })
			{
				object arg = message.StartsWith("OnCollision") ? (object)new Collision(side.Value) : side.Value;
				GameObject body = side.Key;
				while (body != null && !body.components.OfType<Rigidbody>().Any()) body = body.transform.parent != null ? body.transform.parent.gameObject : null;
				foreach (GameObject receiver in new[] { side.Key, body }.Where(g => g != null).Distinct())
					foreach (MonoBehaviour mb in receiver.components.OfType<MonoBehaviour>().ToList())
						if (mb.isActiveAndEnabled) Message(mb, message, new[] { arg });
			}
		}

		// ---- the frame ------------------------------------------------------------------------

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }

			foreach (MonoBehaviour mb in Live())
				if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Message(mb, "Start"); }
			foreach (GameObject g in Objects.Where(g => g.activeInHierarchy))
				foreach (Rigidbody r in g.components.OfType<Rigidbody>().ToList())
					if (!r.isKinematic) r.Move(Time.deltaTime);
			foreach (MonoBehaviour mb in Live())
				if (mb.started && mb.isActiveAndEnabled) Message(mb, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (GameObject g in Objects.Where(g => g.activeInHierarchy))
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
					if (b.enabled && b is IAnimated) ((IAnimated)b).Advance(Time.deltaTime);
			foreach (MonoBehaviour mb in Live())
				if (mb.started && mb.isActiveAndEnabled) Message(mb, "LateUpdate");
			foreach (MonoBehaviour mb in Live())
				if (mb.started && mb.isActiveAndEnabled) Message(mb, "OnGUI");
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToList())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
		}

		static List<MonoBehaviour> Live()
		{
			return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).OrderBy(Order).ToList();
		}

		/// <summary>The app goes to the background or comes back: OnApplicationPause reaches every
		/// object, and the stored preferences are written, as on a phone.</summary>
		public static void Pause(bool pause)
		{
			Broadcast("OnApplicationPause", pause);
			if (pause) PlayerPrefs.Save();
		}

		/// <summary>The app closes: OnApplicationQuit reaches every object, then the preferences are
		/// written.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---- coroutines and Invoke -------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			Resume(c);
			return c;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is float) return Time.time >= (float)w;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Live())
				foreach (Coroutine c in mb.coroutines.ToList())
					if (!c.done && Ready(c, endOfFrame)) Resume(c);
		}

		static void Resume(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.Stop(); return; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.waitingOn = y is WaitForSeconds ? (object)(Time.time + ((WaitForSeconds)y).seconds) : y;
				return;
			}
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in Live())
				foreach (Invocation i in mb.invocations.ToList())
					if (i.time <= Time.time && mb.isActiveAndEnabled)
					{
						if (i.repeat < 0) mb.invocations.Remove(i); else i.time += Mathf.Max(i.repeat, 0.0001f);
						Message(mb, i.method);
					}
		}

		// ---- Destroy and Instantiate -----------------------------------------------------------

		internal static void Destroy(Object o, float t)
		{
			if (!ReferenceEquals(o, null)) destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
				foreach (Component c in g.components.ToList().AsEnumerable().Reverse()) if (!(c is Transform)) DestroyNow(c);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				g.transform.destroyed = true;
				g.destroyed = true;
				objects.Remove(g);
				return;
			}
			Component comp = o as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			MonoBehaviour mb = comp as MonoBehaviour;
			if (mb != null)
			{
				if (mb.isActiveAndEnabled) Message(mb, "OnDisable");
				if (mb.awoken) Message(mb, "OnDestroy");
				mb.coroutines.Clear();
			}
			o.destroyed = true;
			if (comp != null) comp.gameObject.components.Remove(comp);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				Object asset = original.CloneObject();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Object copy = null;
			Suspended(() =>
			{
				copy = original.CloneObject();
				GameObject root = copy as GameObject ?? ((Component)copy).gameObject;
				root.name = (original is GameObject ? (GameObject)original : ((Component)original).gameObject).name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			});
			return copy;
		}

		/// <summary>Copies a GameObject and its children with their components; references inside the
		/// copied hierarchy point at the copies, as Unity's Instantiate does.</summary>
		internal static GameObject CloneHierarchy(GameObject source, Transform parent)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = MakeCopies(source, parent, map);
			foreach (KeyValuePair<object, object> pair in map.ToList())
				if (pair.Key is Component) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
			return copy;
		}

		static GameObject MakeCopies(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, isPlaceholder = source.isPlaceholder };
			copy.activeFlag = source.activeFlag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Component c in source.components.Skip(1))
			{
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToList()) MakeCopies(child.gameObject, copy.transform, map);
			return copy;
		}

		static readonly HashSet<Type> baseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
		{
			bool engine = IsEngineComponent(source.GetType());
			for (Type t = source.GetType(); !baseTypes.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(source), map));
			if (source is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)source).enabled;
			copy.CopyFrom(source);
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			if (v is Array)
			{
				Array a = (Array)v, c = Array.CreateInstance(v.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
				return c;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList c = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) c.Add(CopyValue(o, map));
				return c;
			}
			if (!v.GetType().IsSerializable) return v;
			object copy = Activator.CreateInstance(v.GetType(), true);
			map[v] = copy;
			for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}
	}

	/// <summary>An engine component that the frame advances: Animation and Animator.</summary>
	internal interface IAnimated { void Advance(float dt); }

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt; deltaTime = dt * timeScale;
			time += deltaTime; unscaledTime += dt; realtimeSinceStartup += dt; frameCount++;
		}
		internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, S = 115, Mouse0 = 323, Mouse1 = 324 }

	/// <summary>The frame's input, as the host feeds it: touches, the mouse following the first touch
	/// as on a phone, and keys.</summary>
	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseHeld, mouseDown, mouseUp;
		public static Vector3 mousePosition { get; private set; }
		/// <summary>The text typed in this frame.</summary>
		public static string inputString { get; private set; } = "";
		public static Vector3 acceleration = new Vector3(0, 0, -1);
		public static bool multiTouchEnabled = true;

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int i) { return current[i]; }
		public static bool GetMouseButton(int b) { return b == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && mouseUp; }
		public static bool GetKey(KeyCode k) { return keysDown.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }

		/// <summary>Sets this frame's touches; the mouse follows the first.</summary>
		public static void SetTouches(params Touch[] t)
		{
			current = t;
			if (t.Length == 0) { mouseDown = false; mouseUp = false; mouseHeld = false; return; }
			mousePosition = t[0].position;
			mouseDown = t[0].phase == TouchPhase.Began;
			mouseUp = t[0].phase == TouchPhase.Ended || t[0].phase == TouchPhase.Canceled;
			mouseHeld = !mouseUp;
		}
		/// <summary>A key goes down in this frame.</summary>
		public static void PressKey(KeyCode k) { keysDown.Add(k); }
		/// <summary>Text is typed in this frame.</summary>
		public static void TypeText(string text) { inputString = text; }
		internal static void EndFrame() { keysDown.Clear(); inputString = ""; }
		internal static void Reset() { inputString = ""; current = new Touch[0]; keysDown.Clear(); mouseHeld = mouseDown = mouseUp = false; mousePosition = Vector3.zero; }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	/// <summary>A phone screen: turning it between portrait and landscape swaps its sides.</summary>
	public static class Screen
	{
		static ScreenOrientation orient = ScreenOrientation.Portrait;
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi = 320;
		public static ScreenOrientation orientation
		{
			get { return orient; }
			set
			{
				orient = value;
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				if (value != ScreenOrientation.AutoRotation && landscape != (width > height)) { int w = width; width = height; height = w; }
			}
		}
		internal static void Reset() { width = 1080; height = 1920; orient = ScreenOrientation.Portrait; }
		static Screen() { Reset(); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string loadedLevelName { get { return Engine.sceneName; } }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static void Quit() { Engine.quitRequested = true; }
		public static void OpenURL(string url) { Engine.Out.WriteLine("[Application] OpenURL " + url); }
		public static void CaptureScreenshot(string file, int superSize) { Engine.Out.WriteLine("[Application] CaptureScreenshot " + file); }
	}

	/// <summary>Stored preferences in a file (the setting GAMES_PREFS names it; playerprefs.txt in
	/// the working folder by default), written on Save, pause and quit, read at first use.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		public static string FilePath { get { return Environment.GetEnvironmentVariable("GAMES_PREFS") ?? "playerprefs.txt"; } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split(new[] { '\t' }, 3);
						if (p.Length < 3) continue;
						string key = Uri.UnescapeDataString(p[0]), v = Uri.UnescapeDataString(p[2]);
						values[key] = p[1] == "i" ? (object)int.Parse(v) : p[1] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
					}
				return values;
			}
		}

		/// <summary>Forgets what was read, so that the next use reads the file again (a restart).</summary>
		public static void Reload() { values = null; }

		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : def; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float def) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : def; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : def; }
		public static void SetInt(string key, int v) { Values[key] = v; }
		public static void SetFloat(string key, float v) { Values[key] = v; }
		public static void SetString(string key, string v) { Values[key] = v ?? ""; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Out.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Engine.Out.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Engine.Out.WriteLine("[Error] " + message); }
		/// <summary>The exception with the game's frames, up to where the engine called it.</summary>
		public static void LogException(Exception e)
		{
			Engine.ExceptionCount++;
			Engine.Out.WriteLine("[Exception] " + string.Join("\n", e.ToString().Split('\n').TakeWhile(l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_"))));
		}
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public struct Scene { public string name; }
	public static class SceneManager
	{
		/// <summary>The scene opens at the start of the next frame, as in Unity.</summary>
		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode) { Engine.RequestScene(name); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }
	}
}
