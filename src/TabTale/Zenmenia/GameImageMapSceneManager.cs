/*
 * Runs the map screen. OnRegister wires the injected signals to handlers and starts a duration
 * measure for the map scene. Start plays the map music, works out the horizontal pan range, fills
 * the star and rank displays, then runs MapEnterMove. MapEnterMove waits for the scene transition,
 * slides the map across, reveals a star for each scene listed in gameData.sceneIdList and clears
 * that list, and only then enables dragging and the level buttons. mainCtrl.isCanDrag is shared
 * state that most handlers switch off to lock input during entry, popups and loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using System.Linq.Expressions;
using strange.extensions.context.impl;
using UnityEngine.UI;


namespace TabTale.Zenmenia
{
	public class GameImageMapSceneManager : GameView
	{
		#region 事件相关的变量声明

		[Inject]public DragGestureSignal dragGestureSignal {get; set;}

		[Inject]public GameMainController mainCtrl {get; set;}
	
		[Inject]public SoundManager soundManager {get;set;}

		[Inject]public CanClickButtonSignal canClickButtonSignal {get;set;}

		[Inject]public GameRecordStateModel recordStateModel{ get; set; }

		[Inject]public GameData gameData { get; set; }

		[Inject]public IModalityManager modalityManager { get; set; }

		[Inject]public GamePhoneMessageDestorySignal destorySignal{get;set;}

		[Inject]public GameLoadLevelSignal loadlevelSignal{get;set;}

		[Inject]public GamePhoneMessageSignal phoneMessageSignal{get;set;}

		[Inject]public GamePluginManager pluginManager{ get; set; }

		[Inject]public GameMainController gameMainController{ get; set; }

		[Inject]public GameLoadMyStatusSignal loadMyStatusSignal{ get; set; }

		[Inject]public SendGameSceneIdSignal sendIdSignal{ get; set; }

		[Inject]public MapStarFlyFinishSignal starFinish{ get; set; }

		[Inject]public InventoryStateModel inventoryStateModel{ get; set; }

		[Inject]public GameShowRateUsSignal gameShowRateUsSignal{ get; set; }

		[Inject]public CloseRankAndVideoSignal closeRankAndVideoSignal{get;set;}

		[Inject]public GameCommonNameButtonSignal nameButtonSignal{get;set;}

		[Inject]public SetButtonStateSignal setButtonStateSignal {get; set;}

		/// <summary>
		/// Each AddListener here has a matching RemoveListener in OnUnRegister; adding a handler in
		/// only one place leaves a listener alive after this view is gone.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister ();
			setButtonStateSignal.AddListener(SetButtonState);
			dragGestureSignal.AddListener(ProcessDragGesture);
			destorySignal.AddListener(PhoneControl);
			phoneMessageSignal.AddListener(CreatePhoneMessage);
			sendIdSignal.AddListener(LoadSceneById);
			starFinish.AddListener(AddStarCount);
			closeRankAndVideoSignal.AddListener(CloseRankAndVideo);
			nameButtonSignal.AddListener(ProcessBackButtonEvent);
			//测量地图场景进入和离开的时间
			if(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
				StartCoroutine("waitSceneUnlock");
			}else{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
			}
		}

		/// <summary>
		/// Polls once per frame and calls ChangeCurSceneDurationFlurry once, after the unlock; it
		/// is started by name so OnUnRegister can stop it by name.
		/// </summary>
		IEnumerator waitSceneUnlock ()
		{
			while(gameMainController.GetSceneIsLocked(mCurSceneId)){
				yield return new WaitForEndOfFrame();
			}
			pluginManager.ChangeCurSceneDurationFlurry (mCurSceneId);
		}
        protected override void OnUnRegister()
        {
			//测量地图场景进入和离开的时间
			if(gameMainController.GetSceneIsLocked(mCurSceneId)){
				StopCoroutine("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId, true);
			}else{
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId, false);
			}


			setButtonStateSignal.RemoveListener(SetButtonState);
			closeRankAndVideoSignal.RemoveListener(CloseRankAndVideo);
			sendIdSignal.RemoveListener(LoadSceneById);
			dragGestureSignal.RemoveListener(ProcessDragGesture);
			destorySignal.RemoveListener(PhoneControl);
			phoneMessageSignal.RemoveListener(CreatePhoneMessage);
			starFinish.RemoveListener(AddStarCount);
			nameButtonSignal.RemoveListener(ProcessBackButtonEvent);
			// Removes the phone popup this view created, so it does not stay on screen after the
			// map is torn down.
			if(phoneMessagePopup!=null)
			{
				Destroy(phoneMessagePopup);
			}
			base.OnUnRegister ();
        }
		#endregion
		#region 变量声明
		/// <summary>
		/// The only scene id this view reports to the duration measure.
		/// </summary>
		private GameSceneId mCurSceneId = GameSceneId.Map;
				
		/// <summary>
		/// Position of moveParent captured in Start; its x is the centre of the pan range.
		/// </summary>
		private Vector3 recordPos = Vector3.zero;

		private Vector3 startPos = Vector3.zero;

		private float Speed = 0.6f;

		public Transform mFingerGestureTrans;
		
		public Camera uiCamera;

		public GameObject phone;

		public Transform  UIMapMiddleTrans;

		public Transform archor;

		public GameObject videoImage;

		public Transform buttonParent;

		private bool isCanDrag=false;

		private int maxWidth;

		private float StartX=0;

		private bool buttonState;

		private GameObject phoneMessagePopup;
		
		public Image starProcessImage;
		
		public Text starText;

		public GameObject[] mapStar;
		
		public Transform createPos;

		public Transform videoPos;

		public Transform targetPos;

		public Transform videoTarget;

		private GameObject star;

		private GameObject video;
		
		private string starStr;
		
		public Text fansText;
		
		public Text rankText;

		public Sprite phoneHead;

		private Sprite oriPhoneHead;

		/// <summary>
		/// Offset between imageTopLeft and topLeft; its absolute value is half the width of the pan
		/// range around recordPos.x.
		/// </summary>
		private float dis;

		public GameObject topLeft;
		public GameObject imageTopLeft;
		
		public GameObject moveParent;

		public GameObject starEnoughPar;

		private string pId;

		private bool mIsUnlocked;

		public Animation starAnima;

		/// <summary>
		/// True from CreatePhoneMessage until PhoneControl runs; while set, Update does not send
		/// the rating prompt.
		/// </summary>
		private bool HasMsg=false;

		private float mLerpPosX;

		#endregion
		#region 初始化

		void Start()
		{
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic,SoundLayer.Music, true);
			recordPos = moveParent.transform.position;
			dis = imageTopLeft.transform.position.x - topLeft.transform.position.x;
			SetButtonState(false);
			mainCtrl.isCanDrag = false;
			InitFingerGensture ();
			// The map starts at the left limit, recordPos.x - |dis|, and MapEnterMove later tweens
			// it to the right limit.
			UIMapMiddleTrans.position = new Vector3(recordPos.x-Mathf.Abs(dis),0,0);
			oriPhoneHead = phone.GetComponent<Image>().sprite;

			// An empty list means no scene was finished since the last map visit, so the shown
			// count is re-synced from currentStar and capped at maxStar.
			if(gameData.sceneIdList.Count == 0)
			{
				gameData.lastStarCount=recordStateModel.currentStar;
				if(gameData.lastStarCount>=recordStateModel.maxStar)
				{
					gameData.lastStarCount=recordStateModel.maxStar; 
				}
			}

			// Closes a leftover gift modal, found by its instance name, so it does not cover the
			// map.
			GameObject ob = GameObject.Find ("Gift(Clone)");
			if (ob != null) 
			{
				ob.GetComponent<AppModalView> ().Close ();
			}



			pId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
			mIsUnlocked = inventoryStateModel.HasItem(pId);
			
			// SetMaxStar must run before ChangeRank, because ChangeRank only queues a rank message
			// when maxStar is above 1.
			SetMaxStar ();
			ChangeRank ();

			fansText.text = recordStateModel.fansValue.ToString ();
			rankText.text = recordStateModel.rankValue.ToString ();
			StartCoroutine ("MapEnterMove");
		}

		/// <summary>
		/// Sends the rating prompt on any frame where input is unlocked and no popup is open, so it
		/// appears as soon as the entry sequence ends.
		/// </summary>
		void Update()
		{
			if(HasMsg)
			{
				return;
			}
			if(mainCtrl.isCanDrag && mainCtrl.canShowRateus)
			{
				this.gameShowRateUsSignal.Dispatch();
				gameData.ClearRateusLimitData();
			}
		}

		/// <summary>
		/// maxStar is 2 until ShowCompleteTimes is nonzero, then 3; owning the UltimateDance
		/// product forces 3 and a full count. Example: count 2 and maxStar 2 without the product
		/// gives curMsg StarEnough, a fill of 1.0 and the text "2 / 2".
		/// </summary>
		void SetMaxStar()
		{
			if(0 == recordStateModel.ShowCompleteTimes)
			{
				recordStateModel.maxStar = 2;
			}
			else
			{
				recordStateModel.maxStar = 3;
			}
			
			if(mIsUnlocked)
			{
				recordStateModel.maxStar = 3;
				gameData.lastStarCount = recordStateModel.maxStar;
			}
			
			if(gameData.lastStarCount>=recordStateModel.maxStar && recordStateModel.maxStar>1)
			{
				if(!mIsUnlocked)
					gameData.curMsg = PhoneMsgType.StarEnough;
				gameData.lastStarCount=recordStateModel.maxStar; 
			}
				
			starProcessImage.fillAmount = gameData.lastStarCount*1.0f/recordStateModel.maxStar;
			starStr = gameData.lastStarCount.ToString()+ " / " + recordStateModel.maxStar.ToString() ;
			starText.text = starStr;

			if(!gameData.isEnteredShow)
			{
				return;
			}
			gameData.isEnteredShow = false;
		}

		/// <summary>
		/// Restarts the star animation for each arriving star. The particle shows only when the
		/// count exactly equals maxStar; a higher count is clamped. Example: count 4 with max 3
		/// shows no particle and displays "3 / 3".
		/// </summary>
		void AddStarCount()
		{
			if(starAnima.isPlaying)
			{
				starAnima.Stop();
			}
			starAnima.Play ();
			if(gameData.lastStarCount>=recordStateModel.maxStar && recordStateModel.maxStar>1)
			{
				if(!mIsUnlocked)
				{
					if(gameData.lastStarCount == recordStateModel.maxStar)
					{
						starEnoughPar.SetActive(true);
						
					}
					gameData.curMsg = PhoneMsgType.StarEnough;
				}

				gameData.lastStarCount=recordStateModel.maxStar; 
			}				

			starProcessImage.fillAmount = gameData.lastStarCount*1.0f/recordStateModel.maxStar;
			starStr = gameData.lastStarCount.ToString()+ " / " + recordStateModel.maxStar.ToString() ;
			starText.text = starStr;
		}

		void InitFingerGensture()
		{
			// Cast to int before halving, so the division truncates; a canvas 1136 wide gives 1024
			// - 568 = 456.
			maxWidth = 1024-((int)uiCamera.transform.FindChild("Canvas - UI").GetComponent<RectTransform>().GetWidth())/2;

		}
		#endregion
		
		#region 触屏滑动事件相关
		void ProcessDragGesture(DragGesture pDragGesture)
		{
			// Drags are ignored until the entry sequence or a load re-enables input.
			if (!mainCtrl.isCanDrag)
				return;

			switch(pDragGesture.Phase)
			{
			case ContinuousGesturePhase.Started:
				StartX = mFingerGestureTrans.position.x;
				break;
			case ContinuousGesturePhase.Updated:
				// buttonState keeps the buttons from being disabled again on every update frame of
				// the same drag.
				if(buttonState)
				{
					SetButtonState (false);
				}
				// New x is the current x plus delta.x * deltaTime * 0.6, clamped to recordPos.x ±
				// |dis|. Example: centre 0, dis 2, x 1.9, delta 100, frame 0.016 gives 2.86,
				// clamped to 2.
				mLerpPosX = mFingerGestureTrans.transform.position.x + pDragGesture.DeltaMove.x * Time.deltaTime * Speed;
				mLerpPosX = Mathf.Clamp(mLerpPosX, recordPos.x-Mathf.Abs(dis), recordPos.x+Mathf.Abs(dis));
				mFingerGestureTrans.position = new Vector3(mLerpPosX,mFingerGestureTrans.position.y,mFingerGestureTrans.position.z);
				break;
			// On release, the buttons are re-enabled and every button is set back to scale one.
			case ContinuousGesturePhase.Finished:
				SetButtonState (true);
				ReSetButtonScale();
				break;
			}
		}

		/// <summary>
		/// mapStar indices 0 to 6 stand for School, Spa, MakeUp, HairSalon, Nail, Dress and Clinic,
		/// so the array needs at least seven entries. The first five appear together; Dress and
		/// Clinic each follow a one-second pause.
		/// </summary>
		IEnumerator MapEnterMove()
		{
			while(!mainCtrl.SceneTranstionFinished)
			{
				yield return new WaitForEndOfFrame();
			}
			UIMapMiddleTrans.transform.position = new Vector3(recordPos.x-Mathf.Abs(dis),0,0);
			LeanTween.moveX(UIMapMiddleTrans.gameObject, recordPos.x+Mathf.Abs(dis), 2.5f);
			if(gameData.sceneIdList.Contains(GameSceneId.School))
			{
				mapStar[0].SetActive(true);
			}

			if(gameData.sceneIdList.Contains(GameSceneId.Spa))
			{
				mapStar[1].SetActive(true);
			}

			if(gameData.sceneIdList.Contains(GameSceneId.MakeUp))
			{
				mapStar[2].SetActive(true);
			}

			if(gameData.sceneIdList.Contains(GameSceneId.HairSalon))
			{
				mapStar[3].SetActive(true);
			}

			if(gameData.sceneIdList.Contains(GameSceneId.Nail))
			{
				mapStar[4].SetActive(true);
			}
			yield return new WaitForSeconds(1);
			if(gameData.sceneIdList.Contains(GameSceneId.Dress))
			{
				mapStar[5].SetActive(true);
			}
			yield return new WaitForSeconds(1);
			if(gameData.sceneIdList.Contains(GameSceneId.Clinic))
			{
				mapStar[6].SetActive(true);
				yield return new WaitForSeconds(1);
			}
			// A new empty list keeps the stars from being shown again on the next visit and lets
			// Start re-sync the count.
			gameData.sceneIdList = new List<GameSceneId>();
			canClickButtonSignal.Dispatch ();
			SetButtonState (true);
			mainCtrl.isCanDrag = true;
		}

		/// <summary>
		/// After waiting the given number of seconds, turns dragging and the buttons back on.
		/// </summary>
		IEnumerator ReSetButtonState(float time)
		{
			yield return new WaitForSeconds (time);
			mainCtrl.isCanDrag = true;
			SetButtonState (true);
		}
		#endregion

		/// <summary>
		/// Looks up the buttons under buttonParent on every call, so buttons added later are
		/// covered too.
		/// </summary>
		void SetButtonState(bool State){
			buttonState = State;
			foreach(GameLoadLevelMapButtonView item in buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>())
			{
				item.allowTouch = State;
			}
		}

		void ReSetButtonScale()
		{
			foreach(GameLoadLevelMapButtonView item in buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>())
			{
				item.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Handles a popup closing and clears HasMsg. FirstPlay queues a follow-up message after
		/// 0.2 seconds. ShowRankFirst reopens the popup at once only when it was closed without Go.
		/// </summary>
		void PhoneControl(GameSceneId gameSceneID, PhoneMsgType msgType)
		{
			HasMsg = false;
			// The pop-up reports None when closed without Go; CoverPage stands for that below.
			if(gameSceneID == GameSceneId.None) gameSceneID = GameSceneId.CoverPage;
			switch(msgType)
			{
			case PhoneMsgType.FirstPlay:
				gameData.curMsg = PhoneMsgType.FirstPlayNext;
				StartCoroutine(CreateSecondMsg());
				break;
			case PhoneMsgType.ShowRankFirst:
				gameData.curMsg = PhoneMsgType.FirstShowVideo;
				if(gameSceneID == GameSceneId.CoverPage)
				{
					mainCtrl.isCanDrag = false;
					CreatePhoneMessage();	
				}
				break;
			default:
				break;
			}
			// Video and Rank open status panels over the map; any other target locks input and
			// loads that scene.
			if(gameSceneID != GameSceneId.CoverPage)
			{
				switch(gameSceneID)
				{
				case GameSceneId.Video:
					loadMyStatusSignal.Dispatch(MyStatusType.Video);
					break;
				case GameSceneId.Rank:
					loadMyStatusSignal.Dispatch(MyStatusType.Rank);
					gameData.isShowRankPar=true;
					break;
				default:
					mainCtrl.isCanDrag = false;
					SetButtonState(false);
					StartCoroutine(ControlLoadLevel(gameSceneID));
					break;
				}
			}

			// A rating prompt is shown only when a message is closed without Go and no other is
			// pending.
			if(gameSceneID == GameSceneId.CoverPage && !gameData.hasMsg && mainCtrl.canShowRateus)
			{
				this.gameShowRateUsSignal.Dispatch();
				gameData.ClearRateusLimitData();
			}
						
		}

		void LoadSceneById(GameSceneId gameId)
		{
			mainCtrl.isCanDrag = false;
			SetButtonState(false);
			StartCoroutine (ControlLoadLevel (gameId));
		}

		/// <summary>
		/// Store is loaded with the map input left on; every other target locks input before
		/// loading. The method finishes in one frame.
		/// </summary>
		IEnumerator ControlLoadLevel(GameSceneId gameId)
		{
			if(gameId == GameSceneId.Store)
			{
				loadlevelSignal.Dispatch(gameId);
				mainCtrl.isCanDrag = true;
				SetButtonState(true);
			}else{
				mainCtrl.isCanDrag = false;
				SetButtonState(false);
				loadlevelSignal.Dispatch(gameId);
			}

			yield return null;
		}
		
		/// <summary>
		/// Loads the popup prefab from Resources and places it under archor at scale one, at
		/// anchored position zero.
		/// </summary>
		void CreatePhoneMessage()
		{
			HasMsg = true;
			phoneMessagePopup =  Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup",typeof(GameObject))) as GameObject;
			phoneMessagePopup.transform.SetParent(archor);
			phoneMessagePopup.transform.localScale = Vector3.one;
			phoneMessagePopup.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}

		/// <summary>
		/// Thresholds are checked in ascending order, so the highest one reached sets the rank.
		/// Example: 7000 fans sets 5, then 4, then 3. Below 550 the rank is left as it was. A
		/// changed rank queues one message and is stored in lastRank, so it is reported only once.
		/// </summary>
		void ChangeRank()
		{
			if(recordStateModel.fansValue >= 550)
			{
				recordStateModel.rankValue = 5;
			}
			if(recordStateModel.fansValue >= 3400)
			{
				recordStateModel.rankValue = 4;
			}
			if(recordStateModel.fansValue >= 7000)
			{
				recordStateModel.rankValue = 3;
			}
			if(recordStateModel.fansValue >= 16350)
			{
				recordStateModel.rankValue = 2;
			}
			if(recordStateModel.fansValue >= 38100)
			{
				recordStateModel.rankValue = 1;
			}
			if(recordStateModel.rankValue != recordStateModel.lastRank && recordStateModel.maxStar>1)
			{
				if(recordStateModel.isFirstFlow)
				{
					gameData.curMsg = PhoneMsgType.ShowRankFirst;
				}else{
					gameData.curMsg = PhoneMsgType.ShowRank;
				}
				
				recordStateModel.lastRank = recordStateModel.rankValue;
			}
		}

		void CloseRankAndVideo()
		{
			// No rating prompt is sent while the first video message is pending, there are zero
			// stars and maxStar is 3.
			if(recordStateModel.currentStar == 0 && recordStateModel.maxStar == 3 && gameData.curMsg == PhoneMsgType.FirstShowVideo)
				return;
			

			if(mainCtrl.canShowRateus)
			{
				this.gameShowRateUsSignal.Dispatch();
				gameData.ClearRateusLimitData();
			}
		}

		/// <summary>
		/// Creates the second popup the same way as CreatePhoneMessage, after a 0.2-second delay.
		/// </summary>
		IEnumerator CreateSecondMsg()
		{
			yield return new WaitForSeconds(0.2f);
			phoneMessagePopup =  Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup",typeof(GameObject))) as GameObject;
			phoneMessagePopup.transform.SetParent(archor);
			phoneMessagePopup.transform.localScale = Vector3.one;
			phoneMessagePopup.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			mainCtrl.isCanDrag = false;
		}

		/// <summary>
		/// Maps button names to actions: 0 returns to the cover page and 1 clears isFirstFlow.
		/// </summary>
		private static readonly Dictionary<String, int> ButtonEventActions = new Dictionary<String, int>(2)
				{
					{"MapBackButtonEvent", 0},
					{"VideoExit", 1},
				};
		private void ProcessBackButtonEvent(string pButtonName)
		{
			// Back-button events do nothing while input is locked, for example during entry,
			// popups or loading. Null and unknown names are ignored.
			if (!mainCtrl.isCanDrag) {
				return;
			}
			int executeType;
			if (pButtonName != null && ButtonEventActions.TryGetValue(pButtonName, out executeType))
			{
				switch(executeType){
				case 0:
					loadlevelSignal.Dispatch(GameSceneId.CoverPage);
					break;
				case 1:
					recordStateModel.isFirstFlow = false;
					break;
				}
			}
		}
		
	}

	/// <summary>
	/// Carries the enabled flag that SetButtonState applies to every map level button.
	/// </summary>
	public class SetButtonStateSignal : Signal<bool>{}

}
