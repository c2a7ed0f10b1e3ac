// Stand-in for the Unity engine's player loop, not part of Unity's API: the host (example/) registers
// scenes and assets here, feeds Input, and runs frames. Life cycle, coroutines, scene loads and
// destroys follow Unity's order: physics and its callbacks, Update, coroutines, LateUpdate,
// OnPostRender, then the frame's destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static bool building, makingAssets;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string pendingScene;
		static AsyncOperation pendingLoad;

		/// <summary>Exceptions thrown by the game's scripts, logged as Unity does and kept here.</summary>
		public static List<Exception> errors = new List<Exception>();

		/// <summary>Clears the world and time, and reads PlayerPrefs from the given folder.</summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in objects.ToArray()) Kill(go);
			destroyQueue.Clear(); routines.Clear(); errors.Clear();
			scenes.Clear(); assets.Clear();
			pendingScene = null; pendingLoad = null;
			Time.Reset();
			Input.Clear();
			Social.Reset();
			Application.persistentDataPath = persistentDataPath;
			System.IO.Directory.CreateDirectory(persistentDataPath);
			Application.loadedLevelName = "";
			PlayerPrefs.Load();
		}

		public static void AddScene(string name, Action build) => scenes[name] = build;

		/// <summary>Builds objects that stay out of the world, as prefabs do, and registers the root under a Resources path.</summary>
		public static T AddAsset<T>(string path, Func<T> make) where T : Object
		{
			makingAssets = true;
			try { T asset = make(); assets[path] = asset; return asset; }
			finally { makingAssets = false; }
		}

		/// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the named scene.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Time.levelStart = Time.time;
			building = true;
			int first = objects.Count;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject go in objects.GetRange(first, objects.Count - first))
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour m) WakeComponent(m);
		}

		internal static AsyncOperation LoadLater(string name)
		{
			pendingScene = name;
			return pendingLoad = new AsyncOperation();
		}

		public static void Frame()
		{
			Time.Advance();
			foreach (MonoBehaviour m in Behaviours())
				if (m.isOn && !m.started && !m.destroyed) { m.started = true; Call(m, "Start"); }
			// Physics advances once per frame by that frame's deltaTime. Unity instead steps it in
			// fixed steps of Time.fixedDeltaTime, zero or more times a frame.
			Physics2D.Step(Time.deltaTime);
			foreach (MonoBehaviour m in Behaviours()) if (m.isOn && !m.destroyed) Call(m, "Update");
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.frame < Time.frameCount && Ready(c)) Step(c);
			routines.RemoveAll(c => c.done);
			foreach (MonoBehaviour m in Behaviours()) if (m.isOn && !m.destroyed) Call(m, "LateUpdate");
			Camera cam = Camera.main;
			if (cam)
				foreach (Component c in cam.gameObject.components.ToArray())
					if (c is MonoBehaviour m && m.isOn) Call(m, "OnPostRender");
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
				pendingLoad.isDone = true;
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames for the given seconds of unscaled time.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0, n = Mathf.CeilToInt(seconds * 60 - 0.001f); i < n; i++) Frame();
		}

		/// <summary>OnApplicationQuit on every active script, then PlayerPrefs saved.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour m in Behaviours()) if (m.isOn) Call(m, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour m) list.Add(m);
			return list;
		}

		internal static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour m) WakeComponent(m);
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.active) Wake(t.gameObject);
		}

		internal static void WakeComponent(MonoBehaviour m)
		{
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.enabled && !m.isOn && m.gameObject.activeInHierarchy) { m.isOn = true; Call(m, "OnEnable"); }
		}

		internal static void Disable(MonoBehaviour m)
		{
			if (m.isOn) { m.isOn = false; Call(m, "OnDisable"); }
		}

		internal static void Sleep(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour m)
				{
					m.StopAllCoroutines();
					Disable(m);
				}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.active) Sleep(t.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is Component comp && !(o is Transform))
			{
				if (comp is MonoBehaviour m) { m.StopAllCoroutines(); Disable(m); }
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				return;
			}
			GameObject go = o is Transform tr ? tr.gameObject : o as GameObject;
			if (go == null) { o.destroyed = true; return; }
			if (go.activeInHierarchy && !go.isAsset) Sleep(go);
			Kill(go);
			go.transform.parent?.children.Remove(go.transform);
		}

		static void Kill(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
			foreach (Transform t in go.transform.children) Kill(t.gameObject);
		}

		// Clones a hierarchy; fields that point into it point at the clones.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasMakingAssets = makingAssets;
			makingAssets = false;
			GameObject copy = CloneTree(src, null, map);
			makingAssets = wasMakingAssets;
			copy.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (!building && copy.activeInHierarchy) Wake(copy);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform t in src.transform.children) CloneTree(t.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					bool engine = t.Assembly == typeof(Engine).Assembly;
					// Unity's Instantiate also copies private fields marked SerializeField. Here,
					// private fields of the game's scripts keep the values a fresh instance gets;
					// only the stubs' own private fields are copied.
					if (!engine && !f.IsPublic) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) nl.Add(Remap(e, map));
				return nl;
			}
			// Other reference values, instances of [Serializable] classes included, end up shared
			// between the original and the clone. Unity's Instantiate gives the clone its own
			// copies.
			return v;
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			return methods[(type, name, args)] = found;
		}

		/// <summary>Calls a message method by name if the script has one; a returned IEnumerator runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1) ?? (arg != null ? FindMethod(target.GetType(), name, 0) : null);
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) target.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException); }
		}

		static void Report(Exception ex)
		{
			errors.Add(ex);
			Debug.LogException(ex);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			routines.Add(c);
			Step(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForSeconds _: return Time.time >= c.until;
				case Coroutine inner: return inner.done && !inner.stopped;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		static void Step(Coroutine c)
		{
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception ex) { c.done = true; Report(ex); return; }
			object y = c.routine.Current;
			if (y is IEnumerator nested) y = c.owner.StartCoroutine(nested);
			if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
			c.wait = y;
			c.frame = Time.frameCount;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
