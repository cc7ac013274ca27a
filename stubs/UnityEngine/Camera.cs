// Stand-in for the Unity engine: Camera, orthographic, screen (0,0) at the bottom left.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The active, enabled camera whose GameObject is tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects)
				{
					if (!go || !go.activeInHierarchy || go.tag != "MainCamera") continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam && cam.enabled) return cam;
				}
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * aspect; } }

		/// <summary>
		/// Assumes an unrotated orthographic camera filling the screen; Unity also handles
		/// perspective projection, rotation and a partial viewport rect.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / Screen.width - 0.5f) * 2f * HalfWidth,
				c.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(((position.x - c.x) / (2f * HalfWidth) + 0.5f) * Screen.width,
				((position.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, position.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - 0.5f) * 2f * HalfWidth,
				c.y + (position.y - 0.5f) * 2f * orthographicSize, c.z + position.z);
		}
	}
}
