/*
 * A makeup item button. It receives its asset data from the init signal, requests its icon, and
 * works out whether the item is locked or can be unlocked by a rewarded ad. A click on a locked
 * item asks for an ad or opens the mini store. A click on the selected item takes it off.
 * Otherwise the click awards stars the first time the asset is worn, points the camera at the
 * category, dresses the character and broadcasts the selection. The select signal reaches every
 * item view of the same category, so only the view whose asset matches keeps its highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// 关联类：UICategoryItemButtonCreator
	/// </summary>
	public class GameMakeupWearItemView : GameView, IPointerClickHandler
	{
		/// <summary>
		/// Overlays: mLockekObj shows a locked item with no ad ready, mGetFreeObj shows a locked
		/// item whose ad is ready, and mSelectObj shows the worn item.
		/// </summary>
		public GameObject mLockekObj;
		public GameObject mGetFreeObj;
		public GameObject mSelectObj;

		public Image mTargetImage;

		public GameProductId targetProductId = GameProductId.AllItems;

		private bool mIsUnlocked;
		private bool mIsRvReady;
		private bool mIsSelect;

		// 得到星星特效
		public GameObject getFreeEffect;
		// 开图竞争星星值 - 免费 - 第1张 - 第2张 - 第3张 - 第4张
		private int[] starVale = new int[] { 35, 13, 10, 5 };
		/// <summary>
		/// Both arrays are indexed by gameRecord.makeupSceneTimes minus one, and any value outside
		/// 1 to 3 uses index 3. For example, when makeupSceneTimes is 2, a free item gives 13 and a
		/// lockDefault item gives 25; when it is 0 or 6, they give 5 and 18.
		/// </summary>
		private int[] RVstarVale = new int[] { 35, 25, 20, 18 };
		
		[Inject]
		public CocoAssetData makeupAssetData { get; set; }

		[Inject]
		public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }

		[Inject]
		public GamePlayerDressController dressController { get; set; }

		[Inject]
		public RequestAssetIconSignal requestIconSignal { get; set; }

		[Inject]
		public ResultAssetIconSignal resultIconSignal { get; set; }

		[Inject]
		public UIItemInitFinishedSignal itemInitFinishedSigal { get; set; }

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }

		[Inject]
		public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

		[Inject]
		public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }

		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

		[Inject]
		public RequestRewardedAdsSignal requestRvSignal { get; set; }

		[Inject]
		public RewardedAdResultSignal rewardAdResultSignal { get; set; }

		[Inject]
		public SpaCategoryOverSignal categoryOverSignal { get; set; }
		
		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set; }

		[Inject]
		public GameRecordStateModel gameRecord { get; set; }
		//产生星星
		[Inject]
		public GenerateStarSingal mGenerateStarSingal { get; set; }
		protected override void OnRegister()
		{
			base.OnRegister();

			// 初始化
			makeupItemInitSignal.AddListener(Init);
			// 初始化Icon
			resultIconSignal.AddListener(InitIcon);
			// 接收被主Controller选择的信号
			itemSelectSignal.AddListener(ItemButtonSelectedEvent);
			// 刷新Rv信号
			refreshRvSignal.AddListener(InitLoackStatus);

			// All overlays stay hidden until Init runs InitLoackStatus.
			mLockekObj.SetActive(false);
			mGetFreeObj.SetActive(false);
			mSelectObj.SetActive(false);
		}
		
		protected override void OnUnRegister()
		{
			getFreeEffect = null;
			// Dispatches the finished signal on teardown as well, so listeners still hear from a
			// view removed before its icon arrived.
			itemInitFinishedSigal.Dispatch(makeupAssetData.targetCategoryType);
			makeupItemInitSignal.RemoveListener(Init);
			resultIconSignal.RemoveListener(InitIcon);
			itemSelectSignal.RemoveListener(ItemButtonSelectedEvent);
			refreshRvSignal.RemoveListener(InitLoackStatus);
			// Also removed here because the ad listener is added only per request and may still be
			// attached if no result arrived.
			rewardAdResultSignal.RemoveListener(RewardResultEvent);

			base.OnUnRegister();
		}

		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
			if(!mIsUnlocked)
			{
				// The ad listener is attached just before the request and detaches itself in
				// RewardResultEvent once the matching result comes back.
				if(mIsRvReady)
				{
					pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
					rewardAdResultSignal.AddListener(RewardResultEvent);
					requestRvSignal.Dispatch(new GameElementData(GameElementType.Item, makeupAssetData.targetAssetId));
					return;
				}
				// A locked item with no ad ready opens the mini store, passing false.
				showMiniStoreSignal.Dispatch(false);
				return;
			}

			// A second click on the worn item toggles it off without broadcasting a selection.
			if(mIsSelect)
			{
				dressController.mCurCharacterController.RemoveClothByClothAssetData(makeupAssetData, false);
				mIsSelect = false;
				mSelectObj.SetActive(false);
				return;
			}
			// changedDress records the assets that have already paid out, so each asset awards
			// stars only on its first wear. The first Dispatch argument is 7 for lockDefault items
			// and 5 for free ones.
			if(!dressController.changedDress.Contains(makeupAssetData.targetAssetId))
			{
				int value = 0;
				//获取星星数量
				if(makeupAssetData.lockDefault)
				{
					// rv状态下的收集星星个数
					switch (gameRecord.makeupSceneTimes)
					{
						case 1:
							value = RVstarVale[0];
							break;
						case 2:
							value = RVstarVale[1];
							break;
						case 3:
							value = RVstarVale[2];
							break;
						default:
							value = RVstarVale[3];	
							break;
					}
					mGenerateStarSingal.Dispatch(7, value);	
				}
				else
				{
					//免费道具收集的星星数量
					switch (gameRecord.makeupSceneTimes)
					{
					case 1:
						value = starVale[0];
						break;
					case 2:
						value = starVale[1];
						break;
					case 3:
						value = starVale[2];
						break;
					default:
						value = starVale[3];	
						break;
					}
					mGenerateStarSingal.Dispatch(5, value);	
				}
				dressController.changedDress.Add(makeupAssetData.targetAssetId);
			}
			// The camera tweens to the category's position over 0.3 s, while the field of view
			// changes at once.
			LeanTween.moveLocal(Camera.main.gameObject,gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType) , 0.3f).setEase(LeanTweenType.easeOutQuad);
			Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
			dressController.mCurCharacterController.MakeCharacterFaceToCamera(null, null);
			dressController.mCurCharacterController.RequestNewClothByClothAssetData(makeupAssetData, false);
			// Every view listening for item selection gets this, including this one, which sets
			// its own highlight in ItemButtonSelectedEvent.
			itemSelectSignal.Dispatch(makeupAssetData);
		}

		#region Functions

		/// <summary>
		/// Takes one init only: it unsubscribes after storing the data, so later init dispatches
		/// cannot overwrite this view's asset.
		/// </summary>
		private void Init(CocoAssetData pTargetCocoAssetData)
		{
			makeupAssetData = pTargetCocoAssetData;
			InitLoackStatus();
			requestIconSignal.Dispatch(makeupAssetData);
			makeupItemInitSignal.RemoveListener(Init);
		}

		/// <summary>
		/// 初始化Icon
		/// </summary>
		/// <param name="pData"></param>
		private void InitIcon(CocoAssetData pData)
		{
			// The icon result is broadcast to every item view, so results for other assets are
			// ignored.
			if(pData.targetAssetId != makeupAssetData.targetAssetId)
				return;
			// Uses the first icon only; a zero pivot places the sprite's origin at its bottom-left
			// corner.
			var texture = pData.targetIcons[0];
			var sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
			mTargetImage.sprite = sprite;
			mTargetImage.SetNativeSize();
			InitButtonSelectStatus();
			itemInitFinishedSigal.Dispatch(makeupAssetData.targetCategoryType);
			resultIconSignal.RemoveListener(InitIcon);
		}

		private void InitButtonSelectStatus()
		{
			// Leaves the highlight off when there is no character or no dress state for this
			// category.
			if(dressController.mCurCharacterController == null)
				return;
			var curDressState = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType);
			if(curDressState == null)
				return;
			mIsSelect = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType).targetAssetId == makeupAssetData.targetAssetId;
			mSelectObj.SetActive(mIsSelect);
		}

		private void InitLoackStatus()
		{
			var productBunldId = gameData.GetProductBundleIdentifier(targetProductId);
			// An item without lockDefault is always unlocked. Otherwise it is unlocked when the
			// product bundle for targetProductId is owned, when an ad unlock has been recorded for
			// the asset, or when it is a default dress.
			mIsUnlocked = makeupAssetData.lockDefault ? (inventoryStateModel.HasItem(productBunldId) || gameData.GetExistRvButtonData(makeupAssetData.targetAssetId) || gameData.IsDefaultDress(makeupAssetData.targetAssetId)): true;

			if(!mIsUnlocked)
			{
				mIsRvReady = pluginManager.IsAdReady;
				if(mIsRvReady)
				{
					pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
				}
				// Exactly one overlay shows for a locked item: the lock when no ad is ready, the
				// get-free badge when one is.
				mLockekObj.SetActive(!mIsRvReady);
				mGetFreeObj.SetActive(mIsRvReady);
				return;
			}
			mLockekObj.SetActive(false);
			mGetFreeObj.SetActive(false);
		}

		#endregion

		#region Event

		/// <summary>
		/// 对Rv结果的处理
		/// </summary>
		/// <param name="pResult"></param>
		private void RewardResultEvent(bool pResult,GameElementData pData)
		{
			// Ad results are broadcast, so results keyed to other assets are ignored and the
			// listener stays attached.
			if(pData.key != makeupAssetData.targetAssetId)
				return;
			if(pResult)
			{
				if(getFreeEffect != null)
				{
					var effect = GameObject.Instantiate(getFreeEffect);
					effect.transform.SetParent(transform);
					effect.transform.localPosition = Vector3.zero;
					effect.transform.localEulerAngles = Vector3.zero;
					effect.transform.localScale = new Vector3(160, 130, 1);
				}
			
				gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);
			}
			// Sent after success and after failure, so every listening item view re-runs
			// InitLoackStatus with the current ad and unlock state.
			refreshRvSignal.Dispatch();
			
			rewardAdResultSignal.RemoveListener(RewardResultEvent);
		}

		private void ItemButtonSelectedEvent(CocoAssetData pTargetAssetData)
		{
			if(pTargetAssetData.targetCategoryType != makeupAssetData.targetCategoryType)
				return;
			// Selection is exclusive within a category: the matching view lights up and the others
			// in that category turn off.
			mIsSelect = pTargetAssetData.targetAssetId == makeupAssetData.targetAssetId;
			mSelectObj.SetActive(mIsSelect);

			if(mIsSelect)
			{
				categoryOverSignal.Dispatch(makeupAssetData.targetCategoryType);
			}

		}
	
		#endregion
	}
}
