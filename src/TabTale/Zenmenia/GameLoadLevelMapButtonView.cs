/*
 * A map button that sends its target scene id when it is clicked, or when the back button is
 * pressed if it opts in. A click plays a sound picked by AudioType, marks the entry as coming from
 * the map, and then dispatches targetSceneId on sendIdSignal. Pointer down and up dispatch the
 * touch animation signals with this transform. All touch handling is gated by allowTouch, which
 * the forbid-touch signal switches by layer mask. Back-button subscription happens in AddListeners
 * only when handleBackButton is set, but OnUnRegister unsubscribes in every case.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// 关联类：DancingMapButtonCreator  GameMainUIMediator
	/// </summary>
	public class GameLoadLevelMapButtonView : GameView, IUIButton, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBackButtonListener
	{
		public GameSceneId targetSceneId;

		//返回按钮时有用
		public bool handleBackButton;
		//对每个生成的按钮 控制是否触发点击事件
		public bool handleButtonClick = true;

		/// <summary>
		/// Compared against the exact strings "BuildingButtonClick" and "BubbleClick"; any other
		/// value, including the default, plays the common click.
		/// </summary>
		public string AudioType = "Common";

		[SerializeField]
		private ButtonLayerType _type = ButtonLayerType.None;
		[SerializeField]
		private bool _useAnimation = true;
		[SerializeField]
		private bool _allowTouch = true;
	
		[Inject]
		public GameLoadLevelSignal loadLevelSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public ForbidButtonUITouchSignal forbidTouchSignal { get; set; }
		
		[Inject]
		public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }
		
		[Inject]
		public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }

		[Inject]
		public BackButtonService backButtonService{ get; set; }

		[Inject]
		public GameData mGameData { get; set; }

		[Inject]
		public SendGameSceneIdSignal sendIdSignal { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		#region IUIButtonImplementation

		public ButtonLayerType type
		{
			get { return _type; }
			set { _type = value; }
		}
		public bool useAnimation
		{
			get { return _useAnimation; }
			set { _useAnimation = value; }
		}
		public bool allowTouch
		{
			get { return _allowTouch; }
			set { _allowTouch = value; }
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			
			forbidTouchSignal.AddListener(ForbidTouchSingleCallBack);
		}
		protected override void OnUnRegister()
		{
			// Unsubscribes from the back button whether or not handleBackButton was set;
			// RemoveListeners also unsubscribes when the flag is on.
			UnSubscribeFromBackButtonEvent();
			forbidTouchSignal.RemoveListener(ForbidTouchSingleCallBack);
			
			base.OnUnRegister();
		}
		public void OnButtonClicked()
		{
			// A forbidden layer blocks the sound and the scene dispatch alike.
			if (!allowTouch)
				return;

			if (AudioType == "BuildingButtonClick")
			{
				soundManager.PlaySound(CustomSoundMapping.Map.BuildingButtonClick, SoundLayer.Main);
			}
			else if (AudioType == "BubbleClick")
			{
				soundManager.PlaySound(CustomSoundMapping.Map.BubbleClick, SoundLayer.Main);
			}
			else
			{
				soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick,SoundLayer.Main);
			}
			// Set before the dispatch so that listeners handling the scene id already see the map
			// entry type.
			mGameData.entryType = EntryFromType.Map;
			//作为控制跳转的信号
			sendIdSignal.Dispatch(targetSceneId);
		}

		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			// handleButtonClick only suppresses the click; the down and up animations still run
			// through allowTouch alone.
			if (!handleButtonClick)
				return;
			OnButtonClicked();
		}
		public void OnPointerDown(PointerEventData eventData)
		{
			if (!allowTouch)
				return;
			if (useAnimation)
				touchDownAnimSignal.Dispatch(transform);
		}
		public void OnPointerUp(PointerEventData eventData)
		{
			if (!allowTouch)
				return;

			if (useAnimation)
				touchUpAnimSignal.Dispatch(transform);
		}
		#endregion

		#region BackButton

		protected override void AddListeners()
		{
			base.AddListeners();
			
			if(handleBackButton)
				SubscribeToBackButtonEvent();
		}
		protected override void RemoveListeners()
		{
			if(handleBackButton)
				UnSubscribeFromBackButtonEvent();
			
			base.RemoveListeners();
		}
		
		public void SubscribeToBackButtonEvent()
		{
			backButtonService.AddListener(this);
		}
		public void UnSubscribeFromBackButtonEvent()
		{
			backButtonService.RemoveListener(this);
		}
		/// <summary>
		/// Returns true on every path, even when the press is ignored because of handleBackButton
		/// or allowTouch.
		/// </summary>
		public bool HandleBackButtonPress()
		{
			if(!handleBackButton)
				return true;

			if (!allowTouch)
				return true;

			// Unlike a click, this always plays the common sound and leaves mGameData.entryType
			// unchanged.
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
			sendIdSignal.Dispatch(targetSceneId);
			return true;
		}
		
		#endregion
		
		#region Functions

		/// <summary>
		/// None re-enables touch; any other layer only ever disables it, so a non-matching layer
		/// leaves the current state as it is.
		/// </summary>
		private void ForbidTouchSingleCallBack(ButtonLayerType pLayer)
		{
			if(pLayer == ButtonLayerType.None)
			{
				allowTouch = true;
				
				return;
			}
			
			// True when every bit of this button's type is already set in pLayer. For example, if
			// pLayer is A|B and type is A, then A|B|A equals A|B and touch is disabled; if type is
			// C, the result differs from pLayer and nothing changes.
			if((pLayer | type) == pLayer)
			{
				allowTouch = false;
			}
		}
		#endregion
	}
}
