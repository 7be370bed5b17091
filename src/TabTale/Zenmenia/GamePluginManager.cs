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

		public void LogEvent(string pEventName, string pParamName = null, string pParamValue = null)
		{
			Dictionary<string, string> lParams = null;
			if (pParamName != null)
			{
				lParams = new Dictionary<string, string>();
				lParams[pParamName] = pParamValue;
			}
			AnalyticsSink.LogEvent(pEventName, lParams);
		}

		public void LogStartEvent(string pEventName)
		{
			AnalyticsSink.LogEvent(pEventName, null, true);
		}

		public void LogEndEvent(string pEventName)
		{
			AnalyticsSink.EndTimedEvent(pEventName);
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

		public void StartCurSceneDurationFlurry(GameSceneId pId, bool pIsLocked)
		{
			LogStartEvent(SceneDurationEvent(pId, pIsLocked));
		}

		// The scene was unlocked while the player was in it: the locked duration ends, the
		// unlocked one starts.
		public void ChangeCurSceneDurationFlurry(GameSceneId pId)
		{
			LogEndEvent(SceneDurationEvent(pId, true));
			LogStartEvent(SceneDurationEvent(pId, false));
		}

		public void EndCurSceneDurationFlurry(GameSceneId pId, bool pIsLocked)
		{
			LogEndEvent(SceneDurationEvent(pId, pIsLocked));
		}

		public void SceneEntryFlurry(GameSceneId pId, bool pIsLocked)
		{
			LogEvent(pId + "_Entry", "Status", LockName(pIsLocked));
		}

		// Names and values pair by index; pNeedSceneId adds the current scene.
		public void CommonButtonClickRecord(string pEventName, string[] pParamNames, string[] pParamValues, bool pNeedSceneId)
		{
			Dictionary<string, string> lParams = new Dictionary<string, string>();
			for (int i = 0; i < pParamNames.Length; i++)
				lParams[pParamNames[i]] = pParamValues[i];
			if (pNeedSceneId)
				lParams["Scene"] = gameData.currentSceneId.ToString();
			AnalyticsSink.LogEvent(pEventName, lParams);
		}

		public void ButtonRvAvailableRecord(AssetCategoryType pType, int pIndex)
		{
			RvButtonRecord("RV_Button_Available", pType, pIndex);
		}

		public void ButtonRvClickedRecord(AssetCategoryType pType, int pIndex)
		{
			RvButtonRecord("RV_Button_Clicked", pType, pIndex);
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

		// The renderer is not rebuilt here, so the capture has the size asked and blank, opaque white pixels.
		public Texture2D TakeCameraScreenCapture(Camera pCamera, int pWidth, int pHeight)
		{
			Texture2D lTexture = new Texture2D(pWidth, pHeight, TextureFormat.ARGB32, false);
			lTexture.name = pCamera.name + " capture";
			Color[] lPixels = new Color[pWidth * pHeight];
			for (int i = 0; i < lPixels.Length; i++) lPixels[i] = Color.white;
			lTexture.SetPixels(lPixels);
			return lTexture;
		}

		public string GetTexturePersistentDataPath(string pPath)
		{
			return Path.Combine(Application.persistentDataPath, pPath);
		}

		// The file holds the width and height, then each pixel's r, g, b, a as floats.
		public void SaveTextureToPersistentDataPath(Texture2D pTexture, string pPath)
		{
			string lFile = GetTexturePersistentDataPath(pPath);
			Directory.CreateDirectory(Path.GetDirectoryName(lFile));
			using (BinaryWriter lWriter = new BinaryWriter(File.Create(lFile)))
			{
				lWriter.Write(pTexture.width);
				lWriter.Write(pTexture.height);
				foreach (Color lColor in pTexture.GetPixels())
				{
					lWriter.Write(lColor.r);
					lWriter.Write(lColor.g);
					lWriter.Write(lColor.b);
					lWriter.Write(lColor.a);
				}
			}
		}

		// Reads a file written by SaveTextureToPersistentDataPath (a path as GetTexturePersistentDataPath
		// names it); the callback gets null when there is no such file.
		public IEnumerator ProcessDownloadImage(string pPath, Action<Texture2D> pOnFinished)
		{
			if (!File.Exists(pPath))
			{
				pOnFinished(null);
				yield break;
			}
			Texture2D lTexture;
			using (BinaryReader lReader = new BinaryReader(File.OpenRead(pPath)))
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
			pOnFinished(lTexture);
		}

		#endregion
	}
}
