/*
 * Drives a nose-strip tool that is placed, left to blink and then peeled off. Registering adds the
 * transform to GameData.listNoseStripTrans and may show the category tip. Releasing tweens the
 * strip to targetPutPos and sends the clean-paint signal when the tween ends. It also starts a
 * coroutine that hides the other strips and makes this one blink. After that, beginning a drag
 * stops the blink and sends the over signal once, and ending the drag hides the strip's parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using System.Linq;
using TabTale;


namespace TabTale.Zenmenia
{
	public class GameSpaDropPaintItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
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
		private Image selfImage;
		private bool isCategoryFinished = false;

		private Camera uiCamera;

		public Vector3 targetPutPos = Vector3.zero;
		private bool startShowEffect = false;
		private bool stopShowEffect = false;

		[Inject]
		public GamePlayerDressController dressController{get;set;}
		[Inject]
		public RequestPlayAnimationSignal requestAnimationSignal{get;set;}
		[Inject]
		public GameData gameData{get;set;}
		[Inject]
		public ShowOrHideSpaPlateSignal showOrHideSpaPlateSignal{get;set;}
		[Inject]
		public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal{get;set;}
		[Inject]
		public SpaCleanMainPaintSignal cleanMainPaintSignal{get;set;}
		[Inject]
		public SpaCategoryOverSignal categoryOverSignal{get;set;}
		[Inject]
		public ShowOrHideToolTipSignal showToolTipSignal{get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}

		protected override void OnRegister()
		{
			base.OnRegister ();
			recordScale = this.transform.localScale;
			recordPos = this.transform.localPosition;
			recordEurAngle = this.transform.localEulerAngles;
			recordParentTrans = this.transform.parent;
			InitPutToolsData ();
			InitTipData ();
			dragParentImage = GameObject.Find ("Spa_ToolsDragParent").GetComponent<Image> ();
			// Requires a first child with an Image; that child is the part that blinks.
			selfImage = this.transform.GetChild (0).GetComponent<Image> ();
			uiCamera = GameObject.FindWithTag ("UICamera").GetComponent<Camera> ();
			showOrHideSpaPlateSignal.AddListener (ShowOrHideSpaPlateEvent);
		}

		protected override void OnUnRegister()
		{
			dragParentImage = null;
			recordParentTrans = null;
			showOrHideSpaPlateSignal.RemoveListener (ShowOrHideSpaPlateEvent);
			gameData.listNoseStripTrans.Remove (this.transform);
			HideTipData ();
			base.OnUnRegister ();
		}

		#region IPointerDownHandler implementation
		public void OnPointerDown (PointerEventData eventData)
		{
			soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick);
			// Once the strip is placed, the lift steps are skipped, so the next drag goes to the
			// peel-off path in OnBeginDrag and OnEndDrag. OnDrag still moves the strip, and the
			// click sound still plays.
			if(startShowEffect)
				return;
			SetDragToolParent (true);
			HideTargetObjs (true);
			ChangeTransform (true, eventData.position);
			GetComponent<CanvasGroup> ().blocksRaycasts = false;
			dressController.mCurCharacterController.MakeCharacterFaceToCamera ();
			requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Stay);
		}
		#endregion

		#region IPointerUpHandler implementation
		public void OnPointerUp (PointerEventData eventData)
		{
			if(startShowEffect)
				return;
			// The held scale and rotation are kept after placing, because ChangeTransform(false)
			// is not called here.
			FinishedTip ();
			SetDragToolParent (false);
			// The clean-paint signal waits for the 0.2 s tween to complete.
			LeanTween.moveLocal (this.gameObject, targetPutPos, 0.2f).setOnComplete (ProcessCleanMainMaskPaint);
			gameData.spaDropItemInUse = true;
			requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Standby1);
			StartCoroutine (ProcessSpecialTools ());
		}
		#endregion

		#region IBeginDragHandler implementation
		public void OnBeginDrag (PointerEventData eventData)
		{
			// Acts only on a placed strip: stopShowEffect ends the blink loop, and
			// isCategoryFinished limits the over signal to one dispatch.
			if (startShowEffect) {
				stopShowEffect = true;
				soundManager.PlaySound (CustomSoundMapping.Map.Nosestripdown);
				if (!isCategoryFinished) {
					isCategoryFinished = true;
					categoryOverSignal.Dispatch (targetCategoryType);
				}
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
			if (startShowEffect) {
				gameData.spaDropItemInUse = false;
				// Hides the whole parent, not just the strip.
				this.transform.parent.localScale = Vector3.zero;
				ProcessCategoryOver ();
			}
		}
		#endregion

		private void InitPutToolsData ()
		{
			gameData.listNoseStripTrans.Add (this.transform);
		}

			
		/// <summary>
		/// Any plate change frees the drop slot and hides this strip, whatever the arguments.
		/// </summary>
		private void ShowOrHideSpaPlateEvent (bool pIsShow, AssetCategoryType pCategoryType)
		{
			gameData.spaDropItemInUse = false;
			this.transform.localScale = Vector3.zero;
			requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Openeyes);
		}

		private void ProcessCleanMainMaskPaint ()
		{
			cleanMainPaintSignal.Dispatch (targetCategoryType, true);
		}

		private IEnumerator ProcessSpecialTools ()
		{
			// Collapses the parent of every other registered strip, leaving this one as the only
			// visible strip.
			foreach (Transform pTrans in gameData.listNoseStripTrans) {
				if (this.transform != pTrans) {
					pTrans.parent.localScale = Vector3.zero;
				}
			}

			soundManager.PlaySound (CustomSoundMapping.Map.PimpleSwab);

			// Raycasts and startShowEffect are set only after the frame ends, and from then on
			// presses take the placed-strip path.
			yield return new WaitForEndOfFrame ();
			GetComponent<CanvasGroup> ().blocksRaycasts = true;
			startShowEffect = true;
			// The first blink comes 4 s after placing, then the alpha toggles every 0.5 s until
			// stopShowEffect is set. White restores the colour when the loop ends.
			float nextBlinkTime = Time.time + 4f;
			bool colorStatus = false;
			while(startShowEffect && !stopShowEffect){
				if (nextBlinkTime < Time.time) {
					nextBlinkTime = Time.time + 0.5f;
					Color pColor = selfImage.color;
					pColor.a = !colorStatus ? 0 : 255;
					selfImage.color = pColor;
					colorStatus = !colorStatus;
				}
				yield return new WaitForEndOfFrame ();
			}
			selfImage.color = Color.white;
		}

		private void HideTargetObjs (bool pStatus)
		{
			for (int i = 0; i < hideObjs.Length; i++) {
				hideObjs [i].SetActive (!pStatus);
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
			this.transform.localScale = pStatus ? changeScale : recordScale;
			this.transform.localEulerAngles = pStatus ? changeAngle : recordEurAngle;
			if (pStatus) {
				this.transform.position = uiCamera.ScreenToWorldPoint (pPos);
				this.transform.position = this.transform.TransformPoint (toolPosOffSet);
			} else {
				this.transform.localPosition = recordPos;
			}
		}

		/// <summary>
		/// Moves on only once the shared over list holds this category.
		/// </summary>
		private void ProcessCategoryOver ()
		{
			if (!gameData.listSpaOverCategory.Contains (targetCategoryType)) {
				return;
			}

			requestAnimationSignal.Dispatch (null);
			buttonSelectByNameSignal.Dispatch (gameData.GetNextSpaCategoryName (targetCategoryType));
		}

		/// <summary>
		/// The tip appears only for categories not yet in listTipCategoryDatas. FinishedTip adds
		/// the category on the first release, so later registrations skip the tip.
		/// </summary>
		private void InitTipData ()
		{
			if (!gameData.listTipCategoryDatas.Contains (targetCategoryType)) {
				showToolTipSignal.Dispatch (targetCategoryType, true);
				gameData.isTipShow = true;
				requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Standby);
			}
		}

		/// <summary>
		/// Also runs on unregister, so the hide signal is sent even if the tip was never shown.
		/// </summary>
		private void HideTipData ()
		{
			gameData.isTipShow = false;
			showToolTipSignal.Dispatch (targetCategoryType, false);
		}

		private void FinishedTip ()
		{
			if (!gameData.listTipCategoryDatas.Contains (targetCategoryType)) {
				gameData.listTipCategoryDatas.Add (targetCategoryType);
				HideTipData ();
			}
		}
	}

}
