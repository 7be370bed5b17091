// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): a loaded scene is built by the host's builder (Engine.AddScene), else blank.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		// Loads in the background: the current scene runs one more whole frame before the switch.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			Engine.sPendingScene = sceneName;
			Engine.sPendingFrames = 1;
			return new AsyncOperation();
		}

		public static Scene GetActiveScene() { return new Scene { name = Engine.sActiveScene }; }

		internal static void Loaded()
		{
			if (sceneLoaded != null) sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Clear() { sceneLoaded = null; }
	}
}
