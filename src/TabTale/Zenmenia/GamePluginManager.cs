using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The game's side of the plugins: builds the analytics events and hands them to the analytics
	/// service, asks the rewarded videos, and takes, saves and reads back the avatar picture.
	/// </summary>
	public class GamePluginManager
	{
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public IRewardedAds rewardedAds { get; set; }

		public string characterAvatarImagePath
		{
			get { return "CharacterAvatar.tex"; }
		}

		public bool IsAdReady
		{
			get { return rewardedAds.IsAdReady(); }
		}

		#region Analytics

		public void LogEvent(string eventName, string paramName = null, string paramValue = null)
		{
			Dictionary<string, string> lParams = null;
			if (paramName != null)
			{
				lParams = new Dictionary<string, string>();
				lParams[paramName] = paramValue;
			}
			AnalyticsSink.LogEvent(eventName, lParams);
		}

		public void LogStartEvent(string eventName)
		{
			AnalyticsSink.LogEvent(eventName, null, true);
		}

		public void LogEndEvent(string eventName)
		{
			AnalyticsSink.EndTimedEvent(eventName);
		}

		// A timed event per scene and lock state, e.g. "Spa_duration_locked".
		private string SceneDurationEvent(GameSceneId pId, bool pIsLocked)
		{
			return pId + "_duration_" + LockName(pIsLocked);
		}

		private string LockName(bool pIsLocked)
		{
			return pIsLocked ? "locked" : "unlocked";
		}

		public void StartCurSceneDurationFlurry(GameSceneId id, bool isLocked)
		{
			LogStartEvent(SceneDurationEvent(id, isLocked));
		}

		// The scene was unlocked while the player was in it: the locked duration ends, the
		// unlocked one starts.
		public void ChangeCurSceneDurationFlurry(GameSceneId id)
		{
			LogEndEvent(SceneDurationEvent(id, true));
			LogStartEvent(SceneDurationEvent(id, false));
		}

		public void EndCurSceneDurationFlurry(GameSceneId id, bool isLocked)
		{
			LogEndEvent(SceneDurationEvent(id, isLocked));
		}

		public void SceneEntryFlurry(GameSceneId id, bool isLocked)
		{
			LogEvent(id + "_Entry", "Status", LockName(isLocked));
		}

		// Names and values pair by index; needSceneId adds the current scene.
		public void CommonButtonClickRecord(string eventName, string[] paramNames, string[] paramValues, bool needSceneId)
		{
			Dictionary<string, string> lParams = new Dictionary<string, string>();
			for (int i = 0; i < paramNames.Length; i++)
				lParams[paramNames[i]] = paramValues[i];
			if (needSceneId)
				lParams["Scene"] = gameData.currentSceneId.ToString();
			AnalyticsSink.LogEvent(eventName, lParams);
		}

		public void ButtonRvAvailableRecord(AssetCategoryType type, int index)
		{
			RvButtonRecord("RV_Button_Available", type, index);
		}

		public void ButtonRvClickedRecord(AssetCategoryType type, int index)
		{
			RvButtonRecord("RV_Button_Clicked", type, index);
		}

		private void RvButtonRecord(string pEventName, AssetCategoryType pType, int pIndex)
		{
			Dictionary<string, string> lParams = new Dictionary<string, string>();
			lParams["Category"] = pType.ToString();
			lParams["Index"] = pIndex.ToString();
			AnalyticsSink.LogEvent(pEventName, lParams);
		}

		#endregion

		#region Textures

		// The renderer is not rebuilt here, so the capture has the size asked and blank pixels.
		public Texture2D TakeCameraScreenCapture(Camera camera, int width, int height)
		{
			Texture2D lTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
			lTexture.name = camera.name + " capture";
			return lTexture;
		}

		public string GetTexturePersistentDataPath(string path)
		{
			return Path.Combine(Application.persistentDataPath, path);
		}

		// The file holds the width and height, then each pixel's r, g, b, a as floats.
		public void SaveTextureToPersistentDataPath(Texture2D texture, string path)
		{
			string lFile = GetTexturePersistentDataPath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(lFile));
			using (BinaryWriter lWriter = new BinaryWriter(File.Create(lFile)))
			{
				lWriter.Write(texture.width);
				lWriter.Write(texture.height);
				foreach (Color lColor in texture.GetPixels())
				{
					lWriter.Write(lColor.r);
					lWriter.Write(lColor.g);
					lWriter.Write(lColor.b);
					lWriter.Write(lColor.a);
				}
			}
		}

		// Reads a file written by SaveTextureToPersistentDataPath (path as GetTexturePersistentDataPath
		// names it); the callback gets null when there is no such file.
		public IEnumerator ProcessDownloadImage(string path, Action<Texture2D> onFinished)
		{
			if (!File.Exists(path))
			{
				onFinished(null);
				yield break;
			}
			Texture2D lTexture;
			using (BinaryReader lReader = new BinaryReader(File.OpenRead(path)))
			{
				int lWidth = lReader.ReadInt32();
				int lHeight = lReader.ReadInt32();
				Color[] lPixels = new Color[lWidth * lHeight];
				for (int i = 0; i < lPixels.Length; i++)
					lPixels[i] = new Color(lReader.ReadSingle(), lReader.ReadSingle(), lReader.ReadSingle(), lReader.ReadSingle());
				lTexture = new Texture2D(lWidth, lHeight, TextureFormat.ARGB32, false);
				lTexture.SetPixels(lPixels);
				lTexture.Apply();
			}
			onFinished(lTexture);
		}

		#endregion
	}
}
