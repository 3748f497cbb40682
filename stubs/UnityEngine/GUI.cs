// Stand-in for the engine's immediate-mode GUI (not the real engine): draws nothing, no control is clicked, settings are plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { Repaint = 7 }
	public enum ScaleMode { StretchToFill }

	// the GUI pass the engine runs is the repaint
	public sealed class Event
	{
		public static Event current { get; } = new Event();
		public EventType type => EventType.Repaint;
	}

	public static class GUI
	{
		static GUISkin mSkin;
		public static Color color, backgroundColor, contentColor;
		public static bool enabled;
		public static int depth;
		public static Matrix4x4 matrix;

		public delegate void WindowFunction(int id);

		static GUI() { Reset(); }

		internal static void Reset()
		{
			color = Color.white;
			matrix = Matrix4x4.identity;
			mSkin = null;
		}

		// null stands for the default skin
		public static GUISkin skin { get { return mSkin ?? (mSkin = new GUISkin()); } set { mSkin = value; } }

		public static void Label(Rect position, string text, GUIStyle style = null) { }
		public static void Label(Rect position, Texture image) { }
		public static void Box(Rect position, string text, GUIStyle style = null) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true) { }
		public static bool Button(Rect position, string text) => false;
		public static bool Button(Rect position, GUIContent content) => false;
		public static bool RepeatButton(Rect position, string text) => false;
		public static string TextField(Rect position, string text) => text;
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) => value;
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => selected;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
		public static void DragWindow() { }

		// the window's contents run as in the engine; the window stays where it was put
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func(id);
			return clientRect;
		}
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			Vector2 size = style.CalcSize(content);
			return new Rect(0f, 0f, size.x, size.y);
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text, string tooltip = "") { this.text = text; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	// text is measured in a notional font of 8 by 16 pixels a character
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public float fixedWidth, fixedHeight;
		public bool wordWrap;

		public float lineHeight => 16f;

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = content.text.Split('\n');
			int w = 0;
			foreach (string l in lines)
				w = Math.Max(w, l.Length);
			return new Vector2(w * 8f, lines.Length * lineHeight);
		}
	}

	// a style of any name exists (names ignore case) and is made blank when first asked for
	public class GUISkin : Object
	{
		Dictionary<string, GUIStyle> mStyles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUIStyle box => GetStyle("box");
		public GUIStyle label => GetStyle("label");

		public GUIStyle GetStyle(string styleName)
		{
			if (!mStyles.TryGetValue(styleName, out GUIStyle s))
				mStyles[styleName] = s = new GUIStyle();
			return s;
		}
	}
}
