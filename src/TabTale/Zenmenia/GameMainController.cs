using System;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The game's service on the root object: input and transition flags, scene locks, the daily
	/// timer, the rate-us and interstitial checks, and the coroutines commands run on it.
	/// </summary>
	public class GameMainController : MonoBehaviour
	{
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }

		public bool isCanDrag = true;
		// Cleared while a scene transition runs.
		public bool SceneTranstionFinished = true;
		// Set by a scene that must finish work before it goes (the dress-up snapshot) to hold the scene switch until it clears it.
		public bool DelaySceneEndSignal;
		// Whether the pointer is on a UI element, as the event system reports it (set by the host).
		public bool IsUGUITouched;
		public Signal<GameSceneId> SceneEndSignl = new Signal<GameSceneId>();
		// Whether a scene transition may show an interstitial; the transition still checks the
		// target scene, a ready ad and the no-ads purchase.
		public bool shouldShowInsterstitial = true;

		// Due when GameData's flag is set and the player has come back to the map from an
		// unlocked play area since the last prompt.
		public bool canShowRateus
		{
			get { return gameData.isCanShowRateUs && gameData.RateusSceneList.Count > 0; }
		}

		// Game time at which the daily wait ends: the next local midnight, counted from start.
		public float dailyEndTime = Time.time + (float)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;

		// Time left until dailyEndTime; it runs out once, so Restaurant then stays open.
		public TimeSpan dailyRemaining
		{
			get { return TimeSpan.FromSeconds(dailyEndTime - Time.time); }
		}

		public bool getCurSceneLock
		{
			get { return GetSceneIsLocked(gameData.currentSceneId); }
		}

		public bool GetSceneIsLocked(GameSceneId pId)
		{
			switch (pId)
			{
				case GameSceneId.HairSalon:
					return !IsBought(GameProductId.HairSalon);
				case GameSceneId.Spa:
					return !IsBought(GameProductId.Spa);
				case GameSceneId.CoverShoot:
					return !IsBought(GameProductId.Photo);
				case GameSceneId.Show:
					return !(IsBought(GameProductId.DanceAccess) || recordStateModel.currentStar >= recordStateModel.maxStar);
				case GameSceneId.Restaurant:
					return dailyRemaining.TotalSeconds > 0;
				default:
					return false;
			}
		}

		private bool IsBought(GameProductId pId)
		{
			return inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(pId));
		}
	}
}
