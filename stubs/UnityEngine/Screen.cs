// Stand-in for the Unity engine: Screen, its size set by the host (default 720 x 1280).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}
}
