// Stand-in for the Unity engine: state-only components (renderers, animation, sound, 2D physics, text mesh); they keep what scripts set and read.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		// World bounds centred on the transform; the size is what the host sets.
		Vector3 boundsSize;
		public Bounds bounds
		{
			get { return new Bounds(transform.position, boundsSize); }
			set { boundsSize = value.size; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	// Triggers and bools are kept by name. The table is kept outside the
	// instance fields so that a copy made by Instantiate starts with its own, empty one.
	public class Animator : Behaviour
	{
		static readonly ConditionalWeakTable<Animator, Dictionary<string, bool>> tables = new ConditionalWeakTable<Animator, Dictionary<string, bool>>();
		Dictionary<string, bool> parameters { get { return tables.GetOrCreateValue(this); } }
		public float speed = 1f;
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
	}

	public class Animation : Behaviour
	{
		public bool Play() { return true; }
	}

	public class ParticleSystem : Component { }

	// Plays until stopped: clips have no length here.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public void AddForceAtPosition(Vector2 force, Vector2 position) { }
		public void AddTorque(float torque) { }
	}

	public class CharacterController : Component
	{
		public void Move(Vector3 motion) { transform.position = transform.position + motion; }
	}

	// A box of size (world units) centred on the transform, as Physics2D.OverlapPoint tests it.
	public class Collider2D : Behaviour
	{
		public Vector2 size = Vector2.one;
		public bool OverlapPoint(Vector2 point)
		{
			Vector3 c = transform.position;
			return Mathf.Abs(point.x - c.x) <= size.x / 2 && Mathf.Abs(point.y - c.y) <= size.y / 2;
		}
	}

	public class PolygonCollider2D : Collider2D { }

	public class Collision2D { }

	public static class Physics2D
	{
		// The first enabled collider on an active scene object that contains the point.
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (GameObject go in Engine.SceneObjects)
			{
				if (!go || !go.activeInHierarchy) continue;
				foreach (Collider2D c in go.GetComponents<Collider2D>())
					if (c.enabled && c.OverlapPoint(point)) return c;
			}
			return null;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class CanvasRenderer : Component
	{
		float alpha = 1f;
		public float GetAlpha() { return alpha; }
		public void SetAlpha(float alpha) { this.alpha = alpha; }
	}
}
