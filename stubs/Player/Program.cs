// Stand-in for the engine's player program: starts the game at level 0, runs frames and reads
// typed commands, one a line, and prints what a person would see and hear.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace StandInPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			return Run(args, Console.In, Console.Out);
		}

		/// <summary>[--prefs FILE] [--page URL] [SCRIPT]; without SCRIPT the commands come from input.</summary>
		public static int Run(string[] args, TextReader input, TextWriter output)
		{
			string prefs = null, page = null, script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
				else if (args[i] == "--page" && i + 1 < args.Length) page = args[++i];
				else script = args[i];
			}
			Start(page, prefs, output);
			using (TextReader commands = script != null ? new StreamReader(script) : input)
			{
				string line;
				while ((line = commands.ReadLine()) != null) Execute(line.Trim(), output);
			}
			if (prefs != null) PlayerPrefs.Save(prefs);
			output.Flush();
			return 0;
		}

		/// <summary>Starts the game at level 0, as the engine's player does.</summary>
		public static void Start(string page, string prefs, TextWriter output)
		{
			Engine.output = output.WriteLine;
			Application.pageURL = page;
			if (prefs != null) PlayerPrefs.Load(prefs);
			Levels.Register();
			Engine.LoadLevelNow(0);
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		public static void Execute(string line, TextWriter output)
		{
			if (line.Length == 0 || line.StartsWith("#")) return;
			output.WriteLine("> " + line);
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (words[0].ToLowerInvariant())
				{
					case "wait":
						for (int i = (int)Math.Round(Number(rest) / Time.frameLength); i > 0; i--) Engine.Frame();
						break;
					case "click":
						float x, y;
						if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
							GUI.Click(x, y);
						else if (!ClickText(rest))
							output.WriteLine("nothing on screen shows \"" + rest + "\"");
						EventFrames();
						break;
					case "type":
						GUI.Type(rest);
						EventFrames();
						break;
					case "key":
						Input.PressKey(rest);
						EventFrames();
						break;
					case "hold":
						Input.Hold(parts[0], parts.Length > 1 ? Number(parts[1]) : 1f);
						break;
					case "release":
						Input.Release(rest);
						break;
					case "send":
						string[] send = rest.Split(new[] { ' ' }, 3);
						GameObject target = GameObject.Find(send[0]);
						if (target == null) output.WriteLine("no object " + send[0]);
						else target.SendMessage(send[1], send.Length > 2 ? send[2].Trim('"') : null);
						break;
					case "screen":
						Screens.Print(output);
						break;
					default:
						output.WriteLine("unknown command " + words[0]);
						break;
				}
			}
			catch (Exception e)
			{
				output.WriteLine("command failed: " + e.GetType().Name + ": " + e.Message);
			}
		}

		/// <summary>The frame that takes the input, and one more, so that the screen shows what it did.</summary>
		static void EventFrames()
		{
			Engine.Frame();
			Engine.Frame();
		}

		/// <summary>Clicks the centre of the first thing the last GUI pass drew with that text: a whole text,
		/// then a whole texture name, before a text and then a texture name that holds it.</summary>
		static bool ClickText(string text)
		{
			for (int pass = 0; pass < 4; pass++)
				foreach (GUIRecord r in GUI.lastPass)
				{
					string s = pass % 2 == 1 ? r.texture : r.text;
					if (string.IsNullOrEmpty(s) || (pass < 2 ? !s.Trim().Equals(text, StringComparison.OrdinalIgnoreCase) : s.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)) continue;
					GUI.Click(r.rect.x + r.rect.width / 2, r.rect.y + r.rect.height / 2);
					return true;
				}
			return false;
		}
	}
}
