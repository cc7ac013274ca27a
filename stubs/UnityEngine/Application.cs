// Stand-in for the Unity engine: Application (platform from env UNITY_PLATFORM), RuntimePlatform, Debug, SystemInfo.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, WP8Player = 20 }

	public static class Application
	{
		/// <summary>
		/// Taken from the UNITY_PLATFORM variable, else Android, and settable here; Unity's is
		/// read-only and reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = Platform();
		static RuntimePlatform Platform()
		{
			RuntimePlatform p;
			return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out p) ? p : RuntimePlatform.Android;
		}

		public static int targetFrameRate = -1;
		public static string bundleIdentifier = "com.example.game";
		public static string LastOpenedURL;

		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit() { Engine.Quit(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
	}
}
