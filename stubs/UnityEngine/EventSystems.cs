// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem; no UI blocks the pointer here.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem active, fallback;

		// The scene's enabled EventSystem, else a default one.
		public static EventSystem current
		{
			get
			{
				if (active) return active;
				return fallback ?? (fallback = new EventSystem());
			}
		}

		void OnEnable() { active = this; }
		void OnDisable() { if (active == this) active = null; }

		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}
