// Stand-in for the Unity engine's object model (UnityEngine): Object with Unity's "destroyed equals
// null", GameObject and Component lookup, Transform hierarchy with world and local transforms,
// Behaviour and MonoBehaviour with coroutines and Invoke. Plain: only the members that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		int id = nextId++;
		internal bool destroyed;
		string objectName = "";
		public HideFlags hideFlags;

		/// <summary>
		/// Reading or setting the name of a destroyed object still works in this stub, unlike
		/// Unity, which throws MissingReferenceException once the object is destroyed.
		/// </summary>
		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public int GetInstanceID() { return id; }
		/// <summary>
		/// Gives the short type name, as in "Player (GameObject)", while Unity prints the
		/// namespace-qualified type, as in "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>A copy of this object, for assets; GameObject and Component copy a hierarchy.</summary>
		internal virtual Object CloneObject() { Object o = (Object)MemberwiseClone(); o.id = nextId++; return o; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t) { Engine.Destroy(o, t); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, null, null, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Instantiate(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Engine.Instantiate(original, position, rotation, parent); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation, null); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		/// <summary>The array's element type is the type asked for, as in Unity.</summary>
		public static Object[] FindObjectsOfType(Type t)
		{
			Object[] found = Engine.Objects.Where(g => g.activeInHierarchy)
				.SelectMany(g => t.IsAssignableFrom(typeof(GameObject)) ? new Object[] { g } : g.components.Where(c => t.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)).ToArray())
				.ToArray();
			Object[] typed = (Object[])Array.CreateInstance(t, found.Length);
			Array.Copy(found, typed, found.Length);
			return typed;
		}
	}

	public enum HideFlags { None = 0, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool keepOnLoad, isAsset;
		/// <summary>Set on the blank objects that stand for scene and prefab data (DESIGN.md): an
		/// engine component or a named child that code asks of them is there, blank.</summary>
		public bool isPlaceholder;
		/// <summary>
		/// Any string can be assigned in this stub, unlike Unity, which raises an error for a tag
		/// that is not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept in this stub, unlike Unity, which reports an error for a layer outside 0
		/// to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>The older API: reads as activeInHierarchy, sets as SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (value == activeFlag) return;
			List<Behaviour> before = Engine.ActiveBehaviours(this);
			activeFlag = value;
			Engine.OnActivationChanged(this, before);
		}

		/// <summary>
		/// A tag that is not defined just gives false in this stub, unlike Unity, which reports
		/// that the tag is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public Component GetComponent(Type t)
		{
			Component c = components.FirstOrDefault(x => t.IsInstanceOfType(x) && !x.destroyed);
			if (c == null && isPlaceholder && Engine.IsEngineComponent(t)) c = AddComponent(t);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(x => x is T && !x.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			return found != null || !isPlaceholder ? found : GetComponent<T>();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return new T[0];
			return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
		}
		public Component[] GetComponentsInChildren(Type t) { return GetComponentsInChildren<Component>(false).Where(t.IsInstanceOfType).ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponents<T>().FirstOrDefault();
				if (c != null) return c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) received |= Engine.Message(c, method, value == null ? new object[0] : new[] { value });
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject root = Engine.Objects.FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
				Transform t = root != null ? root.transform.Find(parts[1]) : null;
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		internal override Object CloneObject() { return Engine.CloneHierarchy(this, null); }
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }
		public Component GetComponent(Type t) { return owner.GetComponent(t); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public Component[] GetComponentsInChildren(Type t) { return owner.GetComponentsInChildren(t); }
		public void SendMessage(string method) { owner.SendMessage(method); }
		public void SendMessage(string method, object value) { owner.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions o) { owner.SendMessage(method, value, o); }

		/// <summary>Instantiating a component copies its GameObject's hierarchy.</summary>
		internal override Object CloneObject()
		{
			GameObject copy = Engine.CloneHierarchy(owner, null);
			return copy.components[owner.components.IndexOf(this)];
		}
		/// <summary>Called on a component copied by Instantiate, to take over its own state.</summary>
		internal virtual void CopyFrom(Component source) { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled) return;
				bool was = isActiveAndEnabled;
				isEnabled = value;
				Engine.OnEnabledChanged(this, was);
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();
		internal bool awoken, started;
		public bool useGUILayout = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine((IEnumerator)Engine.Call(this, method)); }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.Where(c => c.routine == routine).ToArray()) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }

		public void Invoke(string method, float time) { invocations.Add(new Engine.Invocation { method = method, time = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string method, float time, float repeat) { invocations.Add(new Engine.Invocation { method = method, time = Time.time + time, repeat = repeat }); }
		public void CancelInvoke() { invocations.Clear(); }
		public void CancelInvoke(string method) { invocations.RemoveAll(i => i.method == method); }
		public bool IsInvoking(string method) { return invocations.Any(i => i.method == method); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal bool done;
		internal void Stop() { done = true; owner.coroutines.Remove(this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			if (parentTransform != null) parentTransform.children.Remove(this);
			List<Behaviour> before = Engine.ActiveBehaviours(gameObject);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.OnActivationChanged(gameObject, before);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root { get { Transform t = this; while (t.parent != null) t = t.parent; return t; } }
		public int childCount { get { return children.Count; } }
		/// <summary>Under a blank placeholder a child that is not there is made, blank.</summary>
		public Transform GetChild(int i)
		{
			while (gameObject.isPlaceholder && children.Count <= i) new GameObject("child" + children.Count) { isPlaceholder = true }.transform.SetParent(this, false);
			return children[i];
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
		/// <summary>
		/// A root transform always gives 0 in this stub, and SetAsLastSibling leaves it where it
		/// is, unlike Unity, where root objects keep their own order within the scene.
		/// </summary>
		public int GetSiblingIndex() { return parent != null ? parent.children.IndexOf(this) : 0; }
		public void SetAsLastSibling() { if (parent != null) { parent.children.Remove(this); parent.children.Add(this); } }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parent) if (t == p) return true; return false; }

		/// <summary>Finds a child by name or by a path of names; under a blank placeholder a child
		/// that is not there is made, blank.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
				if (next == null && t.gameObject.isPlaceholder)
				{
					GameObject blank = new GameObject(part) { isPlaceholder = true };
					blank.transform.SetParent(t, false);
					next = blank.transform;
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parent == null ? localPos : parent.TransformPoint(localPos); }
			set { localPos = parent == null ? value : parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parent == null ? localRot : parent.rotation * localRot; }
			set { localRot = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parent == null ? localScl : Vector3.Scale(parent.lossyScale, localScl); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 d) { Translate(d, Space.Self); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(Vector3 d, Space space) { position += space == Space.Self ? TransformDirection(d) : d; }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 up) { if (target != position) rotation = Quaternion.LookRotation(target - position, up); }
		public void LookAt(Transform target, Vector3 up) { LookAt(target.position, up); }

		internal override void CopyFrom(Component source)
		{
			Transform s = (Transform)source;
			localPos = s.localPos; localRot = s.localRot; localScl = s.localScl;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// These attribute constructors drop their arguments, so the attributes carry no min, max,
	/// tooltip, header or height values to read back, unlike Unity's, which keep them in fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
}
