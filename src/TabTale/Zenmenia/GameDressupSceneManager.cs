/*
 * Runs the dress-up scene: it frames the shared main character, lets gestures pick clothing
 * categories, rotate or move the character and zoom the camera, and logs analytics on entry and
 * exit. OnRegister subscribes to the signals, requests the category UI and sets where the next
 * button leads, while Start places the camera and starts InitCharacter. InitCharacter builds the
 * character, attaches the clips and animation controller, waits until every cloth is ready and
 * then dispatches the delayed-load signal with false. The gesture handlers rely on the character
 * and scene-root transforms that InitCharacter fills in. A load-level event starts the avatar
 * capture, which holds the scene end until the picture and cloth record are saved. OnUnRegister
 * saves clothes and score, restores the shared transforms and removes every listener it added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
		public class GameDressupSceneManager : GameView
		{
				/// <summary>
				/// Fixed at Dress and used for the lock checks and duration tracking, while the
				/// public mSceneId drives category creation, first-entry records, the star list and
				/// the scene value reset.
				/// </summary>
				GameSceneId mCurSceneId = GameSceneId.Dress;

				public GameSceneId mSceneId = GameSceneId.Dress;

				private Camera mMainCamera;

				private Transform mSceneRootTrans;

				/// <summary>
				/// Chosen once per drag at Started: true when the first horizontal movement is
				/// larger than the vertical one, so that drag rotates the character instead of
				/// moving the scene root.
				/// </summary>
				private bool mIsDragRotating;

				/// <summary>
				/// World point under the finger at the character's depth, with x pinned to the
				/// character; the offset below keeps that grabbed point under the finger while the
				/// root moves.
				/// </summary>
				private Vector3 mHitPointPos;

				private Vector3 mHitPointOffset;

				private Transform mCharacterTrans;

				private Transform mBgTextureTrans;

				private GameCharacterController characterController;

				/// <summary>
				/// Zoomed-out camera position; its z of 37.25 is also the upper clamp for pinch
				/// zoom.
				/// </summary>
				private Vector3 mCameraFarPos;

				/// <summary>
				/// Far position minus near position, (-1.44, 0, 16.05); pinch zoom moves the camera
				/// along this line.
				/// </summary>
				private Vector3 mCameraMoveDir;

				/// <summary>
				/// Z distance between the far and near camera positions, 37.25 - 21.2 = 16.05, used
				/// to scale the vertical drag limits.
				/// </summary>
				private float mCameraPosOffSet;

				/// <summary>
				/// Vertical drag limits, recomputed at each drag start from how far the camera has
				/// zoomed in.
				/// </summary>
				private float mYLimitUp;

				private float mYLimitDown;

				/// <summary>
				/// Character scale before InitCharacter enlarges it, restored in OnUnRegister
				/// because the character transform belongs to the dress controller.
				/// </summary>
				private Vector3 mRecordScale;

				private bool isPlaying;

				/// <summary>
				/// Latched at gesture start so that a drag or pinch that began on the UI is ignored
				/// for its whole length.
				/// </summary>
				private bool isUGUITouched;

				private CCCharacterAnimation animationController;

				private Animation dressAnimation;

				/// <summary>
				/// Added to the character's Animation by name in InitCharacter and removed by the
				/// same names in OnUnRegister.
				/// </summary>
				public AnimationClip[] characterClips;

				public GameObject nextButton;

				private int recordAnimIndex;

				private bool animChanged;

				private bool startPlayPose;

				private float animDuration;

				private float blendValue;

				[Inject]
				public GamePlayerDressController dressController { get; set; }

				[Inject]
				public ItemConfigModel itemConfigModel {get;set;}

				[Inject]
				public GameData gameData { get; set; }

				[Inject]
				public DragGestureSignal dragGestureSignal { get; set; }

				[Inject]
				public PinchGestureSignal pinchGestureSignal { get; set; }

				[Inject]
				public TapGestureSignal tapGestureSignal { get; set; }

				[Inject]
				public GameMainController mainController { get; set; }

				[Inject]
				public CreateUICategorySignal createDressupCategorySignal { get; set; }

				[Inject]
				public CreateUICategoryItemsSignal createDressupItemsSignal { get; set; }

				[Inject]
				public CocoUICategoryData dressCategoryData { get; set; }

				[Inject]
				public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

				[Inject]
				public RequestPlayAnimSignal requestAnimSignal {get;set;}

				[Inject]
				public DressAniPlaySignal dressAniPlaySignal { get; set; }

				[Inject]
				public SoundManager soundManager {get;set;}

				[Inject]
				public GameRecordStateModel recordStateModel { get; set; }

				[Inject]
				public GamePluginManager pluginManager { get; set; }

				[Inject]
				public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }

				[Inject]
				public GameLoadLevelSignal loadLevelSignal { get; set; }

				/// <summary>
				/// True only from a drag start whose ray hits the object named "MainCharacter"
				/// until that drag completes.
				/// </summary>
				private bool isOperateCharacter;

				protected override void Start ()
				{
						base.Start ();
						// Camera starts at the far end of the zoom line with a fixed rotation.
						mCameraFarPos = new Vector3 (-1.44f, 15.81f, 37.25f);
						mMainCamera = Camera.main;
						mMainCamera.transform.localPosition = mCameraFarPos;
						mMainCamera.transform.localEulerAngles = new Vector3 (10.0f, -176.751f, 0.5638907f);
						mMainCamera.transform.localScale = Vector3.one;

						// Near end of the zoom line; with the far end it gives a direction of
						// (-1.44, 0, 16.05) and a z offset of 16.05.
						var lCameraPos = new Vector3 (0.0f, 15.81f, 21.2f);
						mCameraMoveDir = mCameraFarPos - lCameraPos;
						mCameraPosOffSet = mCameraFarPos.z - lCameraPos.z;

						// Found by name; InitCharacter later parents it under the scene root, and
						// OnUnRegister destroys it.
						mBgTextureTrans = GameObject.Find ("Canvas_SceneBg_Texture").transform;
						StartCoroutine (InitCharacter ());
				}

				protected override void OnRegister ()
				{
						base.OnRegister ();

						this.soundManager.StopSoundLayer (SoundLayer.Music);
						this.soundManager.PlaySound (CustomSoundMapping.Map.RoomBgMusic,SoundLayer.Music,true);
						// Dispatched with true here and with false at the end of InitCharacter,
						// once all clothes are ready.
						delayLoadLevelSignal.Dispatch(true);

						InitDressupCategories ();
						loadLevelSignal.AddListener (ProcessLoadLevelEvent);

						tapGestureSignal.AddListener (ProcessTapGesture);
						dragGestureSignal.AddListener (ProcessDragGesture);
						pinchGestureSignal.AddListener (ProcessPinchGesture);
						giftGoldMoveFinishSignal.AddListener (DressupTimeAdd);
						createDressupItemsSignal.AddListener (OnDressupItemsCreateEvent);

						// When the scene is still locked, duration tracking starts in its locked
						// form and waitSceneUnlock polls for the unlock; it is started by name so
						// OnUnRegister can stop it by name.
						if (mainController.GetSceneIsLocked (mCurSceneId)) {
								pluginManager.StartCurSceneDurationFlurry (mCurSceneId, true);
								StartCoroutine ("waitSceneUnlock");
								pluginManager.SceneEntryFlurry (mCurSceneId, true);
						} else {
								pluginManager.StartCurSceneDurationFlurry (mCurSceneId, false);
								pluginManager.SceneEntryFlurry (mCurSceneId, false);
						}

						// During the first step of the flow the next button leads to the Nail
						// scene; otherwise it leads to the Map.
						if (recordStateModel.flowStatus == FlowStatus.FirstStep) {
								pluginManager.LogEvent ("Scene_Entry", gameData.sceneEntryType.ToString () + "_Progress", recordStateModel.CountClickNextTimes.ToString ());
								nextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneId.Nail;
						} else {
								pluginManager.LogEvent ("First_Time_Flow_Go_To_Boutique");
								nextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneId.Map;
						}

						// Logs how the scene was entered; the Done entry also records whether the
						// flow is still at its first step.
						switch (gameData.entryType) {
						case EntryFromType.Map:
								pluginManager.LogEvent ("Scene_Entry", "From_Map_Click", "Mall_unlocked");
								break;
						case EntryFromType.Bubble:
								pluginManager.LogEvent ("Scene_Entry", "From_Thought_Bubble_Click", "Mall_unlocked");
								break;
						case EntryFromType.Done:
								if (recordStateModel.flowStatus == FlowStatus.FirstStep)
										pluginManager.LogEvent ("Scene_Entry", "From_Done_Click", "2_Mall_unlocked");
								else
										pluginManager.LogEvent ("Scene_Entry", "From_Done_Click", "1_Mall_unlocked");
								break;
						case EntryFromType.Phone:
								pluginManager.LogEvent ("Scene_Entry", "From_Phone_Click", "Mall_unlocked");
								break;
						default:
								break;
						}
						dressAniPlaySignal.AddListener (PlayAni);

						// The next button starts hidden on each entry.
						this.nextButton.SetActive (false);
				
						// Resets the dress controller's per-visit lists and current category to
						// match lastCategory's starting value.
						this.dressController.changedCategory = new List<string> ();
						this.dressController.changedDress = new List<string> ();
						this.dressController.currentCategory = "Dressup_Dress";
				}

				void OnApplicationFocus (bool focus)
				{
						// Only losing focus logs; the labels mirror the entry events under
						// "App_Closed".
						if (!focus) {
								switch (gameData.entryType) {
								case EntryFromType.Map:
										pluginManager.LogEvent ("App_Closed", "From_Map_Click", "Mall_unlocked");
										break;
								case EntryFromType.Bubble:
										pluginManager.LogEvent ("App_Closed", "From_Thought_Bubble_Click", "Mall_unlocked");
										break;
								case EntryFromType.Done:
										if (recordStateModel.flowStatus == FlowStatus.FirstStep)
												pluginManager.LogEvent ("App_Closed", "From_Done_Click", "2_Mall_unlocked");
										else
												pluginManager.LogEvent ("App_Closed", "From_Done_Click", "1_Mall_unlocked");
										break;
								case EntryFromType.Phone:
										pluginManager.LogEvent ("App_Closed", "From_Phone_Click", "Mall_unlocked");
										break;
								default:
										break;
								}
								if (recordStateModel.flowStatus == FlowStatus.FirstStep) {
										pluginManager.LogEvent ("App_Closed", gameData.sceneEntryType.ToString () + "_Progress", recordStateModel.CountClickNextTimes.ToString ());
								}
						} 
				}

				void OnApplicationQuit ()
				{
						// Logs the same close events as losing focus.
						switch (gameData.entryType) {
						case EntryFromType.Map:
								pluginManager.LogEvent ("App_Closed", "From_Map_Click", "Mall_unlocked");
								break;
						case EntryFromType.Bubble:
								pluginManager.LogEvent ("App_Closed", "From_Thought_Bubble_Click", "Mall_unlocked");
								break;
						case EntryFromType.Done:
								if (recordStateModel.flowStatus == FlowStatus.FirstStep)
										pluginManager.LogEvent ("App_Closed", "From_Done_Click", "2_Mall_unlocked");
								else
										pluginManager.LogEvent ("App_Closed", "From_Done_Click", "1_Mall_unlocked");
								break;
						case EntryFromType.Phone:
								pluginManager.LogEvent ("App_Closed", "From_Phone_Click", "Mall_unlocked");
								break;
						default:
								break;
						}
						
						if (recordStateModel.flowStatus == FlowStatus.FirstStep) {
								pluginManager.LogEvent ("App_Closed", gameData.sceneEntryType.ToString () + "_Progress", recordStateModel.CountClickNextTimes.ToString ());
						}
				}

				private IEnumerator waitSceneUnlock ()
				{
						// Checks once per frame; when the scene unlocks, duration tracking
						// switches over.
						while (mainController.GetSceneIsLocked(mCurSceneId)) {
								yield return new WaitForEndOfFrame ();
						}
						pluginManager.ChangeCurSceneDurationFlurry (mCurSceneId);
				}

				protected override void OnUnRegister ()
				{
						// Cloth record and score are saved before the character's transforms are
						// reset below.
						this.characterController.SaveClothRecord ();
						this.gameData.DressUpScore = characterController.GetDressScore ();

						// Outside the first step, the scene id is added to the list and a star is
						// awarded; the currentStar < 1 check lets this happen only while the count
						// is zero.
						if (recordStateModel.flowStatus != FlowStatus.FirstStep && recordStateModel.currentStar < 1) {
								gameData.sceneIdList.Add(mSceneId);
								recordStateModel.currentStar++;
						}
						loadLevelSignal.RemoveListener (ProcessLoadLevelEvent);
						tapGestureSignal.RemoveListener (ProcessTapGesture);
						dragGestureSignal.RemoveListener (ProcessDragGesture);
						pinchGestureSignal.RemoveListener (ProcessPinchGesture);
						createDressupItemsSignal.RemoveListener (OnDressupItemsCreateEvent);
						giftGoldMoveFinishSignal.RemoveListener (DressupTimeAdd);

						// Puts the shared character and its root back to the origin and their
						// recorded scale so later scenes get them unchanged.
						mSceneRootTrans.localPosition = Vector3.zero;
						mCharacterTrans.localScale = mRecordScale;
						gameData.lastSceneUICategoryData = null;
						mCharacterTrans.localPosition = Vector3.zero;

						// This texture was parented under the scene root in InitCharacter.
						Destroy (mBgTextureTrans.gameObject);

						if (animationController != null) {
								Destroy (animationController);
						}
						// The Animation may already have been on the character, so only the clips
						// this scene added are removed, by name.
						if (dressAnimation != null) {
								foreach (var clip in characterClips) {
										dressAnimation.RemoveClip (clip.name);
								}
						}
						characterClips = null;
						System.GC.Collect ();
						// If the scene is still locked, the polling coroutine is stopped and
						// tracking ends in its locked form.
						if (mainController.GetSceneIsLocked (mCurSceneId)) {
								StopCoroutine ("waitSceneUnlock");
								pluginManager.EndCurSceneDurationFlurry (mCurSceneId, true);
						} else {
								Debug.LogWarning ("test end test end");
								pluginManager.EndCurSceneDurationFlurry (mCurSceneId, false);
						}
						dressAniPlaySignal.RemoveListener (PlayAni);

						// Scene value reset to 0 and both rotations cleared before the base class
						// unregisters.
						gameData.SetSceneValue (mSceneId, 0);
						mCharacterTrans.localEulerAngles = Vector3.zero;
						mSceneRootTrans.localEulerAngles = Vector3.zero;
						base.OnUnRegister ();
				}

				private void InitDressupCategories ()
				{
						createDressupCategorySignal.Dispatch (mSceneId);
				}

				private IEnumerator InitCharacter ()
				{
						// The character and its root transform come from the dress controller,
						// which keeps them across scenes.
						characterController = dressController.CreateMainCharacter (true);
						mCharacterTrans = dressController.mCharacterTrans;
						mRecordScale = mCharacterTrans.localScale;
						// Enlarged to ten times unit scale for this scene; the original scale is
						// recorded just above.
						mCharacterTrans.localScale = Vector3.one * 10f;
						mCharacterTrans.localPosition = new Vector3 (2.4f, 0, .89f);
						characterController.MakeCharacterFaceToCamera (mMainCamera.transform, null);
						// Drag and pinch move this root, not the character, starting from the
						// world origin.
						mSceneRootTrans = dressController.mCharacterRootTrans;
						mSceneRootTrans.position = Vector3.zero;

						// Reuses the existing Animation component or adds one, then registers each
						// clip under its own name.
						dressAnimation = mCharacterTrans.GetComponent<Animation> ();
						if (dressAnimation == null) {
								dressAnimation = mCharacterTrans.gameObject.AddComponent<Animation> ();
						}
                    
						foreach (var clip in characterClips) {
								dressAnimation.AddClip (clip, clip.name);
						}

						animationController = mCharacterTrans.gameObject.AddComponent<CCCharacterAnimation> ();
						animationController.SetAnimationData (new DressAnimationData ());
						animationController.PlayAnimation (gameData.CA_Basic_Standby, 0.1f);

						// Waits a frame at a time until every cloth piece is ready before showing
						// the background and releasing the delayed load.
						while (!characterController.IsAllClothReady) {
								yield return new WaitForEndOfFrame ();
						}
						mBgTextureTrans.SetParent (mSceneRootTrans);
						startPlayPose = true;
						delayLoadLevelSignal.Dispatch(false);

						// On first entry the scene is marked entered and the flow moves to
						// SecondStep, then the three dress-up scenes already entered are counted;
						// for example, with Dress just marked and Nail entered before, the count
						// is 2.
						if(recordStateModel.firstEnterScene(mSceneId)){
								recordStateModel.SetFirstEnteredScene(mSceneId,false);
								recordStateModel.flowStatus = FlowStatus.SecondStep;

								var diffDressUpEnter = 0;
								var checkSceneIds = new GameSceneId[]{GameSceneId.Dress,GameSceneId.Clinic,GameSceneId.Nail};
								foreach(var pId in checkSceneIds){ if(!recordStateModel.firstEnterScene(pId)){ diffDressUpEnter++; }}

								Debug.LogWarning("Flurry: Distinct_DressUp_Enter " + diffDressUpEnter);
								pluginManager.LogEvent("Distinct_DressUp_Enter","Count",diffDressUpEnter.ToString());
						}
				}

				/// <summary>
				/// Keeps the selected category for tap comparison and tweens the camera and scene
				/// root to that category's positions over one second.
				/// </summary>
				private void OnDressupItemsCreateEvent (CocoUICategoryData pTargetData)
				{
						if (characterController != null) {
								characterController.MakeCharacterFaceToCamera (mMainCamera.transform, null);
						}
						dressCategoryData = pTargetData;
						LeanTween.moveLocal (mMainCamera.gameObject, pTargetData.cameraPos, 1.0f).setEase (LeanTweenType.easeOutQuad);
						LeanTween.moveLocal (mSceneRootTrans.gameObject, pTargetData.characterPos, 1.0f).setEase (LeanTweenType.easeOutQuad);
				}

				/// <summary>
				/// Intersects the screen ray with the plane z = pZ; for example, a ray from z 37.25
				/// with direction z -1 meets z 0 at distance 37.25.
				/// </summary>
				private Vector3 GetWorldPos (Camera pCamera, Vector2 pScreenPos, float pZ)
				{
						var lRay = pCamera.ScreenPointToRay (pScreenPos);
						var lD = (pZ - lRay.origin.z) / lRay.direction.z;
						return lRay.GetPoint (lD);
				}

				private void ProcessTapGesture (TapGesture pTapGesture)
				{
						// Taps that land on the UI are ignored.
						if (mainController.IsUGUITouched)
								return;
                    
						// Skinned meshes are baked into mesh colliders while the character is at
						// unit scale, then the scale is restored.
						var originScale = mCharacterTrans.localScale;
						mCharacterTrans.localScale = Vector3.one;
						// Only colliders added here are listed for removal; colliders already
						// present keep the newly baked mesh.
						var bakedMeshColliders = new List<MeshCollider> ();
						foreach (var skinName in dressController.mCurCharacterController.GetDressupSkinedMeshRendersDic) {
								var skins = skinName.Value;
								foreach (var skin in skins) {
										if (skin == null)
												continue;
										var skinMeshCollider = skin.gameObject.GetComponent<MeshCollider> ();
										if (skinMeshCollider == null) {
												skinMeshCollider = skin.gameObject.AddComponent<MeshCollider> ();
												bakedMeshColliders.Add (skinMeshCollider);
										}
										// The previously baked mesh is destroyed before a new one
										// replaces it.
										var mesh = skinMeshCollider.sharedMesh;
										if (mesh != null) {
												Destroy (mesh);
										}
										mesh = new Mesh ();
										skin.BakeMesh (mesh);
										mesh.name = skin.sharedMesh.name;
										skinMeshCollider.sharedMesh = mesh;
								}
						}
						mCharacterTrans.localScale = originScale;
						// The body capsule is disabled during the raycast so the ray can reach the
						// clothing colliders, then its earlier state is restored.
						var characterCapsuleCollider = mCharacterTrans.GetComponent<CapsuleCollider> ();
						var capsuleWasEnabled = characterCapsuleCollider.enabled;
						characterCapsuleCollider.enabled = false;
						var ray = mMainCamera.ScreenPointToRay (pTapGesture.Position);
						RaycastHit hit;
						GameObject obj = null;
						if (Physics.Raycast (ray, out hit, 10000, mMainCamera.cullingMask)) {
								obj = hit.transform.gameObject;
						}
						characterCapsuleCollider.enabled = capsuleWasEnabled;
						
						if (obj != null) {
								Debug.LogWarning ("Tapped Object : " + obj.name);
						} else {
								Debug.LogWarning ("null !");
						}
						// Temporary colliders and their baked meshes are destroyed once the hit is
						// known.
						foreach (var skinMesh in bakedMeshColliders) {
								Destroy (skinMesh.sharedMesh);
								Destroy (skinMesh);
						}
						// The first category whose lowercased name appears in the hit object's
						// name is taken, so "Hair" matches "hair_01" but not "Hair_01"; items are
						// requested only when it differs from the current category.
						if (obj != null) {
								var bigCategoryData = gameData.SceneUIBigCategoryGroup;
								CocoUICategoryData categoryData = null;
								foreach (var data in bigCategoryData) {
										Debug.LogWarning (data.categoryName);
										var name = data.categoryName.ToLower ();
										if (obj.name.Contains (name)) {
												categoryData = data;
												break;
										}
								}
								if (categoryData != null && categoryData.categoryName != dressCategoryData.categoryName) {
										createDressupItemsSignal.Dispatch (categoryData);
								}
						}
				}

				private void ProcessDragGesture (DragGesture pDragGesture)
				{
						switch (pDragGesture.Phase) {
						case ContinuousGesturePhase.Started: {
										// The UI state is latched at drag start; the raycast here
										// uses no layer mask.
										isUGUITouched = mainController.IsUGUITouched;

										var ray = Camera.main.ScreenPointToRay (pDragGesture.Position);
										RaycastHit hit;
										if (Physics.Raycast (ray, out hit)) {
												Debug.Log (hit.transform.name);
												if (hit.transform.name == "MainCharacter") {
														isOperateCharacter = true;
														if (gameData.dressCanDrag) {
																// For example, a first delta of (5, 2) rotates and
																// (1, 4) moves.
																mIsDragRotating = Mathf.Abs (pDragGesture.DeltaMove.x) > Mathf.Abs (pDragGesture.DeltaMove.y);
																if (!mIsDragRotating) {
																		mHitPointPos = GetWorldPos (mMainCamera, pDragGesture.Position, mCharacterTrans.position.z);
																		mHitPointPos.x = mCharacterTrans.position.x;
																		mHitPointOffset = mHitPointPos - mCharacterTrans.position;

																		// Limits grow with zoom: at the far position lZRange
																		// is 0, so y is held at 0; at the near position the
																		// ratio is 1, allowing y from -0.8 to 6.
																		float lZRange = mCameraFarPos.z - mMainCamera.transform.localPosition.z;
																		mYLimitUp = Mathf.Abs (lZRange) / Mathf.Abs (mCameraPosOffSet) * 0.8f; 
																		mYLimitDown = Mathf.Abs (lZRange) / Mathf.Abs (mCameraPosOffSet) * 6f;
																}
														}
												}
										}
								}
								break;
						case ContinuousGesturePhase.Updated:
								if (!isUGUITouched && gameData.dressCanDrag && isOperateCharacter) {
										if (mIsDragRotating) {
												// Spins the character about its vertical axis by
												// half the horizontal delta, negated.
												mCharacterTrans.Rotate (0, -pDragGesture.DeltaMove.x * 0.5f, 0);
										} else {
												// The root follows the finger minus the grab offset,
												// keeping its x, clamping y to the limits and
												// forcing z to 0.
												Vector3 lWorld = GetWorldPos (mMainCamera, pDragGesture.Position, mHitPointPos.z) - mHitPointOffset;
												lWorld.x = mSceneRootTrans.position.x;
												lWorld.y = Mathf.Clamp (lWorld.y, -mYLimitUp, mYLimitDown);
												lWorld.z = 0;
												mSceneRootTrans.position = lWorld;
										}
								}
								break;
						case ContinuousGesturePhase.Completed:
								// Completed clears both flags; Cancelled leaves them as they are.
								isUGUITouched = false;
								isOperateCharacter = false;
								break;
						case ContinuousGesturePhase.Cancelled:
								break;
						case ContinuousGesturePhase.None:
								break;
						}
				}

				private void ProcessPinchGesture (PinchGesture pPinchGesture)
				{
						switch (pPinchGesture.Phase) {
						case ContinuousGesturePhase.Started:
								isUGUITouched = mainController.IsUGUITouched;
								break;
						case ContinuousGesturePhase.Updated:
								if (!isUGUITouched) {
										Vector3 lCameraPos = mMainCamera.transform.localPosition;
										// A positive delta moves the camera toward the near end;
										// for example, delta 10 at 0.02 s moves it 0.16 along the
										// normalized (-0.089, 0, 0.996), then x and z are clamped
										// to the segment's range.
										lCameraPos -= mCameraMoveDir.normalized * pPinchGesture.Delta * Time.deltaTime * 0.8f;
										lCameraPos.x = Mathf.Clamp (lCameraPos.x, -1.44f, 0);
										lCameraPos.z = Mathf.Clamp (lCameraPos.z, 21.2f, 37.25f);
										mMainCamera.transform.localPosition = lCameraPos;

										// Pinching out also pulls the scene root toward the origin
										// by a lerp fraction of -delta × dt × 1.7, for example
										// 0.34 for delta -10 at 0.02 s.
										if (pPinchGesture.Delta < 0) {
												mSceneRootTrans.localPosition = Vector3.Lerp (mSceneRootTrans.localPosition, Vector3.zero, -pPinchGesture.Delta * Time.deltaTime * 1.7f);
										}
								}
								break;
						case ContinuousGesturePhase.Completed:
								isUGUITouched = false;
								break;
						case ContinuousGesturePhase.Cancelled:
								break;
						case ContinuousGesturePhase.None:
								break;
						}
				}

				/// <summary>
				/// Target of the dress animation signal.
				/// </summary>
				public void PlayAni (string currentCategory)
				{
						this.PlayDressAni (currentCategory);
				}

				/// <summary>
				/// Last category that started a reaction; it matches the category OnRegister sets
				/// on the dress controller.
				/// </summary>
				string lastCategory = "Dressup_Dress";

				private void PlayDressAni (string currentCategory)
				{
						// While either of the two named clips is playing, a repeat of the same
						// category is ignored; otherwise a roll of 0 to 9 picks standby 50%,
						// unsatisfied 20%, satisfied 30%.
						if (dressAnimation.IsPlaying ("cloth_manyi") || dressAnimation.IsPlaying ("cloth_bumanyi")) {
								if (currentCategory == lastCategory) {
										return;
								}
						}
						lastCategory = currentCategory;
						int i = UnityEngine.Random.Range (0, 10);
						switch (i) {
						case 0:
						case 1:
						case 2:
						case 3:
						case 4:
								animationController.PlayAnimation (gameData.CA_Basic_Standby, 0.1f);
								break;
						case 5:
						case 6:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Unsatisfied, 0.1f);
								break;
						case 7:
						case 8:
						case 9:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Satisfied, 0.1f);
								break;
						}
				}

				private void PlayTopDressAni ()
				{
						// Roll of 0 to 9: top pose 40%, satisfied 30%, unsatisfied 30%.
						int i = UnityEngine.Random.Range (0, 10);
						switch (i) {
						case 0:
						case 1:
						case 2:
						case 3:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Top, 0.1f);
								break;
						case 4:
						case 5:
						case 6:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Satisfied, 0.1f);
								break;
						case 7:
						case 8:
						case 9:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Unsatisfied, 0.1f);
								break;
						}
				}

				private void PlayDressAni ()
				{
						// Same 40/30/30 split as the top version, with the dress pose.
						int i = UnityEngine.Random.Range (0, 10);
						switch (i) {
						case 0:
						case 1:
						case 2:
						case 3:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Dress, 0.1f);
								break;
						case 4:
						case 5:
						case 6:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Satisfied, 0.1f);
								break;
						case 7:
						case 8:
						case 9:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Unsatisfied, 0.1f);
								break;
						}
				}

				private void PlayBottomDressAni()
				{
						// Same 40/30/30 split, with the bottom pose.
						int i = UnityEngine.Random.Range (0, 10);
						switch (i) {
						case 0:
						case 1:
						case 2:
						case 3:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Bottom, 0.1f);
								break;
						case 4:
						case 5:
						case 6:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Satisfied, 0.1f);
								break;
						case 7:
						case 8:
						case 9:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Unsatisfied, 0.1f);
								break;
						}
				}

				private void PlayHairAni ()
				{
						// Same 40/30/30 split, with the hair pose.
						int i = UnityEngine.Random.Range (0, 10);
						switch (i) {
						case 0:
						case 1:
						case 2:
						case 3:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Hair, 0.1f);
								break;
						case 4:
						case 5:
						case 6:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Satisfied, 0.1f);
								break;
						case 7:
						case 8:
						case 9:
								animationController.PlayAnimation (gameData.CA_Dressup_Girl_Unsatisfied, 0.1f);
								break;
						}
				}

				private void DressupTimeAdd(){
						// Counts each gift gold move finish while this scene is registered.
						recordStateModel.dressSceneTimes++;
				}

				private IEnumerator TakeCharacterAvatarImage ()
				{
						// Character faces forward in standby, and a frame passes so the pose
						// applies before capture.
						mCharacterTrans.localEulerAngles = Vector3.zero;
						animationController.PlayAnimation (gameData.CA_Basic_Standby, 0.1f);
						yield return new WaitForEndOfFrame ();
						// The avatar camera is parented to the character at a fixed local pose, so
						// framing follows the character's transform.
						avatarCamera.gameObject.SetActive (true);
						avatarCamera.transform.SetParent (mCharacterTrans);
						avatarCamera.transform.localPosition = new Vector3 (-0.015f, 1.51f, 0.56f);
						avatarCamera.transform.localEulerAngles = new Vector3 (3, -180, 0);
						yield return new WaitForEndOfFrame ();
						// Capture and mask pixels are paired by index, so the mask is read in the
						// same 512×512 layout; capture pixels where the mask alpha is 0 become
						// transparent.
						var tex = pluginManager.TakeCameraScreenCapture (avatarCamera, 512, 512);
						Color[] colors = tex.GetPixels ();
						var maskTex = Resources.Load ("brush/AvatarMask", typeof(Texture)) as Texture2D;
						Color[] maskColors = maskTex.GetPixels ();
						Texture2D newTex = new Texture2D (512, 512, TextureFormat.ARGB32, false);
						for (int i = 0; i < colors.Length; i++) {
								
								if (maskColors [i].a == 0) {
										colors [i].a = 0;
								}
						}
						newTex.SetPixels (colors);
						newTex.Apply ();
						// Image and cloth record are both saved before the scene end is released.
						pluginManager.SaveTextureToPersistentDataPath (newTex, pluginManager.characterAvatarImagePath);
						dressController.SaveMainCharacterClothRecord ();
						// Releases the hold that ProcessLoadLevelEvent set, letting the scene
						// change continue.
						mainController.DelaySceneEndSignal = false;
						yield return new WaitForEndOfFrame ();
						// The camera is destroyed after a frame, so the capture can run only once
						// per scene instance.
						Destroy (avatarCamera.gameObject);
				}

            public Camera avatarCamera;
            private bool isEndHomeScene;
            private void ProcessLoadLevelEvent(GameSceneId pSceneID)
            {
                // Only the first load event starts the capture; later ones return at once.
                if (isEndHomeScene)
                    return;
                isEndHomeScene = true;
                // Holds the load command's scene switch until the picture and the record are saved.
                mainController.DelaySceneEndSignal = true;
                StartCoroutine(TakeCharacterAvatarImage());
            }
		}
}
