// Stand-in for the Unity engine: GameObject (components, active state, Find) and prefab assets.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true;
		internal bool isAsset;
		internal bool dontDestroy;

		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.objects.Add(this);
		}

		// For the host: an asset (prefab) that is never updated, found or unloaded; Instantiate makes scene copies.
		public static GameObject CreatePrefab(string name)
		{
			var go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		public Transform transform
		{
			get { return tr; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (var t = tr; t != null; t = t.par)
					if (!t.go.active)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			if (activeInHierarchy != was)
				Engine.ActiveChanged(this, !was);
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			if (typeof(Transform).IsAssignableFrom(typeof(T)))
			{
				if (typeof(T) == typeof(RectTransform) && !(tr is RectTransform))
					ReplaceTransform(new RectTransform());
				return (T)(Component)tr;
			}
			// Any type may be added any number of times here; Unity returns null when a component
			// such as a second Rigidbody2D or a DisallowMultipleComponent script cannot be added.
			var c = (T)System.Activator.CreateInstance(typeof(T), true);
			c.go = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		// Active scene objects only.
		public static GameObject Find(string name)
		{
			foreach (var go in Engine.objects)
				if (!go.destroyed && !go.isAsset && go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		// The Transform gives way to a RectTransform keeping parent, children and pose.
		internal void ReplaceTransform(Transform t)
		{
			var old = tr;
			t.go = this;
			t.lp = old.lp;
			t.lr = old.lr;
			t.ls = old.ls;
			t.par = old.par;
			if (old.par != null)
				old.par.children[old.par.children.IndexOf(old)] = t;
			t.children.AddRange(old.children);
			foreach (var child in t.children)
				child.par = t;
			components[0] = t;
			tr = t;
		}

		internal void MarkAsset()
		{
			isAsset = true;
			foreach (var child in tr.children)
				child.go.MarkAsset();
		}
	}
}
