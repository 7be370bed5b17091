/*
 * A status button that dispatches its MyStatusType when clicked, but only once
 * CanClickButtonSignal has fired since registration and while the main controller allows dragging.
 * A click that passes both checks marks the entry as coming from the map and plays the common
 * click before dispatching.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameLoadMyStatusView : GameView,IPointerClickHandler
	{
		public MyStatusType myStatusType;
		private bool canClick;

		[Inject]
		public GameLoadMyStatusSignal loadMyStatusSignal{ get; set; }
		
		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public CanClickButtonSignal canClickButtonSignal { get; set; }

		[Inject]
		public GameMainController mainCtrl{ get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();
			// Reset on every registration, so a dispatch received earlier does not carry over;
			// only a later CanClickButtonSignal enables clicks.
			canClick = false;
			canClickButtonSignal.AddListener(CanClickButtonCallBack);
		}
		protected override void OnUnRegister()
		{
			canClickButtonSignal.RemoveListener(CanClickButtonCallBack);
			base.OnUnRegister();
		}
		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (!canClick)
				return;

			// A second gate that is checked on every click, independent of canClick.
			if (!mainCtrl.isCanDrag)
				return;

			gameData.entryType = EntryFromType.Map;
					
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);

			loadMyStatusSignal.Dispatch(myStatusType);
		}


		private void CanClickButtonCallBack()
		{
			canClick = true;
		}
	}
}
