using System;
using UnityEngine.SceneManagement;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace TabTale
{
	public interface ISceneManager
	{
		event Action<string> SceneLoaded;
		void SwitchScene(string sceneName);
	}

	public class GameApplication
	{
		private static GameApplication sInstance;
		private ISceneManager mSceneManager = new GameSceneManager();

		public static GameApplication Instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new GameApplication();
				return sInstance;
			}
		}

		public ISceneManager SceneManager
		{
			get { return mSceneManager; }
		}
	}

	/// <summary>
	/// Loads scenes through the engine and reports each one by name once the engine has loaded it.
	/// </summary>
	public class GameSceneManager : ISceneManager
	{
		public event Action<string> SceneLoaded;

		public void SwitchScene(string sceneName)
		{
			// Hooked again on every switch so exactly one handler listens to the engine.
			UnitySceneManager.sceneLoaded -= OnSceneLoaded;
			UnitySceneManager.sceneLoaded += OnSceneLoaded;
			// Loaded asynchronously, so the leaving scene finishes what it started this frame.
			UnitySceneManager.LoadSceneAsync(sceneName);
		}

		private void OnSceneLoaded(Scene pScene, LoadSceneMode pMode)
		{
			if (SceneLoaded != null)
				SceneLoaded(pScene.name);
		}
	}
}
