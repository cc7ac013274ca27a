// Host helpers the scene and prefab builders share: objects, prefabs, children, components, scenes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Build
	{
		// Prefab roots made since the last fill; Game.Start and Scene fill them.
		internal static readonly List<GameObject> NewPrefabs = new List<GameObject>();

		// A scene object (under an asset: part of that asset), at its parent's origin.
		public static GameObject Obj(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent, false);
			if (!active)
				go.SetActive(false);
			return go;
		}

		public static GameObject Prefab(string resourcePath)
		{
			var go = GameObject.CreatePrefab(resourcePath.Substring(resourcePath.LastIndexOf('/') + 1));
			Resources.Register(resourcePath, go);
			NewPrefabs.Add(go);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, bool active = true)
		{
			return Obj(name, parent.transform, active);
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		public static void Scene(string name, System.Action build)
		{
			Engine.RegisterScene(name, () =>
			{
				var before = new HashSet<GameObject>(Engine.SceneObjects);
				build();
				Placeholders.FillObjects(Engine.SceneObjects.Where(o => !before.Contains(o)));
				FillNewPrefabs();
			});
		}

		internal static void FillNewPrefabs()
		{
			var roots = NewPrefabs.ToList();
			NewPrefabs.Clear();
			foreach (var p in roots)
				Placeholders.Fill(p);
		}
	}
}
