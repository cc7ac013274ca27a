// Stand-in for the Unity engine: Time, advanced by Engine.Step (simulated clock, not the wall clock).
namespace UnityEngine
{
	public static class Time
	{
		internal static double t, unscaled;

		public static float deltaTime { get; private set; }
		public static float time { get { return (float)t; } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float fixedTime { get { return (float)t; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			t += deltaTime;
			unscaled += dt;
		}

		internal static void Reset()
		{
			t = unscaled = 0;
			deltaTime = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
