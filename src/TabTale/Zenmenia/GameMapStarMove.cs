/*
 * A map star that waits 0.2 s, then tweens to targetPos over 0.8 s while shrinking to 0.9 scale.
 * When the tween ends, it plays the arrival sound, increments gameData.lastStarCount, dispatches
 * MapStarFlyFinishSignal and destroys itself. The file also declares that parameterless finish
 * signal.
 */
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
	public class GameMapStarMove : GameView
	{
		public Transform targetPos;
		public GameSceneId sceneId;
		private string pId;
		private bool mIsUnlocked;

		[Inject]
		public MapStarFlyFinishSignal starFinish{ get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public GameData gameData { get; set;}

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set;}

		[Inject]
		public GameRecordStateModel recordStateModel { get; set;}

		[Inject]
		public GamePluginManager pluginManager { get; set; }

		void Start ()
		{
			StartCoroutine(FlyStar());
		}
		IEnumerator FlyStar()
		{
			yield return new WaitForSeconds(0.2f);
			LeanTween.move(gameObject,targetPos.position,0.8f);
			LeanTween.scale(gameObject,Vector3.one * 0.9f,0.8f);
			// Matches the 0.8 s tween, so the sound, the count and the signal follow the star's
			// arrival.
			yield return new WaitForSeconds(0.8f);
			soundManager.PlaySound(CustomSoundMapping.Map.MapStarFlyToMapButton, SoundLayer.Main);
			gameData.lastStarCount ++;
			pId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
			mIsUnlocked = inventoryStateModel.HasItem(pId);
			starFinish.Dispatch();
			Destroy(gameObject);
		}

	}

	/// <summary>
	/// Dispatched once per star after the count is incremented.
	/// </summary>
	public class MapStarFlyFinishSignal : strange.extensions.signal.impl.Signal {}
}
