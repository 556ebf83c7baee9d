// Stand-in for the game engine itself: the scene, the frame loop with its messages, coroutines,
// invokes, destruction, instantiation and level loading. The stand-in player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Where the lines a person would see or hear outside the GUI go.</summary>
		public static Action<string> output = Console.WriteLine;
		/// <summary>Builds level n into the scene; false when there is no such level.</summary>
		public static Func<int, bool> levelBuilder = n => false;
		/// <summary>Gives the resource at a path, or null.</summary>
		public static Func<string, Object> resourceLoader = p => null;
		/// <summary>Whether the player holds level n.</summary>
		public static Func<int, bool> levelExists = n => false;

		static List<GameObject> scene = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeEntry> invokes = new List<InvokeEntry>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool buildingLevel, buildingPrefab;
		internal static int pendingLevel = -1;

		class InvokeEntry { public MonoBehaviour owner; public string method; public double time; public float rate; }

		public static void Print(string line)
		{
			output("[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + line);
		}

		/// <summary>Objects made inside this call are kept out of the scene, as prefabs and resources are.</summary>
		public static T BuildPrefab<T>(Func<T> build)
		{
			bool old = buildingPrefab;
			buildingPrefab = true;
			try { return build(); } finally { buildingPrefab = old; }
		}

		internal static void Register(GameObject go)
		{
			if (buildingPrefab) return;
			go.inScene = true;
			scene.Add(go);
		}

		internal static List<GameObject> Scene() { return scene; }

		public static IEnumerable<GameObject> SceneObjects() { return scene.ToArray(); }

		internal static void Awake(GameObject go)
		{
			if (!go.inScene || buildingLevel || !go.activeSelf || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoke || c.destroyed) continue;
				c.awoke = true;
				if (c is MonoBehaviour) Call(c, "Awake", null);
			}
		}

		internal static void Disabled(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour && ((Behaviour)c).enabled && c.awoke) Call(c, "OnDisable", null);
		}

		static MethodInfo Find(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

		/// <summary>Calls a behaviour's method by name, as the engine's messages do; an IEnumerator one runs as a coroutine.</summary>
		internal static object Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			return Invoke(c, m, args);
		}

		internal static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(m.IsStatic ? null : c, args);
				if (result is IEnumerator && c is MonoBehaviour) return StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
				return result;
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			// Only the first stack-trace line is printed, on the same output as every other line,
			// while the engine logs the whole trace to its console.
			string at = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
			Print("exception: " + e.GetType().Name + ": " + e.Message + " " + at);
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.steppedFrame = Time.frame;
			while (true)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				if (!more) { c.done = true; return; }
				object y = c.routine.Current;
				c.waitingFor = null;
				c.resumeTime = -1;
				if (y is WaitForSeconds) { c.resumeTime = (float)(Time.now + ((WaitForSeconds)y).seconds); return; }
				if (y is Coroutine)
				{
					if (((Coroutine)y).done) continue;
					c.waitingFor = (Coroutine)y;
				}
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeSelf || c.owner.gameObject.destroyed) { c.done = true; continue; }
				if (c.steppedFrame == Time.frame) continue;
				if (c.waitingFor != null ? !c.waitingFor.done : c.resumeTime >= 0 && Time.now < c.resumeTime - 1e-5) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.time = Time.now + time;
			e.rate = rate;
			invokes.Add(e);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (Time.now < e.time - 1e-5) continue;
				if (e.rate < 0) invokes.Remove(e); else e.time += Math.Max(e.rate, 0.0001f);
				Call(e.owner, e.method, null);
			}
		}

		// ---- the frame ----

		static void Broadcast(string message, bool needStart)
		{
			foreach (GameObject go in scene.ToArray())
			{
				List<Component> components = go.components;
				for (int i = 0; i < components.Count && go.activeSelf && !go.destroyed; i++)
				{
					MonoBehaviour b = components[i] as MonoBehaviour;
					if (b == (object)null || !b.enabled || b.destroyed || !b.awoke || (needStart && !b.started)) continue;
					Call(b, message, null);
				}
			}
		}

		static void RunStarts()
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (!go.activeSelf || go.destroyed) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c.started || !c.awoke || c.destroyed) continue;
					Behaviour b = c as Behaviour;
					if (b != (object)null && !b.enabled) continue;
					c.started = true;
					if (c is MonoBehaviour) Call(c, "Start", null);
					else if (c is AudioSource) ((AudioSource)c).PlayOnAwake();
					else if (c is ParticleAnimator && ((ParticleAnimator)c).autodestruct) Object.Destroy(go);
				}
			}
		}

		/// <summary>Runs one frame of 0.02 s of real time.</summary>
		public static void Frame()
		{
			Time.BeginFrame();
			RunStarts();
			while (Time.NextFixedStep())
			{
				Physics.Moved();
				Broadcast("FixedUpdate", true);
				Physics.Step();
			}
			Time.EndFixedSteps();
			RunStarts();
			Broadcast("Update", true);
			RunInvokes();
			RunCoroutines();
			Broadcast("LateUpdate", true);
			GUI.BeginPass();
			foreach (GameObject go in scene.ToArray())
			{
				if (!go.activeSelf || go.destroyed) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == (object)null || !b.enabled || b.destroyed || !b.started || !Has(b, "OnGUI")) continue;
					GUI.BeginCall();
					// OnGUI runs once per frame here, as a single pass that both draws and takes
					// the queued click; the engine calls it once per GUI event, with at least a
					// layout and a repaint event each frame.
					Call(b, "OnGUI", null);
				}
			}
			GUI.EndPass();
			EndOfFrame();
			Input.EndFrame();
		}

		static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		static void EndOfFrame()
		{
			FlushDestroys();
			if (pendingLevel >= 0)
			{
				int n = pendingLevel;
				pendingLevel = -1;
				LoadLevelNow(n);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != (object)null)
			{
				foreach (Transform child in go.transform.Children()) DestroyNow(child.gameObject);
				if (go.activeSelf) Disabled(go);
				// OnDestroy is not sent here or for a single component below, only OnDisable; the
				// engine also calls OnDestroy on each behaviour whose Awake has run.
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				go.transform.SetParentKeepLocal(null);
				scene.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp == (object)null || comp is Transform) return;
			if (comp is Behaviour && ((Behaviour)comp).enabled && comp.awoke && comp.gameObject.activeSelf) Call(comp, "OnDisable", null);
			comp.destroyed = true;
			comp.gameObject.components.Remove(comp);
		}

		/// <summary>Destroys what is not kept, builds level n, wakes it and tells every object of a level loaded later.</summary>
		public static void LoadLevelNow(int n)
		{
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed && !go.transform.root.gameObject.keep) DestroyNow(go.transform.root.gameObject);
			bool first = Application.loadedLevelNumber < 0;
			Application.loadedLevelNumber = n;
			Print("level " + n + " loaded");
			int start = scene.Count;
			buildingLevel = true;
			try { levelBuilder(n); } finally { buildingLevel = false; }
			for (int i = start; i < scene.Count; i++) Awake(scene[i]);
			FlushDestroys();
			// As in the engine, the level the player starts with is not announced.
			if (!first) foreach (GameObject go in scene.ToArray())
				if (go.activeSelf && !go.destroyed) go.SendMessage("OnLevelWasLoaded", n);
		}

		// ---- instantiation ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(srcRoot.transform, null, map);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			AwakeTree(root.transform);
			return map[original];
		}

		static GameObject CloneTree(Transform src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject s = src.gameObject;
			GameObject d = new GameObject(s.name);
			d.tag = s.tag;
			d.activeSelf = s.activeSelf;
			map[s] = d;
			map[src] = d.transform;
			d.transform.SetParentKeepLocal(parent);
			d.transform.lpos = src.lpos;
			d.transform.lrot = src.lrot;
			d.transform.lscale = src.lscale;
			foreach (Component c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = d;
				d.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.children) CloneTree(child, d.transform, map);
			return d;
		}

		static void AwakeTree(Transform t)
		{
			Awake(t.gameObject);
			foreach (Transform child in t.Children()) AwakeTree(child);
		}

		/// <summary>Copies what the engine would serialize: public and [SerializeField] fields of the game's
		/// classes, every field of the engine's own components.</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool engineType = src.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					bool own = t.Assembly == typeof(Engine).Assembly;
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!own && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (own && !engineType && t != typeof(Behaviour)) continue;
					object v;
					if (TryClone(f.GetValue(src), f.FieldType, map, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool TryClone(object v, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if (v == null || v is string || type.IsPrimitive || type.IsEnum || type.IsValueType) return true;
			if (v is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)v, out mapped)) result = mapped;
				return true;
			}
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array b = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryClone(a.GetValue(i), type.GetElementType(), map, out e)) b.SetValue(e, i);
				}
				result = b;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList b = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
				{
					object e;
					TryClone(item, type.GetGenericArguments()[0], map, out e);
					b.Add(e);
				}
				result = b;
				return true;
			}
			if (type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && !(v is IEnumerable))
			{
				object n = Activator.CreateInstance(type);
				// Only the public fields of a nested serializable object are copied; the engine's
				// serializer also copies its private fields marked [SerializeField].
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object e;
					if (TryClone(f.GetValue(v), f.FieldType, map, out e)) f.SetValue(n, e);
				}
				result = n;
				return true;
			}
			return false;
		}
	}
}
