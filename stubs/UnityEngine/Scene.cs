// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): scenes are builders the host added with Engine.AddScene.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		// Loads at the start of the next frame (Engine.Step).
		public static void LoadScene(string sceneName) { Engine.sPendingScene = sceneName; }

		public static Scene GetActiveScene() { return new Scene { name = Engine.sActiveScene }; }

		internal static void Loaded()
		{
			if (sceneLoaded != null) sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Clear() { sceneLoaded = null; }
	}
}
