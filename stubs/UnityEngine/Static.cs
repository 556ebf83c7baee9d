// Stand-in for the game engine's API: time, application, input, preferences, resources, logging
// and the settings classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public const float frameLength = 0.02f;
		static double gameTime, fixedTime, realTime, delta;
		static bool inFixed;
		static int frames;
		static float scale = 1f;

		internal static double now { get { return inFixed ? fixedTime : gameTime; } }
		internal static int frame { get { return frames; } }

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : (float)delta; } }
		/// <summary>
		/// The step stays 0.02 seconds in this stub and a value that is set is ignored, unlike
		/// Unity, where setting fixedDeltaTime changes the physics step.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } set {} }
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static int frameCount { get { return frames; } }

		internal static void BeginFrame()
		{
			frames++;
			// Real time here moves by a fixed 0.02 seconds each frame, unlike Unity, whose
			// realtimeSinceStartup follows the wall clock.
			realTime += frameLength;
			delta = frameLength * scale;
		}

		/// <summary>Moves to the next fixed step that falls inside this frame, if there is one.</summary>
		internal static bool NextFixedStep()
		{
			if (fixedTime + fixedDeltaTime > gameTime + delta + 1e-7) return false;
			fixedTime += fixedDeltaTime;
			inFixed = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			inFixed = false;
			gameTime += delta;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5, WindowsEditor = 7
	}

	public static class Application
	{
		internal static int loadedLevelNumber = -1;
		/// <summary>The page the player is embedded in; null for a standalone player.</summary>
		public static string pageURL;

		public static int loadedLevel { get { return loadedLevelNumber; } }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static bool CanStreamedLevelBeLoaded(int index) { return Engine.levelExists(index); }
		public static float GetStreamProgressForLevel(int index) { return Engine.levelExists(index) ? 1f : 0f; }

		public static bool isWebPlayer { get { return pageURL != null; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform
		{
			get { return isWebPlayer ? RuntimePlatform.WindowsWebPlayer : RuntimePlatform.WindowsPlayer; }
		}
		public static string absoluteURL { get { return pageURL ?? string.Empty; } }
		public static string srcValue { get { return pageURL ?? string.Empty; } }
		public static string dataPath
		{
			get
			{
				if (isWebPlayer) return pageURL.Substring(0, Math.Max(0, pageURL.LastIndexOf('/')));
				return Path.Combine(AppContext.BaseDirectory, "Game_Data").Replace('\\', '/');
			}
		}

		/// <summary>
		/// OpenURL only logs the address in this stub; Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("open " + url); }
		public static void ExternalCall(string functionName, params object[] args)
		{
			Engine.Print("external call " + functionName + "(" + string.Join(", ", Array.ConvertAll(args, a => "\"" + a + "\"")) + ")");
		}
		public static void ExternalEval(string script) { Engine.Print("eval " + script); }
		/// <summary>
		/// Quit only logs here, unlike Unity, where it closes a standalone player.
		/// </summary>
		public static void Quit() { Engine.Print("quit"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print("log: " + message); }
		public static void LogWarning(object message) { Engine.Print("warning: " + message); }
		public static void LogError(object message) { Engine.Print("error: " + message); }
	}

	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The same path gives the same object each time, as an asset does.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (!loaded.TryGetValue(path, out o))
			{
				o = Engine.BuildPrefab(() => Engine.resourceLoader(path));
				loaded[path] = o;
			}
			if (o is GameObject && systemTypeInstance == typeof(Transform)) return ((GameObject)o).transform;
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// Nothing is freed in this stub, and every loaded object stays cached, whereas Unity
		/// unloads assets that nothing refers to.
		/// </summary>
		public static void UnloadUnusedAssets() {}
	}

	public static class PlayerPrefs
	{
		static SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		/// <summary>Reads "type key value" lines (int, float or string), as Save writes them.</summary>
		public static void Load(string file)
		{
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split(new[] { ' ' }, 3);
				if (p.Length < 3) continue;
				if (p[0] == "int") SetInt(p[1], int.Parse(p[2], CultureInfo.InvariantCulture));
				else if (p[0] == "float") SetFloat(p[1], float.Parse(p[2], CultureInfo.InvariantCulture));
				else if (p[0] == "string") SetString(p[1], p[2].Replace("\\n", "\n"));
			}
		}

		public static void Save(string file)
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString().Replace("\n", "\\n");
				lines.Add(type + " " + kv.Key + " " + text);
			}
			File.WriteAllLines(file, lines);
		}
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		static QualityLevel level = QualityLevel.Fantastic;
		public static QualityLevel currentLevel
		{
			get { return level; }
			set { level = (QualityLevel)Mathf.Clamp((int)value, 0, 5); }
		}
	}

	/// <summary>The machine the player runs on: a named stand-in device.</summary>
	public static class SystemInfo
	{
		public static string graphicsDeviceName = "Stand-in Graphics Device 1000";
		public static string graphicsDeviceVendor = "Stand-in Vendor";
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 800 by 600 in this stub, whatever fullScreen is set to; Unity
		/// reports the real size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
		static bool full;
		public static bool fullScreen
		{
			get { return full; }
			set { if (full != value) Engine.Print("full screen " + (value ? "on" : "off")); full = value; }
		}
	}

	public enum KeyCode { None, Space, Escape, Return, Alpha0, F1, F11, R, C }

	public static class Input
	{
		static HashSet<string> keysDown = new HashSet<string>();
		static HashSet<string> buttonsDown = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Presses and releases a key in the coming frame.</summary>
		public static void PressKey(string name) { keysDown.Add(name.ToLowerInvariant()); }
		/// <summary>Holds an axis or button at a value until it is released.</summary>
		public static void Hold(string name, float value)
		{
			if (!axes.ContainsKey(name)) buttonsDown.Add(name.ToLowerInvariant());
			axes[name] = value;
		}
		public static void Release(string name) { axes.Remove(name); }

		internal static void EndFrame()
		{
			keysDown.Clear();
			buttonsDown.Clear();
		}

		public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key)
		{
			string name = key == KeyCode.Alpha0 ? "0" : key.ToString().ToLowerInvariant();
			return GetKeyDown(name);
		}
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static bool GetButtonDown(string name) { return buttonsDown.Contains(name.ToLowerInvariant()); }
		public static Vector3 acceleration { get { return Vector3.zero; } }
	}
}
