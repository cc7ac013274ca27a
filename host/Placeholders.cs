// Fills the engine-typed references a builder left unset with blank placeholders: missing art, not logic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Placeholders
	{
		static readonly Assembly EngineAssembly = typeof(GameObject).Assembly;
		static readonly Type[] TooGeneric = { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		// Fields whose null is state the script reads (a crate without parent or child, a jewel
		// without time bonus).
		public static readonly HashSet<string> LeaveNull = new HashSet<string> { "Crate.Parent", "Crate.Child", "Jewel.TimeBonus", "SocialManager.MyPicture" };

		// root and every object under it (inactive ones too).
		public static void Fill(GameObject root)
		{
			var all = new List<GameObject>();
			Collect(root.transform, all);
			FillObjects(all);
		}

		internal static void FillObjects(IEnumerable<GameObject> objects)
		{
			foreach (var go in objects.ToList())
				foreach (var c in go.GetComponents<Component>().ToList())
					FillComponent(c);
		}

		static void Collect(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			for (int i = 0; i < t.childCount; i++)
				Collect(t.GetChild(i), all);
		}

		static void FillComponent(Component c)
		{
			for (var type = c.GetType(); type != null && type.Assembly != EngineAssembly; type = type.BaseType)
			{
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// What Unity's inspector holds: public fields (src/ marks no private one serialized).
					if (!f.IsPublic || f.IsInitOnly || LeaveNull.Contains(type.Name + "." + f.Name))
						continue;
					var ft = f.FieldType;
					if (IsEngineType(ft))
					{
						var v = f.GetValue(c) as UnityEngine.Object;
						if (v == null)
							f.SetValue(c, Make(ft, c.gameObject, f.Name));
					}
					else if (ft.IsArray && IsEngineType(ft.GetElementType()))
					{
						var arr = f.GetValue(c) as Array;
						if (arr == null)
							continue;
						for (int i = 0; i < arr.Length; i++)
							if (arr.GetValue(i) as UnityEngine.Object == null)
								arr.SetValue(Make(ft.GetElementType(), c.gameObject, f.Name + i), i);
					}
				}
			}
		}

		// An engine type a placeholder may stand for: art, text, sound, plain objects; not SDK behaviours.
		static bool IsEngineType(Type t)
		{
			if (t.Assembly != EngineAssembly || !typeof(UnityEngine.Object).IsAssignableFrom(t) || TooGeneric.Contains(t))
				return false;
			if (t.Namespace == "UnityEngine.UI")
				return true;
			return t.Namespace == "UnityEngine" && !typeof(MonoBehaviour).IsAssignableFrom(t);
		}

		static UnityEngine.Object Make(Type t, GameObject owner, string name)
		{
			if (t == typeof(GameObject))
				return Build.Child(owner, name);
			if (typeof(Component).IsAssignableFrom(t))
			{
				var go = Build.Child(owner, name);
				if (t == typeof(Transform))
					return go.transform;
				return AddComponent(go, t);
			}
			UnityEngine.Object asset;
			try { asset = (UnityEngine.Object)Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { asset = (UnityEngine.Object)Activator.CreateInstance(t, 1, 1); }
			asset.name = name;
			return asset;
		}

		static Component AddComponent(GameObject go, Type t)
		{
			var add = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
			return (Component)add.MakeGenericMethod(t).Invoke(go, null);
		}
	}
}
