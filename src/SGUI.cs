using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Draws text in the game's bitmap font on top of the engine's GUI controls. Text may carry colour
/// codes "\cRRGGBBAA"; each run is drawn in its colour, placed with the font's advances as the
/// style aligns it, and "\n" breaks the line.
/// </summary>
public class SGUI {
	static JFont font;
	// The laid-out runs of each text drawn.
	static Hashtable textCache = new Hashtable();
	static int maxCachedTexts = 500;

	class TextRun {
		public string text;
		public Color color;
		public float x, y, width;
	}

	public static void Init()
	{
		textCache = new Hashtable();
	}

	public static void InvalidateTextures()
	{
		textCache.Clear();
	}

	public static void SetFont(JFont newFont)
	{
		font = newFont;
		InvalidateTextures();
	}

	public static void Label(Rect rect, string text, GUIStyle style)
	{
		DrawText(rect, text, style);
	}

	public static bool Button(Rect rect, string text, GUIStyle style)
	{
		bool clicked = GUI.Button(rect, string.Empty, style);
		DrawText(rect, text, style);
		return clicked;
	}

	public static void Box(Rect rect, string text, GUIStyle style)
	{
		GUI.Box(rect, string.Empty, style);
		DrawText(rect, text, style);
	}

	/// <summary>
	/// The title is drawn centred at the top, inside the window, before the window's own function.
	/// </summary>
	public static Rect Window(int id, Rect rect, GUI.WindowFunction func, string text, GUIStyle style)
	{
		return GUI.Window(id, rect, delegate(int windowID) {
			DrawText(new Rect(0, 0, rect.width, rect.height), text, new GUIStyle(style.name, TextAnchor.UpperCenter));
			func(windowID);
		}, string.Empty, style);
	}

	static void DrawText(Rect rect, string text, GUIStyle style)
	{
		if (font == null || text == null || text.Length == 0) return;

		string key = text + "|" + rect.width + "|" + rect.height + "|" + (int) style.alignment;
		ArrayList runs = (ArrayList) textCache[key];
		if (runs == null) {
			if (textCache.Count >= maxCachedTexts) textCache.Clear();
			runs = Layout(text, rect, style.alignment);
			textCache[key] = runs;
		}

		Color oldColor = GUI.color;
		foreach (TextRun run in runs) {
			GUI.color = run.color;
			GUI.Label(new Rect(rect.x + run.x, rect.y + run.y, run.width, font.lineHeight), run.text, GUIStyle.none);
		}
		GUI.color = oldColor;
	}

	/// <summary>
	/// Splits the text into lines and coloured runs, and places them in the rectangle: left,
	/// centred or right, at the top, middle or bottom, as the alignment says.
	/// </summary>
	static ArrayList Layout(string text, Rect rect, TextAnchor alignment)
	{
		string[] lines = text.Split('\n');
		int column = (int) alignment % 3;
		int row = (int) alignment / 3;
		float totalHeight = lines.Length * font.lineHeight;
		float y = row == 0 ? 0 : row == 1 ? (rect.height - totalHeight) / 2 : rect.height - totalHeight;

		ArrayList runs = new ArrayList();
		Color color = Color.white;
		foreach (string line in lines) {
			ArrayList lineRuns = new ArrayList();
			TextRun run = NewRun(color, 0, y);
			for (int i = 0; i < line.Length; i++) {
				Color code;
				if (ReadColorCode(line, i, out code)) {
					if (run.text.Length > 0) lineRuns.Add(run);
					color = code;
					run = NewRun(color, run.x + run.width, y);
					i += 9;
					continue;
				}
				run.text += line[i];
				run.width += font.GetAdvance(line[i]);
			}
			if (run.text.Length > 0) lineRuns.Add(run);

			float lineWidth = run.x + run.width;
			float x = column == 0 ? 0 : column == 1 ? (rect.width - lineWidth) / 2 : rect.width - lineWidth;
			foreach (TextRun r in lineRuns) {
				r.x += x;
				runs.Add(r);
			}
			y += font.lineHeight;
		}
		return runs;
	}

	static TextRun NewRun(Color color, float x, float y)
	{
		TextRun run = new TextRun();
		run.text = string.Empty;
		run.color = color;
		run.x = x;
		run.y = y;
		return run;
	}

	/// <summary>
	/// A code is a backslash, a "c" and eight hex digits: red, green, blue and alpha.
	/// </summary>
	static bool ReadColorCode(string line, int i, out Color color)
	{
		color = Color.white;
		uint value;
		if (i + 10 > line.Length || line[i] != '\\' || (line[i + 1] != 'c' && line[i + 1] != 'C')) return false;
		if (!uint.TryParse(line.Substring(i + 2, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return false;
		color = new Color((value >> 24) / 255f, ((value >> 16) & 255) / 255f, ((value >> 8) & 255) / 255f, (value & 255) / 255f);
		return true;
	}
}
