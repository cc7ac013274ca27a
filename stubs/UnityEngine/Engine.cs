// Stand-in for the Unity engine: the player loop (frames, messages, coroutines, invokes, destroys, scene loads) the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static List<MonoBehaviour> pendingAwake; // set while a scene builder runs
		static string pendingScene;

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static IEnumerable<GameObject> SceneObjects
		{
			get { return objects.FindAll(o => !o.destroyed && !o.isAsset); }
		}

		public static void LoadSceneNow(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded: no builder is registered for it.");
				return;
			}
			foreach (var go in objects.ToArray())
				if (!go.destroyed && !go.isAsset && go.tr.par == null && !go.dontDestroy)
					DestroyNow(go);
			var old = SceneManager.active;
			SceneManager.active = new Scene(name);
			var list = pendingAwake = new List<MonoBehaviour>();
			try { build(); }
			finally { pendingAwake = null; }
			foreach (var b in list)
				if (!b.destroyed && !b.awoken && b.go.activeInHierarchy)
					Awaken(b);
			Sweep();
			SceneManager.Raise(old);
		}

		public static void Step(float dt)
		{
			Time.Advance(dt);
			var list = behaviours.ToArray();
			// Exactly one FixedUpdate per step whatever dt is, and none yet for behaviours still
			// waiting for Start; Unity calls Start first and runs FixedUpdate zero or more times a
			// frame by its fixed timestep.
			foreach (var b in list)
				if (b.started && Live(b))
					Send(b, "FixedUpdate");
			RunCoroutines(0);
			foreach (var b in list)
				if (!b.started && Live(b))
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (var b in list)
				if (b.started && Live(b))
					Send(b, "Update");
			RunCoroutines(1);
			RunInvokes();
			foreach (var b in list)
				if (b.started && Live(b))
					Send(b, "LateUpdate");
			Input.EndFrame();
			while (toDestroy.Count > 0)
			{
				var doomed = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (var o in doomed)
					DestroyNow(o);
			}
			Sweep();
			if (pendingScene != null)
			{
				var name = pendingScene;
				pendingScene = null;
				LoadSceneNow(name);
			}
		}

		// Application quit: OnApplicationQuit to every behaviour, then PlayerPrefs are written.
		public static void Quit()
		{
			// Only sends OnApplicationQuit and saves PlayerPrefs; the process keeps running and
			// Step still works afterwards, whereas Unity's Application.Quit ends the player.
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && !b.go.isAsset && b.go.activeInHierarchy)
					Send(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (var go in objects)
			{
				go.destroyed = true;
				foreach (var c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			Errors.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			scenes.Clear();
			pendingAwake = null;
			pendingScene = null;
			Resources.Clear();
			SceneManager.Clear();
			Time.Reset();
			PlayerPrefs.ResetForTests();
			Input.ResetForTests();
		}

		internal static void RequestLoad(string name)
		{
			pendingScene = name;
		}

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.awoken && b.isEnabled && !b.go.isAsset && b.go.activeInHierarchy;
		}

		// A new component: registered, then Awake/OnEnable at once on an active scene object (deferred while a builder runs).
		internal static void Added(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null)
				return;
			behaviours.Add(b);
			if (b.go.isAsset)
				return;
			if (pendingAwake != null)
				pendingAwake.Add(b);
			else if (b.go.activeInHierarchy)
				Awaken(b);
		}

		static void Awaken(MonoBehaviour b)
		{
			b.awoken = true;
			Send(b, "Awake");
			if (!b.destroyed && b.isEnabled && !b.onEnabled && b.go.activeInHierarchy)
			{
				b.onEnabled = true;
				Send(b, "OnEnable");
			}
		}

		// go's activeInHierarchy changed to now: OnEnable (Awake the first time) or OnDisable down the tree.
		internal static void ActiveChanged(GameObject go, bool now)
		{
			if (go.isAsset)
				return;
			foreach (var c in go.components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.destroyed)
					continue;
				if (go.activeInHierarchy != now)
					return;
				if (now)
				{
					if (!b.awoken)
					{
						if (pendingAwake != null)
							pendingAwake.Add(b);
						else
							Awaken(b);
					}
					else if (b.isEnabled && !b.onEnabled)
					{
						b.onEnabled = true;
						Send(b, "OnEnable");
					}
				}
				else
				{
					StopCoroutines(b, null);
					if (b.onEnabled)
					{
						b.onEnabled = false;
						Send(b, "OnDisable");
					}
				}
			}
			foreach (var t in go.tr.children.ToArray())
				if (t.go.active)
					ActiveChanged(t.go, now);
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.awoken || b.destroyed || b.go.isAsset || !b.go.activeInHierarchy || b.isEnabled == b.onEnabled)
				return;
			b.onEnabled = b.isEnabled;
			Send(b, b.isEnabled ? "OnEnable" : "OnDisable");
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			var go = o as GameObject;
			if (go != null)
			{
				if (go.tr.par != null)
					go.tr.par.children.Remove(go.tr);
				DestroyTree(go);
				return;
			}
			var c = o as Component;
			if (c == null)
			{
				o.destroyed = true;
				return;
			}
			if (c is Transform)
				return;
			DestroyComponent(c);
			c.go.components.Remove(c);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				DestroyComponent(c);
			go.destroyed = true;
			foreach (var t in go.tr.children.ToArray())
				DestroyTree(t.go);
		}

		static void DestroyComponent(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null && !b.destroyed)
			{
				StopCoroutines(b, null);
				CancelInvokes(b, null);
				if (b.onEnabled)
				{
					b.onEnabled = false;
					Send(b, "OnDisable");
				}
				if (b.awoken)
					Send(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.cancelled);
		}

		// --- messages by name (any visibility, base classes too), MethodInfo cached per type ---

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static MethodInfo FindMethod(Type type, string name, int args)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName))
				methods[type] = byName = new Dictionary<string, MethodInfo>();
			string key = args == 0 ? name : name + "/" + args;
			MethodInfo m;
			if (byName.TryGetValue(key, out m))
				return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && (mi.GetParameters().Length == args || m == null && mi.GetParameters().Length == 0))
					{
						m = mi;
						if (mi.GetParameters().Length == args)
							break;
					}
			byName[key] = m;
			return m;
		}

		internal static void Send(MonoBehaviour b, string name, params object[] args)
		{
			var m = FindMethod(b.GetType(), name, args.Length);
			if (m == null)
				return;
			object r;
			try
			{
				r = m.Invoke(b, args.Length == 0 || m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return;
			}
			var routine = r as IEnumerator;
			if (routine != null)
				b.StartCoroutine(routine);
		}

		// Exceptions the game's code threw, as Unity's console would show them; tests read it.
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		// --- coroutines (phase 0: after FixedUpdate, 1: after Update) ---

		static void RunCoroutines(int phase)
		{
			foreach (var c in coroutines.ToArray())
				if (!c.done && Ready(c, phase))
					Advance(c);
		}

		static bool Ready(Coroutine c, int phase)
		{
			if (c.owner.destroyed)
			{
				c.done = true;
				return false;
			}
			var w = c.wait;
			if (w is WaitForFixedUpdate)
				return phase == 0 && Time.frameCount > c.frame;
			if (phase != 1)
				return false;
			if (w is WaitForSeconds)
				return Time.frameCount > c.frame && Time.t >= c.until;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			if (w is WWW)
				return ((WWW)w).isDone;
			return Time.frameCount > c.frame;
		}

		internal static void Advance(Coroutine c)
		{
			while (true)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Report(e); more = false; }
				if (c.done)
					return;
				if (!more)
				{
					c.done = true;
					foreach (var p in coroutines.ToArray())
						if (!p.done && p.wait == c)
							Advance(p);
					return;
				}
				var w = c.routine.Current;
				c.wait = w;
				c.frame = Time.frameCount;
				var s = w as WaitForSeconds;
				if (s != null)
					c.until = Time.t + s.seconds;
				var nested = w as IEnumerator;
				if (nested != null && !(w is WWW))
				{
					var child = c.owner.StartCoroutine(nested);
					c.wait = child;
					if (child != null && !child.done)
						return;
					continue;
				}
				return;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (var c in coroutines)
				if (c.owner == (object)owner && (method == null || c.method == method))
					c.done = true;
		}

		// --- Invoke timers ---

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.cancelled)
					continue;
				if (i.owner.destroyed)
				{
					i.cancelled = true;
					continue;
				}
				if (Time.t < i.due)
					continue;
				if (i.repeat > 0)
					i.due += i.repeat;
				else
					i.cancelled = true;
				Send(i.owner, i.name);
			}
		}

		internal static void CancelInvokes(MonoBehaviour owner, string name)
		{
			foreach (var i in invokes)
				if (i.owner == (object)owner && (name == null || i.name == name))
					i.cancelled = true;
		}

		// --- Instantiate: copy the tree, remap references into it, then Awake/OnEnable of the copies ---

		internal static Object Clone(Object original, bool pose, Vector3 position, Quaternion rotation)
		{
			var src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if (src == null)
			{
				var o = original.ShallowCopy();
				o.destroyed = false;
				return o;
			}
			var map = new Dictionary<Object, Object>();
			var fresh = new List<KeyValuePair<Component, Component>>();
			var root = CopyTree(src, null, map, fresh);
			root.name = src.name + "(Clone)";
			foreach (var p in fresh)
				CopyFields(p.Key, p.Value, map);
			if (pose)
			{
				root.tr.position = position;
				root.tr.rotation = rotation;
			}
			foreach (var p in fresh)
				if (!p.Value.destroyed)
					Added(p.Value);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> fresh)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.active = src.active;
			if (src.tr is RectTransform)
				go.ReplaceTransform(new RectTransform());
			go.tr.lp = src.tr.lp;
			go.tr.lr = src.tr.lr;
			go.tr.ls = src.tr.ls;
			if (parent != null)
			{
				go.tr.par = parent;
				parent.children.Add(go.tr);
			}
			map[src] = go;
			map[src.tr] = go.tr;
			foreach (var sc in src.components)
			{
				if (sc is Transform)
					continue;
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				c.go = go;
				go.components.Add(c);
				if (c is Behaviour)
					((Behaviour)c).isEnabled = ((Behaviour)sc).isEnabled;
				map[sc] = c;
				fresh.Add(new KeyValuePair<Component, Component>(sc, c));
			}
			foreach (var t in src.tr.children)
				CopyTree(t.go, go.tr, map, fresh);
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			List<FieldInfo> fields;
			if (!fieldCache.TryGetValue(src.GetType(), out fields))
			{
				fields = new List<FieldInfo>();
				// Copies every instance field declared below MonoBehaviour, Behaviour and
				// Component, private and non-serialized ones included; Unity's Instantiate copies
				// only serialized fields and leaves the rest at their initial values.
				for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				fieldCache[src.GetType()] = fields;
			}
			foreach (var f in fields)
				f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			var o = v as Object;
			if ((object)o != null)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			var a = v as Array;
			if (a != null)
			{
				var b = (Array)a.Clone();
				var et = a.GetType().GetElementType();
				if (et.IsValueType || et == typeof(string))
					return b;
				var idx = new int[b.Rank];
				for (int i = 0; i < b.Length; i++)
				{
					int r = i;
					for (int d = b.Rank - 1; d >= 0; d--)
					{
						idx[d] = b.GetLowerBound(d) + r % b.GetLength(d);
						r /= b.GetLength(d);
					}
					b.SetValue(Remap(b.GetValue(idx), map), idx);
				}
				return b;
			}
			if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in (IList)v)
					list.Add(Remap(x, map));
				return list;
			}
			// Other objects, such as a Dictionary or a plain class instance, stay shared with the
			// original; Unity deep-copies serializable classes and gives unserialized fields fresh
			// values.
			return v;
		}
	}

	internal sealed class Invocation
	{
		internal MonoBehaviour owner;
		internal string name;
		internal double due;
		internal float repeat;
		internal bool cancelled;
	}
}
