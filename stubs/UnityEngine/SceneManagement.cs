// Stand-in for the Unity engine: SceneManager, Scene, LoadSceneMode (loads run the host's builders at the end of the frame) and AsyncOperation.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }
	}

	public static class SceneManager
	{
		internal static Scene active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static void LoadScene(string sceneName)
		{
			Engine.RequestLoad(sceneName);
		}

		/// <summary>
		/// The returned operation is empty, with no progress or done state, unlike Unity's
		/// AsyncOperation. The load still runs at the end of the frame, as with LoadScene.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			Engine.RequestLoad(sceneName);
			return new AsyncOperation();
		}

		internal static void Raise(Scene old)
		{
			if (activeSceneChanged != null)
				foreach (Action<Scene, Scene> h in activeSceneChanged.GetInvocationList())
					try { h(old, active); }
					catch (Exception e) { Engine.Report(e); }
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
					try { h(active, LoadSceneMode.Single); }
					catch (Exception e) { Engine.Report(e); }
		}

		internal static void Clear()
		{
			active = default(Scene);
			sceneLoaded = null;
			activeSceneChanged = null;
		}
	}
}
