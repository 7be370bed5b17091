/*
 * UI button that plays a click sound and dispatches the load-level signal with its target scene
 * when tapped, or on a back-button press if handleBackButton is set. Pointer down and up dispatch
 * press animations for its transform when animation is on. A layer-mask signal can switch touch
 * off, and ForbidTouchSingleCallBack compares that mask with the button's own layer. The
 * back-button subscription is made in AddListeners only when handleBackButton is set, and
 * OnUnRegister removes it in every case.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameLoadLevelButtonView : GameView, IUIButton, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBackButtonListener
    {
        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        [Inject]
        public SoundManager soundManager {get; set;}

        [Inject]
        public ForbidButtonUITouchSignal forbidTouchSignal { get; set; }
        [Inject]
        public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }
        [Inject]
        public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }

        [Inject]
        public BackButtonService backButtonService { get; set; }

        [Inject]
        public GameData mGameData { get; set; }

        [Inject]
        public SendGameSceneIdSignal sendIdSignal { get; set; }

        public GameSceneId targetSceneId;
        public bool handleBackButton; // This needs to be set in Each Instance
        /// <summary>
        /// When false, pointer clicks are ignored, but OnButtonClicked still works when called
        /// directly.
        /// </summary>
        public bool handleButtonClick = true;
		//for audio
		public string AudioType="Common";
		
        [SerializeField]
        private ButtonLayerType _type = ButtonLayerType.None;
        public ButtonLayerType type
        { 
            get{ return _type;}
            set{_type = value;}
        }
        [SerializeField]
        private bool _useAnimation = true;
        public bool useAnimation
        {
            get { return _useAnimation; }
            set { _useAnimation = value; }
        }
        [SerializeField]
        private bool _allowTouch = true;
        public bool allowTouch
        {
            get { return _allowTouch; }
            set { _allowTouch = value; }
        }


        protected override void OnRegister()
        {
            base.OnRegister();
            // The forbid-touch listener stays for the whole registration, independent of the
            // back-button subscription.
            forbidTouchSignal.AddListener(ForbidTouchSingleCallBack);
        }

        protected override void OnUnRegister() 
        {
            // Unsubscribes whether or not handleBackButton is set.
            UnSubscribeFromBackButtonEvent();
            forbidTouchSignal.RemoveListener(ForbidTouchSingleCallBack);
            base.OnUnRegister();
        }

        public void OnButtonClicked()
        {
            // Click, pointer down, pointer up and back press all check allowTouch first, so a
            // forbidden button does nothing at all.
            if (!allowTouch)
                return;

			// AudioType is matched by exact string, and any other value, including the default
			// Common, plays the common click.
			if(AudioType=="BuildingButtonClick")
			{
				soundManager.PlaySound(CustomSoundMapping.Map.BuildingButtonClick, SoundLayer.Main, false);
			}
			else if(AudioType=="BubbleClick")
			{
				soundManager.PlaySound(CustomSoundMapping.Map.BubbleClick, SoundLayer.Main, false);
			}
			else
			{
				soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
			}
			// The load is dispatched whichever sound was chosen.
			loadLevelSignal.Dispatch(targetSceneId);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(handleButtonClick)
                OnButtonClicked();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!allowTouch)
                return;
            if (useAnimation)
                touchDownAnimSignal.Dispatch(this.transform);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!allowTouch)
                return;
            if (useAnimation)
                touchUpAnimSignal.Dispatch(this.transform);
        }

        #region View Events
        protected override void AddListeners()
        {
            base.AddListeners();
            if (handleBackButton)
                SubscribeToBackButtonEvent();
        }

        protected override void RemoveListeners()
        {
            
            if (handleBackButton)
                UnSubscribeFromBackButtonEvent();
            base.RemoveListeners();
        }
        #endregion

        #region IBackButtonListener implementation

        public void SubscribeToBackButtonEvent()
        {
            backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }

        public bool HandleBackButtonPress()
        {
            // Returns true on every path, including when the press is ignored.
            if (!handleBackButton)
                return true;
            if (!allowTouch)
                return true;
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
            loadLevelSignal.Dispatch(targetSceneId);
            return true;
        }
        #endregion

        private void ForbidTouchSingleCallBack(ButtonLayerType pLayer)
        {
            // A None broadcast re-enables every listening button, whatever its own layer.
            if (pLayer == ButtonLayerType.None)
            {
                allowTouch = true;
                return;
            }

            // OR-ing type into pLayer leaves pLayer unchanged only if all of type's bits are
            // already in it. With pLayer 0b011 and type 0b001 the result equals pLayer, so touch
            // is disabled. With type 0b100 the result is 0b111, so allowTouch is left as it was
            // and is not re-enabled here.
            if ((pLayer | type) == pLayer)
                allowTouch = false;
        }

    }
    /// <summary>
    /// Carries the layer mask that buttons compare with their own type in
    /// ForbidTouchSingleCallBack.
    /// </summary>
    public class ForbidButtonUITouchSignal : Signal<ButtonLayerType>
    { }

	public class SendGameSceneIdSignal : Signal<GameSceneId>
	{
	}



}
