/*
 * Button for the phone-message popup that sends its configured close status through the close
 * signal when clicked, and shows a press effect. The first click clears allowTouch, so later
 * clicks and press animations are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia{

	public class GamePhoneMessageButtonView : GameView, IUIButton, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {

		[Inject]
		public GamePhoneMessageCloseSignal closeSignal { get; set; }

		[Inject]
		public GameUITouchDownAnimationSignal downSignal{ get; set; }

		[Inject]
		public GameUITouchUpAnimationSignal upSignal{ get; set; }

		/// <summary>
		/// Status sent with the close signal, which the popup controller uses to choose its close
		/// behaviour.
		/// </summary>
		public PhoneMessageCloseStatus btnStatus;

		[SerializeField] private ButtonLayerType _type = ButtonLayerType.All;
		public ButtonLayerType type {
			get { return _type; }
			set { _type = value; }
		}

		[SerializeField] private bool _useAnimation = true;
		public bool useAnimation {
			get { return _useAnimation; }
			set { _useAnimation = value; }
		}

		[SerializeField] private bool _allowTouch = true;
		public bool allowTouch {
			get { return _allowTouch; }
			set { _allowTouch = value; }
		}

		/// <summary>
		/// When false, pointer clicks do not reach OnButtonClick, though it can still be called
		/// directly.
		/// </summary>
		public bool handleButtonClick = true;

		public void OnButtonClick()
		{
			if(!allowTouch)
				return;
			
			allowTouch = false;
			closeSignal.Dispatch(btnStatus);
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			if(handleButtonClick)
				OnButtonClick();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(!allowTouch)
				return;

			if(useAnimation){
				upSignal.Dispatch(transform);
				transform.localScale = new Vector3 (1.0f,1.0f,1.0f);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if(!allowTouch)
				return;

			if(useAnimation){
				// Pressing stretches the button slightly; pointer up restores unit scale and
				// dispatches the up-animation signal.
				transform.localScale = new Vector3(1.025f,1.1f,1.1f);
			}
		}
	}
}
