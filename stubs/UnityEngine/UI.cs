// Stand-in for the Unity engine's UI and IMGUI (UnityEngine.UI, UnityEngine.EventSystems, GUI):
// the widgets keep what is set on them, and nothing is drawn. Also the navigation agent
// (UnityEngine.AI), which walks straight to its destination, and the empty UnityEngine.Advertisements.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// The rectangle comes from sizeDelta and pivot alone. In Unity, anchors set apart also add
		/// their share of the parent's size.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background }; }
	}
	public class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle label = new GUIStyle(), textField = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}

	/// <summary>IMGUI: nothing is drawn; a text field returns the text it is given.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static int depth;
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
		public static void DrawTexture(Rect r, Texture t) { }
		public static void DrawTexture(Rect r, Texture t, ScaleMode m) { }
		/// <summary>The field takes the text typed in this frame.</summary>
		public static string TextField(Rect r, string text) { return text + Input.inputString; }
		public static string TextField(Rect r, string text, GUIStyle style) { return text + Input.inputString; }
		/// <summary>
		/// This always gives false, since no click ever comes. Unity's gives true in the frame the
		/// button is clicked.
		/// </summary>
		public static bool Button(Rect r, string text) { return false; }
	}
	public static class GUIUtility
	{
		/// <summary>
		/// This leaves GUI.matrix as it is, where Unity's rotates it.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivot) { }
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> listeners = new List<Action>();
		public void AddListener(Action a) { listeners.Add(a); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material = new Material((Shader)null);
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
	}
	public class Image : Graphic
	{
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public float fillAmount = 1;
		public FillMethod fillMethod;
	}
	public class RawImage : Graphic { public Texture texture; }
	public class Selectable : Behaviour { public bool interactable = true; }
	public class Button : Selectable
	{
		public Image image { get { return GetComponent<Image>(); } }
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
	public class Slider : Selectable { public float value, minValue, maxValue = 1; }
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { public BaseEventData(EventSystem e) { } }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem e) : base(e) { }
	}
	public struct RaycastResult { public GameObject gameObject; }
	/// <summary>No canvas is drawn, so no UI element is ever under a point.</summary>
	public class EventSystem : Behaviour
	{
		static EventSystem shared;
		/// <summary>
		/// This makes an event system on first use, where Unity's current is null while none
		/// exists.
		/// </summary>
		public static EventSystem current { get { return shared ?? (shared = new GameObject("EventSystem").AddComponent<EventSystem>()); } set { shared = value; } }
		public void RaycastAll(PointerEventData data, List<RaycastResult> results) { }
	}
}

namespace UnityEngine.AI
{
	/// <summary>A navigation agent with no navigation mesh: it walks straight to its destination at
	/// its speed, as the frames run.</summary>
	public class NavMeshAgent : Behaviour, IAnimated
	{
		public float speed = 3.5f, stoppingDistance;
		public bool isStopped;
		public Vector3 destination { get; private set; }
		bool hasPath;
		public bool SetDestination(Vector3 target) { destination = target; hasPath = true; isStopped = false; return true; }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }
		public bool Warp(Vector3 p) { transform.position = p; hasPath = false; return true; }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0; } }
		void IAnimated.Advance(float dt)
		{
			if (!hasPath || isStopped) return;
			// The agent walks until it reaches the destination itself and ignores
			// stoppingDistance, where Unity's agent stops within it.
			transform.position = Vector3.MoveTowards(transform.position, destination, speed * dt);
		}
	}
}

// The game names this namespace and calls nothing in it.
namespace UnityEngine.Advertisements { }
