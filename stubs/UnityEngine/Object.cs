// Stand-in for the Unity engine: UnityEngine.Object (name, null semantics of destroyed objects, Instantiate, Destroy, DontDestroyOnLoad).
namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName;

		public string name
		{
			get { return this is Component ? ((Component)this).go.name : objName; }
			set
			{
				if (this is Component)
					((Component)this).go.name = value;
				else
					objName = value;
			}
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return (object)a == b;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		/// <summary>
		/// Equals here is plain reference equality. Unlike Unity's Equals, it does not count a
		/// destroyed object as equal to null; only == and the bool conversion do that.
		/// </summary>
		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Clone(original, true, position, rotation);
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
				Engine.toDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).go : null);
			if (go == null)
				return;
			var t = go.tr;
			while (t.par != null)
				t = t.par;
			t.go.dontDestroy = true;
		}
	}
}
