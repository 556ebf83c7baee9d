using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using StandInPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs command scripts through the player's own command reader, each as a new launch.</summary>
static class Play
{
	/// <summary>Loads the game, the engine stand-in and the player once more, apart, to read the statics as a new
	/// launch has them.</summary>
	class Launch : AssemblyLoadContext
	{
		public Launch() : base(true) {}
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name == "Game" || name.Name == "UnityEngine" || name.Name == "Player" ? LoadFromAssemblyPath(path) : null;
		}
	}

	const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>Puts every static of the game, the engine stand-in and the player back as a new launch has them.</summary>
	public static void Fresh(int seed)
	{
		Launch launch = new Launch();
		foreach (Assembly a in new[] { typeof(Car).Assembly, typeof(Engine).Assembly, typeof(Program).Assembly })
		{
			Assembly fresh = launch.LoadFromAssemblyPath(a.Location);
			foreach (Type t in a.GetTypes())
			{
				Type ft = fresh.GetType(t.FullName);
				if (ft == null || t.ContainsGenericParameters) continue;
				foreach (FieldInfo f in t.GetFields(Statics))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, Convert(ft.GetField(f.Name, Statics).GetValue(null), f.FieldType, f.GetValue(null)));
			}
		}
		launch.Unload();
		UnityEngine.Random.seed = seed;
	}

	static object Convert(object v, Type type, object current)
	{
		if (v == null || type.IsInstanceOfType(v)) return v;
		if (type.IsEnum) return Enum.ToObject(type, System.Convert.ToInt64(v));
		BindingFlags own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		if (type.IsValueType)
		{
			object s = Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(own)) f.SetValue(s, Convert(v.GetType().GetField(f.Name, own).GetValue(v), f.FieldType, null));
			return s;
		}
		MethodInfo clear = current == null ? null : current.GetType().GetMethod("Clear", Type.EmptyTypes);
		if (clear != null) { clear.Invoke(current, null); return current; }
		return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : current;
	}

	public static string Run(string script, string prefs = null, string page = null, int seed = 1)
	{
		Fresh(seed);
		List<string> args = new List<string>();
		if (prefs != null) args.AddRange(new[] { "--prefs", prefs });
		if (page != null) args.AddRange(new[] { "--page", page });
		StringWriter output = new StringWriter();
		Program.Run(args.ToArray(), new StringReader(script), output);
		return output.ToString();
	}

	/// <summary>Goes on with more commands in the running game.</summary>
	public static string More(string script)
	{
		StringWriter output = new StringWriter();
		Engine.output = output.WriteLine;
		foreach (string line in script.Split('\n')) Program.Execute(line.Trim(), output);
		return output.ToString();
	}

	/// <summary>From the start to driving in the free-roam desert level, with the help screen closed.</summary>
	public const string FreeRoam = "wait 4\nclick continue\nclick play\nclick freeroam\nwait 0.2\nclick start playing\n";

	/// <summary>The text after the last "screen" command.</summary>
	public static string LastScreen(string output)
	{
		return output.Substring(output.LastIndexOf("screen at", StringComparison.Ordinal));
	}

	/// <summary>Today as the game counts days: whole days since 1970.</summary>
	public static int Today { get { return (int)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds / 86400); } }

	/// <summary>Preferences as a returning player has them: last played on the given day.</summary>
	public static string Prefs(int lastDay, int credits, string extra = "")
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "string lastday " + lastDay + "\nstring CDcredits " + credits + "\n" + extra);
		return file;
	}
}
