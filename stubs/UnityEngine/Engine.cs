// Stand-in for Unity's player loop (scene loading, lifecycle, coroutines, cloning) and the phone's push side; the stand-in's own driver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static bool loading;
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> destroyQueue = new List<Object>();
		static List<Action> nextFrame = new List<Action>();
		static Action builder;
		internal static int pendingLevel = -1;
		internal static int requests;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static bool Busy { get { return Volatile.Read(ref requests) > 0; } }

		public static List<GameObject> Roots()
		{
			return objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();
		}

		public static void Load(Action buildScene)
		{
			builder = buildScene;
			// Every root object is destroyed, with no exception for objects that Unity keeps
			// across a scene load through DontDestroyOnLoad.
			foreach (GameObject go in Roots()) DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			nextFrame.Clear();
			pendingLevel = -1;
			loading = true;
			try { buildScene(); }
			finally { loading = false; }
			for (int i = 0; i < objects.Count; i++) {
				GameObject go = objects[i];
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) ActivateComponent(c);
			}
		}

		public static void Step()
		{
			Time.Advance();
			List<Action> later = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in later) Guard(a);
			List<MonoBehaviour> all = Behaviours();
			foreach (MonoBehaviour b in all)
				if (!b.started && b.awoken && b._enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in all)
				if (b.started && b._enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.lastFrame != Time.frameCount && Ready(co)) Resume(co);
			coroutines.RemoveAll(co => co.done);
			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o is GameObject) DestroyNow((GameObject)o);
				else DestroyComponent((Component)o);
			}
			if (pendingLevel >= 0) {
				Application.loadedLevel = pendingLevel;
				Load(builder);
			}
		}

		public static void Broadcast(string method, object arg)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}

		internal static void NextFrame(Action a) { nextFrame.Add(a); }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy) list.AddRange(go.components.OfType<MonoBehaviour>());
			return list;
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToArray())
				foreach (GameObject g in Tree(t.gameObject)) yield return g;
		}

		// Lifecycle

		internal static void Activate(GameObject root)
		{
			if (loading) return;
			foreach (GameObject go in Tree(root))
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) ActivateComponent(c);
		}

		internal static void ActivateComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (loading || b == null || b.destroyed) return;
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b._enabled && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			b.onEnabled = true;
			Call(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			b.onEnabled = false;
			Call(b, "OnDisable");
		}

		internal static void Deactivate(GameObject root)
		{
			HashSet<GameObject> tree = new HashSet<GameObject>();
			foreach (GameObject go in Tree(root)) {
				if (!go.activeInHierarchy) continue;
				tree.Add(go);
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour && ((Behaviour)c).onEnabled) Disable((Behaviour)c);
			}
			foreach (Coroutine co in coroutines)
				if (tree.Contains(co.owner.gameObject)) co.done = true;
		}

		internal static void QueueDestroy(Object o)
		{
			if (o && !destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			if (go.activeInHierarchy) Deactivate(go);
			foreach (GameObject g in Tree(go).ToList()) {
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour && ((Behaviour)c).awoken) Call(c, "OnDestroy");
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				objects.Remove(g);
			}
			Transform p = go.transform.parent;
			if ((object)p != null) p.children.Remove(go.transform);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed || c is Transform) return;
			Behaviour b = c as Behaviour;
			if (b != null && b.onEnabled) Disable(b);
			if (b != null && b.awoken) Call(b, "OnDestroy");
			foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// Reflection calls

		static MethodInfo Find(Type type, string name, bool withArg)
		{
			(Type, string) key = (type, name + (withArg ? "/1" : "/0"));
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (withArg ? 1 : 0));
			methods[key] = m;
			return m;
		}

		static void Call(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name, false);
			if (m == null) return;
			object r = Invoke(m, c, null);
			if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
		}

		internal static bool CallMessage(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name, true);
			if (m != null && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) {
				Invoke(m, c, new object[] { arg });
				return true;
			}
			m = Find(c.GetType(), name, false);
			if (m == null) return false;
			Invoke(m, c, null);
			return true;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return null;
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		static void Report(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Replace(Environment.NewLine, " "));
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static bool Ready(Coroutine co)
		{
			if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
				co.done = true;
				return false;
			}
			if (co.waitFor is WWW) return ((WWW)co.waitFor).isDone;
			if (co.waitFor is Coroutine) return ((Coroutine)co.waitFor).done;
			return Time.time >= co.resumeAt;
		}

		// A coroutine that ends lets those waiting for it go on in the same frame.
		static void Resume(Coroutine co)
		{
			Advance(co);
			if (co.done)
				foreach (Coroutine w in coroutines.ToArray())
					if (w.waitFor == co && !w.done && w.lastFrame != Time.frameCount && Ready(w)) Resume(w);
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			co.waitFor = null;
			co.resumeAt = 0;
			try {
				if (!co.routine.MoveNext()) {
					co.done = true;
					return;
				}
			}
			catch (Exception e) {
				Report(e);
				co.done = true;
				return;
			}
			object y = co.routine.Current;
			if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WWW || y is Coroutine) co.waitFor = y;
			else if (y is IEnumerator) co.waitFor = StartCoroutine(co.owner, (IEnumerator)y);
		}

		// Instantiate

		internal static GameObject Clone(GameObject src)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			foreach (KeyValuePair<object, object> pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			root.name = src.name + "(Clone)";
			if (root.activeInHierarchy) Activate(root);
			return root;
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(s.name);
			g._activeSelf = s._activeSelf;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			if (parent != null) g.transform.AttachRaw(parent);
			foreach (Component c in s.components)
				if (!(c is Transform) && !c.destroyed) {
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.gameObject = g;
					if (c is Behaviour) ((Behaviour)n)._enabled = ((Behaviour)c)._enabled;
					g.components.Add(n);
					map[c] = n;
				}
			foreach (Transform child in s.transform.children.ToArray()) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static bool Serialized(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Arrays or lists whose elements are themselves arrays or lists pass this test, so
			// Instantiate copies them here, whereas Unity does not serialize nested collections
			// and leaves such fields out of the copy.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array) {
				Array a = (Array)v;
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			if (v is IList) {
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) n.Add(CopyValue(x, map, depth));
				return n;
			}
			if (depth > 7) return null;
			object inst = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(v.GetType(), true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, inst, map, depth + 1);
			return inst;
		}
	}

	public static class Phone
	{
		internal static string pending;

		public static void OpenFromNotification(string payload)
		{
			pending = payload;
			Engine.Broadcast("OnApplicationPause", true);
			Engine.Broadcast("OnApplicationPause", false);
		}
	}
}
