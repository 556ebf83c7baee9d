using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// A bitmap font made from its text description ("common lineHeight=.." and one "char id=.." line
/// a glyph) and its texture. SGUI places text with its advances and line height.
/// </summary>
public class JFont {
	public Texture2D texture;
	public int lineHeight;
	Hashtable advances = new Hashtable();

	public JFont(string description, Texture2D texture)
	{
		this.texture = texture;
		foreach (string line in description.Split('\n')) {
			Hashtable values = ReadValues(line);
			if (line.StartsWith("common ")) {
				lineHeight = (int) values["lineHeight"];
			} else if (line.StartsWith("char ")) {
				advances[(char)(int) values["id"]] = values["xadvance"];
			}
		}
	}

	/// <summary>
	/// A character the font lacks advances as far as a question mark.
	/// </summary>
	public int GetAdvance(char c)
	{
		object advance = advances.ContainsKey(c) ? advances[c] : advances['?'];
		return advance == null ? 0 : (int) advance;
	}

	static Hashtable ReadValues(string line)
	{
		Hashtable values = new Hashtable();
		foreach (string part in line.Trim().Split(' ')) {
			int eq = part.IndexOf('=');
			int number;
			if (eq > 0 && int.TryParse(part.Substring(eq + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				values[part.Substring(0, eq)] = number;
		}
		return values;
	}
}
