/*
 * Shows a level-up gift popup that opens on a click, a back press or a timed auto-open, then flies
 * star icons toward a level bar and updates it. Start sets up the scene objects and the bar from
 * the record model, and PlayIdleAnim makes the gift clickable after 0.7 s and opens it after a
 * further 3 s if nobody has yet. OpenGift runs once and enables each star's GameGoldMoveView;
 * every icon that lands raises the one-move signal, and ProcessIncrease then adds fans, redraws
 * the bar and calls CheckIsUpdate, which may move the player into a new band. PlayParticle later
 * closes the modal and, through SendSignal, reports a level-up or a plain finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using TabTale;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// 关闭气泡的信号
	/// </summary>
	public class CloseBubbleTipSignal : Signal{

	}

	/// <summary>
	/// View to parent signal.
	/// </summary>
	public class GameForParentSignal : Signal{

	}

	/// <summary>
	/// Generates the star singal.
	/// 产生星星的信号
	/// </summary>
	public class GenerateStarSingal : Signal<int,int>{

	}

	/// <summary>
	/// Destories the star singal.
	/// 摧毁星星信号
	/// </summary>
	public class DestoryStarSingal : Signal{
		
	}

	/// <summary>
	/// Game gift icon view.
	/// 游戏界面的礼品视图
	/// </summary>
	public class GameGiftView : GameView, IPointerClickHandler, IBackButtonListener
	{
		public GameObject[] star;			//生成星星 Generate stars
		public Image LVPower;				//LV上面的能量条
		public Text LVText;     			//礼物上的LV
		public Image playerIcon;			//玩家头像
		/// <summary>
		/// Scene references found by name in Start, so a renamed or missing object there throws a
		/// null reference.
		/// </summary>
		GameObject top;				
		GameObject bg;
		GameObject lighting;
		GameObject lighting1;
		Animation mAnimation;				//动画
		/// <summary>
		/// Set only by CheckIsUpdate; SendSignal reads it to choose levelUpSignal over
		/// giftGoldMoveFinishSignal.
		/// </summary>
		bool isLevelUp;
		/// <summary>
		/// Gate for OpenGift: false until PlayIdleAnim sets it after 0.7 s, and cleared again by
		/// the first open, so the gift opens at most once.
		/// </summary>
		bool isFirstClick;
		int recordFans;
		int lastLevelPoint;					//当前等级的积分
		int curLevelPoint;					//目标等级的积分
		int curLevel;
		float needTime;
		public bool isDanceGift;

		public GameObject mapStar;
		public GameObject starPar;

		bool isAddValue;

		/// <summary>
		/// Fan thresholds indexed by level: entry i is the lower bound of level i and entry i+1 its
		/// upper bound, filled in Start by AddScoreList.
		/// </summary>
		ArrayList ScoreList = new ArrayList ();		//不同等级对应的积分
		ArrayList HeartScoreList = new ArrayList ();

		#region 依赖注入

		[Inject]
		public SoundManager soundManager{get;set;}
		[Inject]
		public IBackButtonService backButtonService{get;set;}

		/// <summary>
		/// 一轮飞行结束信号
		/// </summary>
		/// <value>The gift gold move finish signal.</value>
		[Inject]
		public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal{get;set;}

		/// <summary>
		/// 一个飞行结束信号
		/// </summary>
		/// <value>The one move finish signal.</value>
		[Inject]
		public GiftOneGoldMoveFinishSignal oneMoveFinishSignal{get;set;}

		/// <summary>
		/// 提供一些等级经验的数据
		/// </summary>
		/// <value>The game data.</value>
		[Inject]
		public GameData gameData { get; set; }

		/// <summary>
		/// 用户信息model
		/// </summary>
		[Inject]
		public GameRecordStateModel recordStateModel{ get; set; }

		/// <summary>
		/// 等级提升的信号 
		/// </summary>
		[Inject]
		public LevelUpSignal levelUpSignal{ get; set; }

		[Inject]
		public GamePluginManager pluginManager{get;set;}

		#endregion

		protected override void OnRegister ()
		{
			base.OnRegister ();
			// Each star that finishes its flight triggers ProcessIncrease, so the fan gain is
			// applied once per landed icon.
			oneMoveFinishSignal.AddListener(ProcessIncrease);
			SubscribeToBackButtonEvent();
			recordFans = recordStateModel.fansValue;
			lastLevelPoint = recordStateModel.lastLevelPoint;
			curLevelPoint = recordStateModel.currentLevelPoint;
		}

		protected override void OnUnRegister ()
		{
			if (mAnimation!=null) {
				mAnimation = null;
			}

			LVText = null;
			LVPower = null;
			ScoreList = null;
			oneMoveFinishSignal.RemoveListener(ProcessIncrease);
			UnSubscribeFromBackButtonEvent();
			// Releases references and both subscriptions, then unloads unused assets and forces a
			// garbage collection as the popup goes away.
			Resources.UnloadUnusedAssets ();
			GC.Collect();
			base.OnUnRegister ();
		}

		private void Start ()
		{
			// The thresholds must be loaded before any ProcessIncrease call reaches CheckIsUpdate.
			AddScoreList ();
			// 拿界面元素
			top = transform.FindChild("Gift_Top").gameObject;
			bg = GameObject.Find("Gift_Bg");
			lighting = GameObject.Find("GiftLighting");
			lighting.SetActive(false);
			lighting1 = GameObject.Find("GiftLighting (1)");
			lighting1.GetComponent<UIAutoRotate> ().enabled = false;			

			foreach (GameObject go in star) {
				// The movers stay disabled so their Update timers do not start until OpenGift
				// enables them.
				go.GetComponent<GameGoldMoveView> ().enabled = false;
			}

			mAnimation = GetComponent<Animation> ();
			// Fill is the fraction of the current band already earned: with 3000 fans in the
			// 2400..5150 band it is 600/2750, about 0.22.
			LVPower.fillAmount = (recordStateModel.fansValue-recordStateModel.lastLevelPoint)*1f/(recordStateModel.currentLevelPoint-recordStateModel.lastLevelPoint);
			LVText.text = "LV." + recordStateModel.levelValue.ToString ();
			curLevel = recordStateModel.levelValue;
			StartCoroutine (setPlayerIcon ());
			StartCoroutine (PlayIdleAnim ());
		}
		IEnumerator setPlayerIcon()
		{
			string pImagePath = pluginManager.GetTexturePersistentDataPath (pluginManager.characterAvatarImagePath);
			// Loads the avatar from the persistent data path and hands the texture to
			// ProcessImageDownloadFinished.
			yield return StartCoroutine(pluginManager.ProcessDownloadImage(pImagePath,ProcessImageDownloadFinished));
		}
		private void ProcessImageDownloadFinished(Texture2D pTex)
		{
			// A null texture leaves the existing icon in place.
			if ( pTex != null )
			{
				playerIcon.sprite = Sprite.Create(pTex, new Rect(0,0,pTex.width,pTex.height),Vector2.zero);
				playerIcon.GetComponent<RectTransform>().SetSize(new Vector2(80,80));
			}
		}

		IEnumerator PlayIdleAnim ()
		{			
			// Clicks and back presses do nothing during this first 0.7 s, because isFirstClick is
			// still false.
			yield return new WaitForSeconds (0.7f);
			isFirstClick = true;
			lighting.SetActive(true);
			lighting1.GetComponent<UIAutoRotate> ().enabled = true;
			yield return new WaitForSeconds (3.0f);
			// Auto-opens if no click came; OpenGift returns at once when a click already opened
			// the gift.
			OpenGift ();
		}

		#region IPointerClickHandler implementation
		public void OnPointerClick (PointerEventData eventData)
		{
			Debug.Log ("pointer");
			OnButtonClicked();
		}
		#endregion

		public void OnButtonClicked(){
			// Also reached from the back button, so a back press opens the gift the same way a tap
			// does.
			if (isFirstClick) {
				OpenGift ();
			}
		}

		void OpenGift ()
		{
			if (!isFirstClick) {
				return;
			}
			isFirstClick = false;
			// Stops the idle animation so the open animation can play.
			mAnimation.Stop ();
			foreach(GameObject go in star)
			{
				go.GetComponent<GameGoldMoveView>().enabled = true;
			}
			mAnimation.Play ("GiftOpenAnimation");
			// Started by name, so it could be stopped by name with StopCoroutine.
			StartCoroutine ("PlayParticle");
			soundManager.PlaySound (CustomSoundMapping.Map.OpenGift, SoundLayer.Main);
		}

		IEnumerator PlayParticle ()
		{			
			// About 5 s after opening, the gift modal closes; a regular gift shows the map star
			// for 2 s more first.
			yield return new WaitForSeconds (0.5f);
			starPar.SetActive(true);
			yield return new WaitForSeconds (4.5f);

			if (isDanceGift) {
				GameObject.Find ("GiftDance(Clone)").GetComponent<AppModalView>().Close ();
			} else {
				mapStar.SetActive (true);
				mAnimation.Play ("GiftMapStar");
				mapStar.GetComponent<GameGoldMoveView> ().enabled = true;
				yield return new WaitForSeconds (2.0f);
				//关闭这个界面
				GameObject.Find ("Gift(Clone)").GetComponent<AppModalView>().Close ();
			}
			//发出信号
			SendSignal ();
		}

		void SendSignal ()
		{
			// isLevelUp must already be set by CheckIsUpdate, which happens as icons land before
			// this point.
			if (isLevelUp) {
				levelUpSignal.Dispatch();
			} else {
				giftGoldMoveFinishSignal.Dispatch ();
			}	
		}

		void AddScoreList ()
		{
			ScoreList.Add (0);
			ScoreList.Add (380);
			ScoreList.Add (2400);
			ScoreList.Add (5150);
			ScoreList.Add (7000);
			ScoreList.Add (8850);
			ScoreList.Add (10700);
			ScoreList.Add (12550);
			ScoreList.Add (14400);
			ScoreList.Add (16350);
			ScoreList.Add (20250);
			ScoreList.Add (24150);
			ScoreList.Add (28050);
			ScoreList.Add (31950);
			ScoreList.Add (38100);
			ScoreList.Add (48350);
		}

		void ProcessIncrease ()
		{			
			if (!isDanceGift) {
				// Each landed icon adds a fifth of the scene score: a score of 500 gives 100 fans
				// per icon.
				recordStateModel.fansValue += gameData.CurSceneScore/5;
			} else {
				recordStateModel.fansValue += gameData.CurSceneScore/5;
			}
			float process = (recordStateModel.fansValue-recordStateModel.lastLevelPoint)*1f/(recordStateModel.currentLevelPoint-recordStateModel.lastLevelPoint);
			// Clamped because the band bounds are only moved by CheckIsUpdate after this line.
			if (process >= 1.0f) {
				process = 1.0f;
			}
			LVPower.fillAmount = process;
			// At level 16 the bar stays full and no level check runs.
			if (recordStateModel.levelValue == 16) {
				return;
			}
			CheckIsUpdate ();

			// Redrawn against the bounds that CheckIsUpdate may have just moved, so after a
			// level-up the bar restarts inside the new band.
			LVPower.fillAmount = (recordStateModel.fansValue-recordStateModel.lastLevelPoint)*1f/(recordStateModel.currentLevelPoint-recordStateModel.lastLevelPoint);
			LVText.text = "LV." + recordStateModel.levelValue.ToString ();
		}

		IEnumerator ProcessIncreaseAnim ()
		{
			yield return new WaitForSeconds (1.6f);
			float value = 0.0f ;
			float averageValue = 0.0f;
			// Step size per 0.03 s tick when animating the fan count upward: 10 for scores above
			// 600, otherwise 5.
			if (gameData.CurSceneScore > 600) {
				averageValue = 10.0f;
			} else {
				averageValue = 5.0f;
			}
			float process = 0.0f ;
			value = recordFans;

			if (recordStateModel.levelValue == 16) {
				LVPower.fillAmount = 1.0f;
				LVText.text = "LV." + recordStateModel.levelValue.ToString ();
				yield break;
			}
			while (value < recordStateModel.fansValue) {
				value += averageValue;
				// Crossing an upper bound moves the band to the next pair of ScoreList entries and
				// raises the shown level by one.
				if (value >= curLevelPoint) {
					lastLevelPoint = curLevelPoint;
					curLevel = ScoreList.IndexOf(curLevelPoint)+1;
					curLevelPoint = (int)ScoreList[curLevel];
					if (curLevel == 16) {
						LVPower.fillAmount = 1.0f;
						LVText.text = "LV." + curLevel.ToString ();
						yield return new WaitForSeconds (0.5f);
						//关闭这个界面
						GameObject.Find ("Gift(Clone)").GetComponent<AppModalView>().Close ();
						SendSignal ();
						yield return null;
					}
					LVText.text = "LV." + curLevel.ToString ();
				}
				process = (value-lastLevelPoint)*1f/(curLevelPoint-lastLevelPoint);
				LVPower.fillAmount = process;
				yield return new WaitForSeconds (0.03f);
			}
			// Final fill uses the real fan total, since the last step can overshoot it.
			process = (recordStateModel.fansValue-lastLevelPoint)*1f/(curLevelPoint-lastLevelPoint);
			LVPower.fillAmount = process;
			yield return new WaitForSeconds (0.3f);
			//关闭这个界面
			GameObject.Find ("Gift(Clone)").GetComponent<AppModalView>().Close ();
			SendSignal ();
		}

		void CheckIsUpdate ()
		{
			// When fans pass the upper bound, the first ScoreList entry above the fans becomes the
			// new upper bound, the entry below it the lower bound, and its index the level. With
			// 2500 fans the band becomes 2400..5150 and the level becomes 3.
			if (recordStateModel.fansValue >= recordStateModel.currentLevelPoint) {
				for (int i = 0; i < ScoreList.Count; i++) {
					if (recordStateModel.fansValue < (int)ScoreList [i]) {
						recordStateModel.lastLevelPoint = (int)ScoreList [i - 1];
						recordStateModel.currentLevelPoint = (int)ScoreList [i];

						recordStateModel.lastLevel = recordStateModel.levelValue;
						recordStateModel.levelValue = i;
						isLevelUp = true;
						return;
					} else if (recordStateModel.fansValue > 49350){
						if (recordStateModel.levelValue == 16) {
							return;
						}
						recordStateModel.lastLevelPoint = recordStateModel.currentLevelPoint;
						recordStateModel.currentLevelPoint = 49350;

						recordStateModel.lastLevel = recordStateModel.levelValue;
						recordStateModel.levelValue = 16;
						isLevelUp = true;
					}
				}
				// Reached when the loop ends without returning, which records the current level as
				// the last one.
				recordStateModel.lastLevel = recordStateModel.levelValue;
			}
		}

		public void SubscribeToBackButtonEvent()
		{
			backButtonService.AddListener( this);
		}

		public void UnSubscribeFromBackButtonEvent()
		{
			backButtonService.RemoveListener(this);
		}
			
		public bool HandleBackButtonPress()
		{
			OnButtonClicked();
			// Returning true consumes the back press so it is not passed on.
			return true;
		}
	}

	/// <summary>
	/// Level up signal.
	/// 等级提升的信号
	/// </summary>
	public class LevelUpSignal : Signal
	{

	}
}
