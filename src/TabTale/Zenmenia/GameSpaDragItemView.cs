/*
 * Drives a press-and-hold spa tool for perfume or steam. Pressing lifts the tool into a drag layer
 * with its alternate pose, sprite and hidden companions, and releasing puts all of these back.
 * While the tool is held, Update keeps the category's particle effect on the tool and fills a
 * progress bar, and a full bar dispatches the category-over signal. After release,
 * ProcessCategoryOver moves the spa flow on, but only when GameData lists the category as over and
 * this instance has filled its bar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using System.Linq;
using TabTale;


namespace TabTale.Zenmenia
{
	public class GameSpaDragItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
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
		public Image processBarImage;
		public ParticleSystem targetParticleEffect;
		public float targetWorldPosZ;
		private Camera particleCamera;
		private Camera uiCamera;

		public bool useNewSprite = false;
		private Sprite recordSprite;
		public Sprite changeSprite;

		/// <summary>
		/// Set the first time the bar fills and never cleared, so the over signal goes out at most
		/// once per instance.
		/// </summary>
		private bool isCategoryFinished = false;
		private bool startOperation = false;

		[Inject]
		public GameMakeupController makeupController{get;set;}
		[Inject]
		public GamePlayerDressController dressController{get;set;}
		[Inject]
		public RequestPlayAnimationSignal requestAnimationSignal{get;set;}
		[Inject]
		public GameData gameData{get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}
		[Inject]
		public SpaCleanMainPaintSignal cleanMainPaintSignal{get;set;}
		[Inject]
		public ShowOrHideSpaPlateSignal showSpaPlateSignal{get;set;}
		[Inject]
		public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal{get;set;}
		[Inject]
		public SpaCategoryOverSignal spaCategoryOverSignal{get;set;}

		/// <summary>
		/// Records the rest scale, position, rotation, parent and sprite that every release
		/// restores to. The tagged cameras and Spa_ToolsDragParent must exist in the scene, or
		/// these lookups throw a null reference.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister ();
			recordScale = this.transform.localScale;
			recordPos = this.transform.localPosition;
			recordEurAngle = this.transform.localEulerAngles;
			recordParentTrans = this.transform.parent;
			recordSprite = GetComponent<Image> ().sprite;
			particleCamera = GameObject.FindWithTag ("Camera_Particel").GetComponent<Camera> ();
			dragParentImage = GameObject.Find ("Spa_ToolsDragParent").GetComponent<Image> ();
			uiCamera = GameObject.FindWithTag ("UICamera").GetComponent<Camera> ();
			InitDragDatas ();
			SetProcessBarValue (0f);
		}

		protected override void OnUnRegister()
		{
			dragParentImage = null;
			recordParentTrans = null;
			gameData.listNoseStripTrans.Remove (this.transform);
			base.OnUnRegister ();
		}

		void Update ()
		{
			if (startOperation) {
				// Projects the tool's local ray point to the screen through the UI camera, then
				// replaces the depth with targetWorldPosZ so the particle camera places the effect
				// at that fixed distance.
				Vector3 targetPos = uiCamera.WorldToScreenPoint(this.transform.TransformPoint(this.toolRayPos));
				targetPos.z = targetWorldPosZ;
				Vector3 worldPos = particleCamera.ScreenToWorldPoint (targetPos);
				targetParticleEffect.transform.position = worldPos;

				// The effect and its sound start only when the effect is idle, so holding the tool
				// does not restart them every frame.
				if (!targetParticleEffect.isPlaying) {
					targetParticleEffect.Play ();
					PlaySoundEffect (true);
				}

				switch(targetCategoryType){
				case AssetCategoryType.Spa_Perfume:
					// Perfume fills wherever the tool is: at 0.4 per second, a bar starting at
					// 0.001 reaches 1 in about 2.5 s. The clamp lets the exact check against 1
					// succeed; for example, 0.995 + 0.02 × 0.4 = 1.003 becomes 1.
					if (GetProcessBarValue != 1) {
						float targetValue = GetProcessBarValue + Time.deltaTime * 0.4f;
						targetValue = Mathf.Clamp (targetValue, 0f, 1f);
						SetProcessBarValue (targetValue);
					} else {
						if (!isCategoryFinished) {
							isCategoryFinished = true;
							spaCategoryOverSignal.Dispatch(targetCategoryType);
						}
					}
					break;
				case AssetCategoryType.Spa_Steam:
					// Steam fills only while a ray hits the makeup target's mesh collider. The ray
					// starts 100 units above the tool in its local space and is cast through the
					// main camera. At 0.3 per second, filling takes about 3.3 s of contact.
					if (GetProcessBarValue != 1) {
						targetPos = new Vector3 (0f, 100f, 0);
						Ray ray = Camera.main.ScreenPointToRay (uiCamera.WorldToScreenPoint (this.transform.TransformPoint (targetPos)));
						MeshCollider targetCollider = makeupController.MakeupTargetTrans.GetComponent<MeshCollider> ();
						RaycastHit hit;
						if (targetCollider.Raycast (ray, out hit, Mathf.Infinity)) {
							float targetValue = GetProcessBarValue + Time.deltaTime * 0.3f;
							targetValue = Mathf.Clamp (targetValue, 0f, 1f);
							SetProcessBarValue (targetValue);
						}
					} else {
						if (!isCategoryFinished) {
							isCategoryFinished = true;
							// The clean-paint signal is skipped when the category is already in
							// the shared over list.
							if (!gameData.listSpaOverCategory.Contains (targetCategoryType)) {
								Debug.Log ("steam");
								cleanMainPaintSignal.Dispatch (targetCategoryType, true);
							}
							spaCategoryOverSignal.Dispatch(targetCategoryType);
						}
					}
					break;
				}
			}
		}

		#region IPointerDownHandler implementation
		/// <summary>
		/// The tool is reparented before ChangeTransform, so the held pose is applied under the
		/// drag layer. Raycasts are turned off so the tool no longer blocks pointer events. 0.001
		/// rather than 0 makes the bar visible, because a hidden bar reads as 0.
		/// </summary>
		public void OnPointerDown (PointerEventData eventData)
		{
			SetDragToolParent (true);
			HideTargetObjs (true);
			ChangeSprite (true);
			ChangeTransform (true, eventData.position);
			GetComponent<CanvasGroup> ().blocksRaycasts = false;
			dressController.mCurCharacterController.MakeCharacterFaceToCamera ();
			startOperation = true;
			SetProcessBarValue (0.001f);
			requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Closeeye);
		}
		#endregion

		#region IPointerUpHandler implementation
		/// <summary>
		/// Release always resets the bar to 0, so partial progress is lost and the next press
		/// starts over. ProcessCategoryOver runs last, after the pose is restored.
		/// </summary>
		public void OnPointerUp (PointerEventData eventData)
		{
			SetDragToolParent (false);
			HideTargetObjs (false);
			ChangeSprite (false);
			GetComponent<CanvasGroup> ().blocksRaycasts = true;
			startOperation = false;
			SetProcessBarValue (0f);
			targetParticleEffect.Stop ();
			PlaySoundEffect (false);
			ChangeTransform (false, recordPos);
			requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Openeyes);
			ProcessCategoryOver ();
		}
		#endregion

		#region IBeginDragHandler implementation
		public void OnBeginDrag (PointerEventData eventData)
		{
		}
		#endregion

		#region IDragHandler implementation
		public void OnDrag (PointerEventData eventData)
		{
			// Puts the tool under the pointer, then shifts it by toolPosOffSet measured in the
			// tool's own rotated and scaled space.
			this.transform.position = uiCamera.ScreenToWorldPoint (eventData.position);
			this.transform.position = this.transform.TransformPoint (toolPosOffSet);
		}
		#endregion

		#region IEndDragHandler implementation
		public void OnEndDrag (PointerEventData eventData)
		{
		}
		#endregion

		/// <summary>
		/// Looks up a scene effect by name only when none was assigned.
		/// </summary>
		private void InitDragDatas ()
		{
			switch (targetCategoryType) {
			case AssetCategoryType.Spa_Perfume:
				if (targetParticleEffect == null) {
					targetParticleEffect = GameObject.Find ("particle_spa_perfume").GetComponent<ParticleSystem> ();
				}
				break;
			case AssetCategoryType.Spa_Steam:
				if (targetParticleEffect == null) {
					targetParticleEffect = GameObject.Find ("particle_spa_steam").GetComponent<ParticleSystem> ();
				}
				break;
			}
		}

		/// <summary>
		/// True deactivates every object in hideObjs, and false reactivates them.
		/// </summary>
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

		/// <summary>
		/// Any value of 0 or less hides the bar, so one value drives both fill and visibility.
		/// </summary>
		private void SetProcessBarValue (float pValue)
		{
			processBarImage.gameObject.SetActive (pValue > 0);
			processBarImage.fillAmount = pValue;
		}

		private void ChangeSprite (bool pStatus)
		{
			if (!useNewSprite)
				return;
			this.GetComponent<Image> ().sprite = pStatus ? changeSprite : recordSprite;
			this.GetComponent<Image> ().SetNativeSize ();
		}

		/// <summary>
		/// True applies the held pose at screen point pPos with the same offset as OnDrag. False
		/// ignores pPos and restores the recorded local position.
		/// </summary>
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

		private float GetProcessBarValue{
			get{
				if (!processBarImage.gameObject.activeSelf)
					return 0f;
				return processBarImage.fillAmount;
			}
		}

		private void ProcessCategoryOver ()
		{
			// Needs both conditions: the shared over list holds this category, and this instance
			// filled its bar.
			if (!gameData.listSpaOverCategory.Contains (targetCategoryType) || !isCategoryFinished) {
				return;
			}

			// Perfume hides the spa plate and plays the perfume face animation. Other categories
			// clear the animation and select the next category's button.
			if (targetCategoryType == AssetCategoryType.Spa_Perfume) {
				showSpaPlateSignal.Dispatch(false, targetCategoryType);
				requestAnimationSignal.Dispatch (GameData.Instance.CA_Face_Perfume);
			} else {
				requestAnimationSignal.Dispatch (null);
				buttonSelectByNameSignal.Dispatch (gameData.GetNextSpaCategoryName (targetCategoryType));
			}

		}

		private void PlaySoundEffect (bool pStatus)
		{
			// Silent when the Music layer is muted or when the particle object has no AudioSource.
			if (soundManager.IsLayerMuted (SoundLayer.Music)) {
				return;
			}

			if (targetParticleEffect.GetComponent<AudioSource> () == null) {
				return;
			}
			if (pStatus) {
				targetParticleEffect.GetComponent<AudioSource> ().Play ();
			} else {
				targetParticleEffect.GetComponent<AudioSource> ().Stop ();
			}
		}
	}

}
