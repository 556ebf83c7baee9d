// Stand-in for the engine's screen: prints what the last GUI pass drew, then the active GUIText
// and GUITexture elements, as text.
using System.Globalization;
using System.IO;
using UnityEngine;

namespace StandInPlayer
{
	static class Screens
	{
		public static void Print(TextWriter output)
		{
			output.WriteLine("screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ":");
			foreach (GUIRecord r in GUI.lastPass)
			{
				string line = "  " + r.kind + " " + r.rect;
				if (r.text.Length > 0) line += " \"" + r.text + "\" " + r.color;
				if (r.texture != null) line += " [" + r.texture + "]";
				if (r.value.HasValue) line += " value " + r.value.Value.ToString("0.###", CultureInfo.InvariantCulture);
				output.WriteLine(line);
			}
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.active) continue;
				GUIText text = go.GetComponent<GUIText>();
				if (text && text.enabled) output.WriteLine("  guitext " + go.name + " \"" + text.text.Replace("\n", "\\n") + "\"");
				GUITexture tex = go.GetComponent<GUITexture>();
				if (!tex || !tex.enabled) continue;
				string line = "  guitexture " + go.name + (tex.texture ? " [" + tex.texture.name + "]" : string.Empty)
					+ " inset " + tex.pixelInset + " color " + tex.color;
				float angle = go.transform.eulerAngles.z;
				if (angle != 0f) line += " angle " + angle.ToString("0.#", CultureInfo.InvariantCulture);
				output.WriteLine(line);
			}
		}
	}
}
