// Stand-in for the Unity engine: Transform (local/world pose through parents, hierarchy), RectTransform, Space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each transform's local pose and parent link, and works out world position, rotation
	/// and scale by composing them up the parent chain on each read.
	/// </summary>
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return lp; }
			set { lp = value; }
		}

		public Quaternion localRotation
		{
			get { return lr; }
			set { lr = value; }
		}

		public Vector3 localScale
		{
			get { return ls; }
			set { ls = value; }
		}

		internal Vector3 lossyScale
		{
			get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); }
		}

		public Vector3 position
		{
			get { return par == null ? lp : par.position + par.rotation * Vector3.Scale(par.lossyScale, lp); }
			set
			{
				if (par == null)
				{
					lp = value;
					return;
				}
				var v = Quaternion.Inverse(par.rotation) * (value - par.position);
				var s = par.lossyScale;
				lp = new Vector3(s.x == 0 ? lp.x : v.x / s.x, s.y == 0 ? lp.y : v.y / s.y, s.z == 0 ? lp.z : v.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}

		// Setting parent keeps the world pose, as SetParent(p) does.
		public Transform parent
		{
			get { return par; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == (object)par)
				return;
			for (var t = p; t != null; t = t.par)
				if (t == (object)this)
					return;
			bool wasActive = go.activeInHierarchy;
			var wp = position;
			var wr = rotation;
			var ws = lossyScale;
			if (par != null)
				par.children.Remove(this);
			par = p;
			if (p != null)
			{
				p.children.Add(this);
				if (p.go.isAsset && !go.isAsset)
					go.MarkAsset();
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var s = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(s.x == 0 ? ls.x : ws.x / s.x, s.y == 0 ? ls.y : ws.y / s.y, s.z == 0 ? ls.z : ws.z / s.z);
			}
			if (go.activeInHierarchy != wasActive)
				Engine.ActiveChanged(go, !wasActive);
		}

		public void SetSiblingIndex(int index)
		{
			// A root object is left where it is, unlike Unity, which reorders the scene's root
			// objects.
			if (par == null)
				return;
			par.children.Remove(this);
			par.children.Insert(Mathf.Clamp(index, 0, par.children.Count), this);
		}

		// A direct child by name, or a path "a/b" down the tree; inactive ones too.
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children)
					if (c.go.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			if (relativeTo == Space.Self)
				lr = lr * Quaternion.Euler(eulers);
			else
				rotation = Quaternion.Euler(eulers) * rotation;
		}
	}

	public class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		// The local position's x and y.
		public Vector2 anchoredPosition
		{
			// Ignores anchors and pivot, unlike Unity, where this is the pivot's offset from the
			// anchors.
			get { return new Vector2(lp.x, lp.y); }
			set { lp = new Vector3(value.x, value.y, lp.z); }
		}
	}
}
