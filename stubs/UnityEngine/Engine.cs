// Stand-in for Unity's player loop, the engine driver the start and the tests run: the live objects,
// the lifecycle messages (found by name, private and hidden ones too, as Unity does), coroutines,
// deferred destroys, Instantiate, SendMessage, the input the start sets, resources and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
	public static class Engine
	{
		const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		internal static Vector3 mousePosition;

		/// <summary>Every Debug.Log/LogWarning/LogError line (also printed to the console).</summary>
		public static List<string> Logs = new List<string>();
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>One frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys; time advances.</summary>
		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.frameCount++;
			keysDown.UnionWith(keysPressed);
			keysPressed.Clear();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.awoken && !b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Call(b, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Call(b, "LateUpdate");
			RunCoroutines(true);
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				Destroy(o, true);
			}
			keysDown.Clear();
		}
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds * 60f - 1e-3f)); }

		/// <summary>Destroys every object not marked DontDestroyOnLoad, now.</summary>
		public static void UnloadScene()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) Destroy(go, true);
		}

		/// <summary>Sends OnApplicationPause(paused) to every active MonoBehaviour.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
		}

		public static void SetMousePosition(Vector3 p) { mousePosition = p; }
		/// <summary>Input.GetKeyDown(k) answers true during the next frame.</summary>
		public static void PressKey(KeyCode k) { keysPressed.Add(k); }
		/// <summary>What Resources.Load(path) answers.</summary>
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
		internal static Object LoadResource(string path) { Object o; return resources.TryGetValue(path, out o) && o ? o : null; }

		internal static void Log(string line)
		{
			Logs.Add(line);
			Console.WriteLine(line);
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		// ---- Messages by name ----

		/// <summary>The most-derived instance method of that name (private too) taking that many parameters.</summary>
		static MethodInfo Method(Type type, string name, int args)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = Array.Find(t.GetMethods(Declared), mi => mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition);
			return methods[key] = m;
		}

		/// <summary>
		/// Calls a script's message with the argument, or without when its method takes none; an exception is logged
		/// as Unity does. Answers whether the script has the message.
		/// </summary>
		static bool Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Method(b.GetType(), name, args.Length);
			if (m == null && args.Length == 1) { m = Method(b.GetType(), name, 0); args = new object[0]; }
			if (m == null) return false;
			if (args.Length == 1 && args[0] != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])) return false;
			try { m.Invoke(b, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		internal static void LogException(Exception e) { Log("Exception: " + e); }

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) received |= Call(b, name, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + ": no script of " + go.name + " has that method");
		}

		// ---- Objects and lifecycle ----

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.components.Add(c);
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.type) == null) AddComponent(go, rc.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			Wake(c);
			return c;
		}

		/// <summary>Awake (once), then OnEnable when enabled, for a script of an active object.</summary>
		static void Wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (!b.onEnabled && Runs(b)) { b.onEnabled = true; Call(b, "OnEnable"); }
		}

		static void Sleep(MonoBehaviour b)
		{
			if (!b.onEnabled) return;
			b.onEnabled = false;
			Call(b, "OnDisable");
		}

		/// <summary>Runs Awake/OnEnable, or OnDisable (coroutines stop), below an object whose activeInHierarchy changed.</summary>
		internal static void ActivationChanged(GameObject go)
		{
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (active) Wake(c);
				else if (c is MonoBehaviour) { Sleep((MonoBehaviour)c); StopCoroutines((MonoBehaviour)c); }
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) ActivationChanged(t.gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour m = b as MonoBehaviour;
			if (m == null || !m.awoken || !m || !m.gameObject.activeInHierarchy) return;
			if (m.enabled) Wake(m); else Sleep(m);
		}

		/// <summary>Now or at the end of the frame: a GameObject with its children and components, or one component.</summary>
		internal static void Destroy(Object obj, bool now)
		{
			if (!obj) return;
			if (!now) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); return; }
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform t in go.transform.children.ToArray()) Destroy(t.gameObject, true);
				foreach (Component c in go.components.ToArray()) Remove(c);
				go.destroyed = true;
				objects.Remove(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (obj is Component && !(obj is Transform)) Remove((Component)obj);
			else obj.destroyed = true;
		}

		/// <summary>OnDisable and OnDestroy (the latter only after Awake), then the component is gone.</summary>
		static void Remove(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Sleep(b);
				StopCoroutines(b);
				if (b.awoken) Call(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
			if (!(c is Transform)) c.gameObject.components.Remove(c);
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					found.AddRange(go.components.FindAll(c => type.IsInstanceOfType(c)));
				}
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		internal static GameObject Find(string name)
		{
			if (!name.Contains("/")) return objects.Find(go => go.name == name && go.activeInHierarchy);
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in objects)
				if (go.transform.parent == null && go.name == parts[0])
				{
					Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			return null;
		}

		// ---- Instantiate ----

		/// <summary>
		/// Copies a GameObject hierarchy (or the one holding a component, answering the copied component): names,
		/// layers, tags, active flags, local transforms and components, whose public and [SerializeField] fields are
		/// copied (arrays, lists and [Serializable] classes deeply); references into the copied hierarchy point to the
		/// copies. The copy sits at the root where the original is; Awake runs once it is filled.
		/// </summary>
		internal static Object Instantiate(Object original)
		{
			if (!original) throw new ArgumentException("Instantiate: the original is null or destroyed");
			GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			root.transform.localRotation = src.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, typeof(Component), map);
			root.SetActive(src.activeSelf);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform t = go.transform;
			if (parent != null) { t.mParent = parent; parent.children.Add(t); }
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.components)
				if (!(c is Transform))
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					Attach(go, copy);
					map[c] = copy;
				}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, t, map);
			if (parent != null) go.SetActive(src.activeSelf);
			return go;
		}

		/// <summary>Copies the fields Unity serializes (public or [SerializeField], not readonly, static, [NonSerialized] or delegates).</summary>
		static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			Object o;
			if (v is Object) return map.TryGetValue((Object)v, out o) ? o : v;
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			Type type = v.GetType();
			if (v is Array)
			{
				Array a = (Array)v, copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) list.Add(CloneValue(e, map));
				return list;
			}
			// [Serializable] classes and structs of the project and its plug-ins, field by field.
			string ns = type.Namespace ?? "";
			if (ns.StartsWith("System") || ns == "UnityEngine" || !type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return v;
			object clone = type.IsValueType ? v : Activator.CreateInstance(type, true);
			CopyFields(v, clone, typeof(object), map);
			return clone;
		}

		// ---- Coroutines ----
		// After each yield a coroutine waits for the next frame's coroutine pass (after Update), or for this frame's
		// end (WaitForEndOfFrame). A WWW is done as soon as it is made, so yielding one waits like null.

		sealed class Wait { public MonoBehaviour owner; public IEnumerator routine; public int frame; public bool endOfFrame; }
		static readonly List<Wait> waits = new List<Wait>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine not started: the game object '" + owner.name + "' is inactive");
				return null;
			}
			Step(owner, routine);
			return new Coroutine();
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			waits.RemoveAll(w => w.owner == (object)owner);
		}

		static void RunCoroutines(bool atEndOfFrame)
		{
			foreach (Wait w in waits.ToArray())
			{
				if (w.endOfFrame != atEndOfFrame || !atEndOfFrame && w.frame >= Time.frameCount) continue;
				if (waits.Remove(w)) Step(w.owner, w.routine);
			}
		}

		static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner) return;
			try { if (!routine.MoveNext()) return; }
			catch (Exception e) { LogException(e); return; }
			waits.Add(new Wait { owner = owner, routine = routine, frame = Time.frameCount, endOfFrame = routine.Current is WaitForEndOfFrame });
		}
	}
}
