// Stand-in for Unity's immediate-mode GUI (engine not rebuilt): GUI, GUILayout, styles, skins, Event. Nothing is drawn;
// controls return the value passed in, except a button whose label the start program pressed (GUI.PressButton) and a text field
// the start program typed into (GUI.Type): it returns the text, and the next GUI pass sees Return released (Event.current KeyUp Return).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, MiddleCenter }
	public enum FontStyle { Normal, Bold }
	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyUp, Repaint }

	public class Event
	{
		// The event of the current GUI pass: a repaint unless the start program set another for the frame.
		public static Event current { get; set; } = new Event();
		public EventType type { get; set; } = EventType.Repaint;
		public KeyCode keyCode { get; set; }
		public Vector2 mousePosition { get; set; }
		public Vector2 delta { get; set; }
		public int button { get; set; }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text, string tooltip) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		// Unity looks a string up as a style of the current skin.
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public class GUISkin : ScriptableObject
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
		// A blank skin: every named style exists, unstyled.
		public GUIStyle GetStyle(string styleName)
		{
			if (!this.styles.TryGetValue(styleName ?? "", out var s)) this.styles[styleName ?? ""] = s = new GUIStyle();
			return s;
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);
		static readonly List<string> pressed = new List<string>();
		static GUISkin currentSkin;
		static string typedControl, typedText, nextControlName;
		static Event nextEvent;
		static GUI() { Engine.OnReset += () => { currentSkin = null; color = contentColor = Color.white; enabled = true; changed = false; typedControl = typedText = null; nextEvent = null; }; }

		public static GUISkin skin { get { return currentSkin ??= ScriptableObject.CreateInstance<GUISkin>(); } set { currentSkin = value; } }
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }

		// Stand-in extras: the start program presses a button by its label; the press is taken by the next enabled button (or
		// toggle, or grid cell) showing that label this frame, and the engine loop drops untaken presses after each GUI pass.
		public static void PressButton(string label) { pressed.Add(label ?? ""); }
		public static void ClearPendingButtons() { pressed.Clear(); changed = false; nextControlName = null; Event.current = nextEvent ?? new Event(); nextEvent = null; }
		// Stand-in extra: the player types the text into the text field of that control name (SetNextControlName; "" for the first
		// text field drawn) and presses Return.
		public static void Type(string controlName, string text) { typedControl = controlName ?? ""; typedText = text ?? ""; }
		internal static string TakeText(string text)
		{
			string name = nextControlName;
			nextControlName = null;
			if (typedText == null || !enabled || typedControl.Length > 0 && typedControl != name) return text;
			text = typedText;
			typedText = typedControl = null;
			changed = true;
			nextEvent = new Event { type = EventType.KeyUp, keyCode = KeyCode.Return };
			return text;
		}
		internal static bool Take(string label)
		{
			if (!enabled || !pressed.Remove(label ?? "")) return false;
			changed = true;
			return true;
		}

		public static bool Button(Rect position, string text) { return Take(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Take(text); }
		public static bool RepeatButton(Rect position, string text, GUIStyle style) { return Take(text); }
		public static void Label(Rect position, string text) { }
		public static void SetNextControlName(string name) { nextControlName = name; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void BringWindowToBack(int windowID) { }
	}

	public class GUILayout
	{
		static GUILayoutOption Option() { return new GUILayoutOption(); }
		public static GUILayoutOption Width(float width) { return Option(); }
		public static GUILayoutOption Height(float height) { return Option(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return Option(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return Option(); }

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { func(id); return screenRect; }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { func(id); return screenRect; }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Box(Texture image, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Take(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Take(text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Take(content.text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Take(text) ? !value : value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Take(text) ? !value : value; }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.Take(content.text) ? !value : value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TakeText(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return Pick(selected, texts); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return Pick(selected, texts); }
		static int Pick(int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Take(texts[i])) return i;
			return selected;
		}

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
