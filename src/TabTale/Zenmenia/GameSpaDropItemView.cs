/*
 * Drives a drag-and-drop mask tool. Pressing lifts it into the shared drag layer, and releasing
 * tweens it to the nearest free slot in GameData.listSpaPutPos, consuming that slot and marking a
 * drop item in use. The item stays unclickable until the nozzle-status or spa-plate signal
 * arrives. That signal either returns it to rest with fresh slots or, when no slot is left,
 * collapses it to zero scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale;


namespace TabTale.Zenmenia
{
	public class GameSpaDropItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{

		public AssetCategoryType targetCategoryType;
		public GameObject[] hideObjs;

		private Vector3 recordScale;
		private Vector3 recordPos;
		public Vector3 toolPosOffSet = Vector3.zero;
		public Vector3 toolRayPos = Vector3.zero;
		private Vector3 recordEurAngle;
		public Vector3 changeAngle = Vector3.zero;
		public Vector3 changeScale = Vector3.one;

		private Image dragParentImage;
		private Transform recordParentTrans;
		private Camera uiCamera;


		[Inject]
		public GameMakeupController makeupController{get;set;}
		[Inject]
		public GamePlayerDressController dressController{get;set;}
		[Inject]
		public RequestPlayAnimationSignal requestAnimationSignal{get;set;}
		[Inject]
		public GameData gameData{get;set;}
		[Inject]
		public SpaNozzleStatusSignal nozzleStatusSignal{get;set;}
		[Inject]
		public ShowOrHideSpaPlateSignal showOrHideSpaPlateSignal{get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}


		protected override void OnRegister()
		{
			base.OnRegister ();
			recordScale = this.transform.localScale;
			recordPos = this.transform.localPosition;
			recordEurAngle = this.transform.localEulerAngles;
			recordParentTrans = this.transform.parent;
			// Replaces the shared slot list, so every mask item that registers resets it to both
			// slots.
			InitPutToolsData ();
			dragParentImage = GameObject.Find ("Spa_ToolsDragParent").GetComponent<Image> ();
			uiCamera = GameObject.FindWithTag ("UICamera").GetComponent<Camera> ();
			nozzleStatusSignal.AddListener (SpaNozzleStatusEvent);
			showOrHideSpaPlateSignal.AddListener(ShowOrHideSpaPlateEvent);
		}

		protected override void OnUnRegister()
		{
			dragParentImage = null;
			recordParentTrans = null;
			nozzleStatusSignal.RemoveListener (SpaNozzleStatusEvent);
			showOrHideSpaPlateSignal.RemoveListener(ShowOrHideSpaPlateEvent);
			gameData.listNoseStripTrans.Remove (this.transform);
			base.OnUnRegister ();
		}

		#region IPointerDownHandler implementation
		public void OnPointerDown (PointerEventData eventData)
		{
			soundManager.PlaySound (CustomSoundMapping.Map.Cucumber);
			SetDragToolParent (true);
			// This HideTargetObjs passes its argument straight through, so false deactivates
			// hideObjs and the release's true restores them.
			HideTargetObjs (false);
			ChangeTransform (true, eventData.position);
			// Release does not turn raycast blocking back on. Only SpaNozzleStatusEvent does, so a
			// placed item cannot be picked up again before that signal arrives.
			GetComponent<CanvasGroup> ().blocksRaycasts = false;
			dressController.mCurCharacterController.MakeCharacterFaceToCamera ();
		}
		#endregion

		#region IPointerUpHandler implementation
		public void OnPointerUp (PointerEventData eventData)
		{
			SetDragToolParent (false);
			HideTargetObjs (true);
			ProsscessPutTools ();
		}
		#endregion

		#region IBeginDragHandler implementation
		public void OnBeginDrag (PointerEventData eventData)
		{
			// Only the mask closes the eyes when a drag starts.
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Mask:
				requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Closeeye);
				break;
			}
		}
		#endregion

		#region IDragHandler implementation
		public void OnDrag (PointerEventData eventData)
		{
			this.transform.position = uiCamera.ScreenToWorldPoint (eventData.position);
			this.transform.position = this.transform.TransformPoint (toolPosOffSet);
		}
		#endregion

		#region IEndDragHandler implementation
		public void OnEndDrag (PointerEventData eventData)
		{
		}
		#endregion

		private void InitPutToolsData ()
		{
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Mask:
				gameData.listSpaPutPos = new List<Vector3> ();
				gameData.listSpaPutPos.Add (new Vector3 (-196f, 335f, 0f));
				gameData.listSpaPutPos.Add (new Vector3 (-371f, 335f, 0f));
				break;
			}
		}

		/// <summary>
		/// Chooses a slot by x distance alone, using the local position in the original parent's
		/// space after reparenting. For example, at x = -250 the gaps are 54 to -196 and 121 to
		/// -371, so -196 is taken and removed. If no gap is under 1000, targetPos stays zero and
		/// nothing is removed.
		/// </summary>
		private void ProsscessPutTools ()
		{
			Vector3 targetPos = Vector3.zero;
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Mask:
				float distance = 1000;
				foreach (Vector3 pos in gameData.listSpaPutPos) {
					float newDis = Mathf.Abs (pos.x - this.transform.localPosition.x);
					if (newDis < distance) {
						targetPos = pos;
						distance = newDis;
					}
				}
				gameData.listSpaPutPos.Remove (targetPos);
				LeanTween.moveLocal (this.gameObject, targetPos, 0.2f);
				gameData.spaDropItemInUse = true;
				requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Closeeye);
				break;
			}
		}

		/// <summary>
		/// Only a true status acts. While slots remain, it refills the list, restores the rest pose
		/// and re-enables raycasts. When none remain, it hides the item by zero scale.
		/// </summary>
		private void SpaNozzleStatusEvent (bool pStatus)
		{
			if (pStatus) {
				gameData.spaDropItemInUse = false;
				switch (targetCategoryType) {
				case AssetCategoryType.Spa_Mask:
					if (gameData.listSpaPutPos.Count > 0) {
						InitPutToolsData ();
						ChangeTransform (false, recordPos);
						GetComponent<CanvasGroup> ().blocksRaycasts = true;
					} else {
						this.transform.localScale = Vector3.zero;
					}
					break;
				}
			}
		}

		private void ShowOrHideSpaPlateEvent (bool pIsShow, AssetCategoryType pCategoryType)
		{
			// Ignores both arguments and treats any plate change as a true nozzle status.
			SpaNozzleStatusEvent(true);
			requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Openeyes);
		}

		private void HideTargetObjs (bool pStatus)
		{
			for (int i = 0; i < hideObjs.Length; i++) {
				hideObjs [i].SetActive (pStatus);
			}
		}

		private void SetDragToolParent (bool pStatus)
		{
			dragParentImage.enabled = pStatus;
			Transform targetParent = pStatus ? dragParentImage.transform : recordParentTrans;
			this.transform.SetParent (targetParent);
		}

		private void ChangeTransform (bool pStatus, Vector3 pPos)
		{
			// The held scale is 80% of changeScale; for example, (1,1,1) becomes (0.8,0.8,0.8).
			this.transform.localScale = pStatus ? changeScale * 0.8f : recordScale;
			this.transform.localEulerAngles = pStatus ? changeAngle : recordEurAngle;
			if (pStatus) {
				this.transform.position = uiCamera.ScreenToWorldPoint (pPos);
				this.transform.position = this.transform.TransformPoint (toolPosOffSet);
			} else {
				this.transform.localPosition = recordPos;
			}
		}
	}

}
