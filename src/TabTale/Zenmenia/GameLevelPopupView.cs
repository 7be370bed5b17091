/*
 * Popup that shows the current level. On registration it fills both text fields from the level
 * value and logs a Level_Reached event through the plugin manager. Start scales it in with a
 * sound. prefabDisAppear plays a click, scales it out over 0.4 seconds, closes its AppModalView
 * and then dispatches the gift-gold move finish signal.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	public class GameLevelPopupView : GameView
	{
		[Inject]
		public GiftGoldMoveFinishSignal moveFinishSignal{ get; set; }
		[Inject]
		public SoundManager soundManager{ get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel{ get; set; }
		[Inject]
		public GamePluginManager pluginManager{ get; set; }
		public Text levelText;
		public Text text;
		
		protected override void OnRegister()
		{

			base.OnRegister();
			ChangeText();
			pluginManager.LogEvent("Level_Reached","Level",recordStateModel.levelValue.ToString());
		}
		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}
		private void prefabAppear() {
			// Ignoring time scale lets the pop-in still animate while the time scale is zero.
			LeanTween.scale(gameObject, Vector3.one, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
			soundManager.PlaySound(new List<string>(){"1.13"}, SoundLayer.Main, false);
		}
		public void prefabDisAppear() {
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
			StartCoroutine(showDisAppear());
		}

		private void ChangeText()
		{
			levelText.text = recordStateModel.levelValue.ToString();
			string txt1=GameLocalization.Get("txt_level_up_01");
			string txt2=GameLocalization.Get("txt_level_up_02");
			// Every capital X in the second localized string becomes the level number, so at level
			// 5 "Reach X" becomes "Reach 5".
			txt2 = txt2.Replace("X",recordStateModel.levelValue.ToString());
			text.text=txt1+"\n"+txt2;
		}

		IEnumerator showDisAppear() {
			LeanTween.scale(gameObject, Vector3.zero, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack);
			// The wait matches the 0.4 second shrink tween, so the modal closes after it has
			// shrunk.
			yield return new WaitForSeconds(0.4f);
			GetComponent<AppModalView>().Close();
			// Dispatched after Close, so listeners run once the popup has been closed.
			moveFinishSignal.Dispatch();
		}

		void Start ()
		{
			prefabAppear();
		}
		
		
	}
}
