// Stand-in for the game engine's immediate-mode GUI. Nothing is rendered: each control drawn is
// recorded for the player's screen, and a click goes to the first control drawn under it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyle
	{
		public string name = string.Empty;
		public TextAnchor alignment = TextAnchor.UpperLeft;

		public GUIStyle() {}
		public GUIStyle(string name, TextAnchor alignment) { this.name = name; this.alignment = alignment; }

		/// <summary>
		/// Each read gives a new empty style here, while the engine returns one shared style, so
		/// changes made to it do not carry over to the next read.
		/// </summary>
		public static GUIStyle none { get { return new GUIStyle(); } }

		/// <summary>A style by name, from the current skin's custom styles.</summary>
		public static implicit operator GUIStyle(string styleName) { return GUI.skin.GetStyle(styleName); }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle("label", TextAnchor.UpperLeft);
		public GUIStyle button = new GUIStyle("button", TextAnchor.MiddleCenter);
		public GUIStyle box = new GUIStyle("box", TextAnchor.UpperCenter);
		public GUIStyle window = new GUIStyle("window", TextAnchor.UpperCenter);
		public GUIStyle textField = new GUIStyle("textfield", TextAnchor.MiddleLeft);
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in customStyles) if (s.name == styleName) return s;
			foreach (GUIStyle s in new[] { label, button, box, window, textField }) if (s.name == styleName) return s;
			// An unknown name gives an empty style without any message; the engine also falls back
			// to GUIStyle.none, but it logs a warning first.
			return GUIStyle.none;
		}
	}

	/// <summary>One thing drawn in a GUI pass, in screen coordinates.</summary>
	public class GUIRecord
	{
		public string kind;
		public Rect rect;
		public string text;
		public string texture;
		public Color color;
		public float? value;
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin defaultSkin = new GUISkin();
		static GUISkin currentSkin;
		static Stack<Vector2> offsets = new Stack<Vector2>();
		static Vector2 offset;
		static List<GUIRecord> pass = new List<GUIRecord>();
		static Vector2? click, activeClick;
		static string typed, activeTyped;
		static Rect? focus;

		public static bool changed;
		public static int depth;
		public static Color color = Color.white;

		/// <summary>What the last GUI pass drew.</summary>
		public static List<GUIRecord> lastPass = new List<GUIRecord>();

		public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }

		/// <summary>Clicks the screen point in the next GUI pass.</summary>
		public static void Click(float x, float y) { click = new Vector2(x, y); }
		/// <summary>Replaces the text of the focused text field in the next GUI pass.</summary>
		public static void Type(string text) { typed = text; }

		internal static void BeginPass()
		{
			pass = new List<GUIRecord>();
			activeClick = click;
			click = null;
			activeTyped = typed;
			typed = null;
		}

		internal static void BeginCall()
		{
			currentSkin = null;
			changed = false;
			color = Color.white;
			depth = 0;
			offsets.Clear();
			offset = new Vector2(0, 0);
		}

		internal static void EndPass() { lastPass = pass; activeClick = null; activeTyped = null; }

		static Rect Abs(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

		static Rect Record(string kind, Rect r, string text, Texture image)
		{
			GUIRecord rec = new GUIRecord();
			rec.kind = kind;
			rec.rect = Abs(r);
			rec.text = text ?? string.Empty;
			rec.texture = image ? image.name : null;
			rec.color = color;
			pass.Add(rec);
			return rec.rect;
		}

		static bool Hit(Rect abs)
		{
			if (!activeClick.HasValue || !abs.Contains(activeClick.Value)) return false;
			activeClick = null;
			return true;
		}

		public static void Label(Rect position, string text) { Label(position, text, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text, null); }
		public static void Label(Rect position, Texture image) { Label(position, image, skin.label); }
		public static void Label(Rect position, Texture image, GUIStyle style) { if (image) Record("label", position, null, image); }

		public static bool Button(Rect position, string text, GUIStyle style) { return Hit(Record("button", position, text, null)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Hit(Record("button", position, null, image)); }

		public static void Box(Rect position, string text) { Box(position, text, skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("box", position, text, null); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { if (image) Record("texture", position, null, image); }

		/// <summary>A click on the slider takes the value at that point.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Rect abs = Abs(position);
			Vector2? at = activeClick;
			if (Hit(abs))
			{
				float v = leftValue + (at.Value.x - abs.x) / abs.width * (rightValue - leftValue);
				if (v != value) changed = true;
				value = v;
			}
			Record("slider", position, null, null);
			pass[pass.Count - 1].value = value;
			return value;
		}

		/// <summary>A click gives the field the focus; typed text replaces the focused field's text.</summary>
		public static string TextField(Rect position, string text)
		{
			Rect abs = Abs(position);
			if (Hit(abs)) focus = abs;
			if (activeTyped != null && focus.HasValue && focus.Value.Equals(abs))
			{
				if (activeTyped != text) changed = true;
				text = activeTyped;
				activeTyped = null;
			}
			Record("textfield", position, text, null);
			return text;
		}

		/// <summary>The window's function runs in place, inside the window's rectangle.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Record("window", clientRect, text, null);
			BeginGroup(clientRect);
			func(id);
			EndGroup();
			return clientRect;
		}

		public static void BeginGroup(Rect position)
		{
			offsets.Push(offset);
			// Only an offset is applied. The engine clips a group's controls to its rectangle, but
			// here controls outside the rectangle are still recorded and can still take a click.
			offset = new Vector2(offset.x + position.x, offset.y + position.y);
		}

		public static void EndGroup() { if (offsets.Count > 0) offset = offsets.Pop(); }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { GUI.BeginGroup(screenRect); }
		public static void EndArea() { GUI.EndGroup(); }
	}
}
