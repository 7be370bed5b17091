/*
 * Runs the clinic scene: it spawns a separate dressed character, hides the main character while
 * the scene is registered, and plays a character animation for each treatment item reported
 * through ClinicPlayAniSignal. OnRegister builds the per-item lookup tables, hooks the signals and
 * starts the idle loop, and OnUnRegister unhooks them, resets clinic data and restores the main
 * character. PlayAni blocks dragging, then PlayCharaterAni sets Animator bools and polls the base
 * layer until the target state is entered and left. PlayAniFinish then records the item, unblocks
 * dragging and dispatches stars. Once eight items have been counted, the Win state plays instead
 * of the idle loop. The coroutines share animatorInfo and start and stop each other by string
 * name, while Update starts a mapped sound when an animation state begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	public class GameClinicSceneManager : GameView
	{
		[Inject]
		public GamePlayerDressController dressController { get; set; }
		[Inject]
		public GameData gameData{get;set;}
		[Inject]
		public IsClinicCanDragSignal mIsCanDragSignal {get;set;}
		[Inject]
		public ClinicPlayAniSignal mClinicPlayAniSignal {get;set;}
		[Inject]
		public GenerateStarSingal mGenerateStarSingal {get;set;}
		[Inject]
		public PlayStandLoopSignal mPlayStandLoopSignal {get;set;}
		[Inject]
		public StopPlayStandLoopSignal mStopPlayStandLoopSignal {get;set;}
		[Inject]
		public PlaySparyAnimSingal mPlaySparyAnimSingal {get;set;}
		[Inject]
		public GameMakeupController makeupController{get;set;}
		[Inject]
		public ClinicItemUpDownStateSignal mClinicItemUpDownStateSignal{ get; set; }

		[Inject]
		public GameMainController gameMainController {get;set;}
		[Inject]
		public GamePluginManager pluginManager {get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}
		/// <summary>
		/// Scene key for the lock check and for starting and ending duration tracking, so both ends
		/// report the same scene.
		/// </summary>
		private GameSceneId mCurSceneId = GameSceneId.Clinic;

		public Animation CupAnim;
		public Animation IceBagAnim;
		public Animation TowelAnim;
		public Animation PillAnim;

		/// <summary>
		/// Set by PlayAni and cleared by PlayAniFinish; while true, further PlayAni calls are
		/// ignored.
		/// </summary>
		private bool isPlaying = false;
		/// <summary>
		/// Item id to the full Animator state path polled with IsName; Corron and Spray both map to
		/// the Spray state.
		/// </summary>
		private Dictionary<GameClinicItemId, string> mCharacterClinicAniNames;
		/// <summary>
		/// Item id to the Animator bool that triggers that state; Corron and Spray share IsSpray.
		/// </summary>
		private Dictionary<GameClinicItemId, string> mCharacterClinicStateNames;
		/// <summary>
		/// Shared by PlayCharaterAni, PlaySprayAnima and PlayIdleAnima, which each overwrite it
		/// while polling, so its length reflects whichever coroutine sampled last.
		/// </summary>
		private AnimatorStateInfo animatorInfo;
		private Animator charaterAnimator;
		public RuntimeAnimatorController targetAnimatorController;
		private Transform mCharacterTrans;
		private GameCharacterController characterController;
		/// <summary>
		/// Main character's activeSelf, saved in OnRegister so OnUnRegister can restore it after
		/// hiding the character.
		/// </summary>
		private bool characterActiveStatus = false;

		public Material faceMaterial;
		public Material headMaterial;
		public ParticleSystem IceBagPar;

		private AudioSource audioSource;
		private Dictionary<string, string> dicCharacterAnimAudio;
		private string mCurAnimName = string.Empty;

		/// <summary>
		/// Counts accepted PlayAni calls, not distinct items; reaching GameGenerateItemValue.Count
		/// (8) selects the win branch.
		/// </summary>
		private int itemCompleteCount;

		protected override void Start ()
		{
			base.Start ();
			// Setup runs as a coroutine because it must wait across frames for the cloth assets to
			// become ready.
			StartCoroutine(InitCharacter());
		}

		private IEnumerator InitCharacter()
		{
			characterController = dressController.CreateNewCharaterTrans ("Stooge_0",DressPersonType.coco,0);
			// Makes the new character the dress controller's current one; OnUnRegister points it
			// back to mCharacterController.
			dressController.mCurCharacterController = characterController;
			mCharacterTrans = characterController.transform;
			characterController.RequestNewClothByDesign ("model_basic_001_body_001",false);
			characterController.RequestNewClothByDesign ("model_basic_001_head_001",false);
			characterController.RequestNewClothByDesign ("model_makeup_001_eyecolor_001",false);
			characterController.RequestNewClothByDesign ("model_makeup_001_eyebrow_001",false);
			characterController.RequestNewClothByDesign ("model_makeup_001_eyelash_001",false);
			characterController.RequestNewClothByDesign ("model_basic_001_eyeshadow_001",false);
			characterController.RequestNewClothByDesign ("towel_hospitalgown_item",false);
			// hairId is copied from the main character in OnRegister; when it is empty, a default
			// hair item is used.
			if (hairId != string.Empty)
			{
				characterController.RequestNewClothByDesign (hairId,false);
			}
			else
			{
				characterController.RequestNewClothByDesign ("hairsalon_hair_item_002_1", false);
			}

			mCharacterTrans.localPosition = Vector3.zero;
			charaterAnimator = mCharacterTrans.GetComponent<Animator> ();
			charaterAnimator.runtimeAnimatorController = targetAnimatorController;

			// Polls once per frame; the material step below reads the loaded head renderers.
			while (!characterController.IsAllClothReady) 
			{
				yield return new WaitForEndOfFrame ();
			}

			if (faceMaterial != null  && headMaterial != null)
			{
				var tempCocoAssetData = characterController.GetDressupStatusRef(AssetCategoryType.Basic_Head);

				// Grows the head's material array by two: with 1 existing material the new array
				// has 3, with slot 0 copied, the face at index 1 and the head at index 2.
				Material [] tempMaterials = new Material[tempCocoAssetData.targetMats.Length+2];

				for (int i = 0; i < tempCocoAssetData.targetMats.Length; i++) 
				{
					tempMaterials[i] = tempCocoAssetData.targetMats[i];
				}
					
				// Reset to opaque white so MaterialColorFade starts from alpha 1 even if an
				// earlier fade left the material at 0 or below.
				headMaterial.SetColor("_Color",new Color(1,1,1,1));
				faceMaterial.SetColor("_Color",new Color(1,1,1,1));

				tempMaterials[tempMaterials.Length - 1] = headMaterial;
				tempMaterials[tempMaterials.Length - 2] = faceMaterial;

				tempCocoAssetData.targetMats = tempMaterials;
				// Only the first skinned mesh renderer of the head receives the extended array.
				tempCocoAssetData.targetSMRs[0].materials = tempMaterials;
			}

			// Reuses an existing AudioSource or adds one; because it is assigned last, a non-null
			// audioSource also means charaterAnimator is set, which PlayAnimAudio relies on.
			audioSource = GetComponent<AudioSource> () != null ? GetComponent<AudioSource> () : gameObject.AddComponent<AudioSource> ();
			audioSource.playOnAwake = false;
			audioSource.spread = 0.0f;
		}
	
		/// <summary>
		/// Swaps the scene music and subscribes the four signals. It then starts duration tracking
		/// flagged by whether the scene is locked, saves the main character's hair and active
		/// state, hides that character and starts the idle loop.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister ();
			soundManager.StopSoundLayer (SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
 
			mClinicPlayAniSignal.AddListener (PlayAni);
			mPlayStandLoopSignal.AddListener (PlayStandLoop);
			mStopPlayStandLoopSignal.AddListener (StopPlayStandLoop);
			mPlaySparyAnimSingal.AddListener (StartPlaySprayAnima);


			InitData ();

			if(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
				// Started by name so OnUnRegister can stop it by name; it only yields until the
				// scene unlocks.
				StartCoroutine ("waitSceneUnlock");
			}
			else
			{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
			}
			
			if(dressController.mCharacterTrans != null)
			{
				CocoAssetData tempData = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.HairSalon_Hair);
				// Saved for InitCharacter so the clinic character wears the main character's hair.
				hairId = tempData.targetAssetId;
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				dressController.mCharacterTrans.gameObject.SetActive (false);
			}
			StartCoroutine("PlayIdleAnima");
		}

		IEnumerator waitSceneUnlock()
		{
			while(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				yield return new WaitForEndOfFrame();
			}
		}
		protected override void OnUnRegister ()
		{
			// The locked flag is read again here, so it reflects the lock state at unregister time
			// rather than the one used at start.
			if(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				StopCoroutine("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
			}
			else
			{
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
			}
			mClinicPlayAniSignal.RemoveListener (PlayAni);
			gameData.InitClinicData ();
			gameData.SetSceneValue (GameSceneId.Clinic, 0);
			mPlayStandLoopSignal.RemoveListener (PlayStandLoop);
			mStopPlayStandLoopSignal.RemoveListener (StopPlayStandLoop);
			mPlaySparyAnimSingal.RemoveListener (StartPlaySprayAnima);
			makeupController.Clean ();
			if(charaterAnimator != null)
			{
				charaterAnimator.runtimeAnimatorController = null;
			}
			targetAnimatorController = null;
			// Restores the main character as current before the clinic character is removed by its
			// name.
			dressController.mCurCharacterController = dressController.mCharacterController;
			dressController.RemoveCharacterController (characterController.selfCharacterName);
			if (dressController.mCharacterTrans != null) 
			{
				dressController.mCharacterTrans.gameObject.SetActive (characterActiveStatus);
			}

			base.OnUnRegister ();
		}

		/// <summary>
		/// Called every frame from Update; plays the sound mapped to the current layer-0 clip only
		/// at the start of a state, and stops audio when the main layer is muted or the clip has no
		/// mapped or loadable sound.
		/// </summary>
		private void PlayAnimAudio()
		{
			if (audioSource == null) 
			{
				return;
			}

			if (soundManager.IsLayerMuted(SoundLayer.Main))
			{
				audioSource.Stop();
				return;
			}

			AnimatorClipInfo [] tempClips = charaterAnimator.GetCurrentAnimatorClipInfo (0);
				
			if (tempClips.Length == 0) 
			{
				return;
			}

			// normalizedTime stays near 0 only in a state's first frame: a 2-second clip at 60 fps
			// is already at about 0.0083 after one frame, so the sound starts once per state entry
			// instead of every frame.
			if (charaterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.001f )
			{
				return;
			}

			mCurAnimName = tempClips [0].clip.name;
			string tempAudioName = GetCharacterAnimAudio (mCurAnimName);
			if (string.IsNullOrEmpty(tempAudioName)) 
			{
				audioSource.Stop ();
				return;
			}

			// Loaded from Resources at Sounds/<name> each time a mapped state starts.
			AudioClip clip = Resources.Load ("Sounds/" + tempAudioName, typeof(AudioClip)) as AudioClip;
			if (clip == null) 
			{
				audioSource.Stop ();
				return;
			} 

			audioSource.clip = clip;
			audioSource.Play ();
		}

		void Update()
		{
			PlayAnimAudio ();
		}

		/// <summary>
		/// Returns empty for unmapped clip names; depends on InitData having created
		/// dicCharacterAnimAudio.
		/// </summary>
		public string GetCharacterAnimAudio (string pTargetAnimName)
		{
			if (!dicCharacterAnimAudio.ContainsKey (pTargetAnimName))
				return string.Empty;
			return dicCharacterAnimAudio [pTargetAnimName];
		}

		/// <summary>
		/// Per-item star count and value passed to GenerateStarSingal; GameGenerateItemValue.Count
		/// also serves as the total item count for the win check.
		/// </summary>
		private Dictionary<GameClinicItemId, int> GameGenerateItemCount = new Dictionary<GameClinicItemId, int>();
		private Dictionary<GameClinicItemId, int> GameGenerateItemValue = new Dictionary<GameClinicItemId, int>();

		private string hairId = string.Empty;

		/// <summary>
		/// Fills the tables for all eight clinic items; Dictionary.Add throws on duplicate keys, so
		/// this can run only once per instance.
		/// </summary>
		private void InitData()
		{
			itemCompleteCount = 0;
			GameGenerateItemCount.Add (GameClinicItemId.Corron, 5);
			GameGenerateItemCount.Add (GameClinicItemId.IceBag, 5);
			GameGenerateItemCount.Add (GameClinicItemId.Injector, 5);
			GameGenerateItemCount.Add (GameClinicItemId.Pill, 5);
			GameGenerateItemCount.Add (GameClinicItemId.Spray, 5);
			GameGenerateItemCount.Add (GameClinicItemId.Stethoscope, 5);
			GameGenerateItemCount.Add (GameClinicItemId.Termomete, 5);
			GameGenerateItemCount.Add (GameClinicItemId.Perspective, 5);

  
			GameGenerateItemValue.Add (GameClinicItemId.Corron, 13);
			GameGenerateItemValue.Add (GameClinicItemId.IceBag, 13);
			GameGenerateItemValue.Add (GameClinicItemId.Injector, 13);
			GameGenerateItemValue.Add (GameClinicItemId.Pill, 13);
			GameGenerateItemValue.Add (GameClinicItemId.Spray, 13);
			GameGenerateItemValue.Add (GameClinicItemId.Stethoscope, 13);
			GameGenerateItemValue.Add (GameClinicItemId.Termomete, 13);
			GameGenerateItemValue.Add (GameClinicItemId.Perspective, 13);

			mCharacterClinicAniNames = new Dictionary<GameClinicItemId, string>();
			mCharacterClinicAniNames.Add (GameClinicItemId.Corron, "Base Layer.Spray");
			mCharacterClinicAniNames.Add (GameClinicItemId.IceBag, "Base Layer.IceBag");
			mCharacterClinicAniNames.Add (GameClinicItemId.Injector, "Base Layer.Injection");
			mCharacterClinicAniNames.Add (GameClinicItemId.Pill, "Base Layer.Pill");
			mCharacterClinicAniNames.Add (GameClinicItemId.Spray, "Base Layer.Spray");
			mCharacterClinicAniNames.Add (GameClinicItemId.Stethoscope, "Base Layer.Stethoscope");
			mCharacterClinicAniNames.Add (GameClinicItemId.Termomete, "Base Layer.Thermometer");
			mCharacterClinicAniNames.Add (GameClinicItemId.Perspective, "Base Layer.Smile");

			mCharacterClinicStateNames = new Dictionary<GameClinicItemId, string>();
			mCharacterClinicStateNames.Add (GameClinicItemId.Corron, "IsSpray");
			mCharacterClinicStateNames.Add (GameClinicItemId.IceBag, "IsIceBag");
			mCharacterClinicStateNames.Add (GameClinicItemId.Injector, "IsInjection");
			mCharacterClinicStateNames.Add (GameClinicItemId.Pill, "IsEatPill");
			mCharacterClinicStateNames.Add (GameClinicItemId.Spray, "IsSpray");
			mCharacterClinicStateNames.Add (GameClinicItemId.Stethoscope, "IsStethoscope");
			mCharacterClinicStateNames.Add (GameClinicItemId.Termomete, "IsThermometer");
			mCharacterClinicStateNames.Add (GameClinicItemId.Perspective, "IsSmile");


			ItemCompleteState.Add (GameClinicItemId.Corron,false);
			ItemCompleteState.Add (GameClinicItemId.IceBag,false);
			ItemCompleteState.Add (GameClinicItemId.Injector,false);
			ItemCompleteState.Add (GameClinicItemId.Pill,false);
			ItemCompleteState.Add (GameClinicItemId.Spray,false);
			ItemCompleteState.Add (GameClinicItemId.Stethoscope,false);
			ItemCompleteState.Add (GameClinicItemId.Termomete,false);
			ItemCompleteState.Add (GameClinicItemId.Perspective,false);

			// Maps Animator clip names to sound resource names under Sounds/; only these four
			// clips have audio.
			dicCharacterAnimAudio = new Dictionary<string, string>();
			dicCharacterAnimAudio.Add ("Clinic_fubingdai", "2.10");
			dicCharacterAnimAudio.Add ("Clinic_daiji02", "2.15");
			dicCharacterAnimAudio.Add ("Clinic_dazhen", "2.16");
			dicCharacterAnimAudio.Add ("Clinic_shengli", "2.17");
		}

		private string idleStateName = "IsLook";
		private string idleAnimName = "Base Layer.Stand_Look";

		/// <summary>
		/// Alpha lost per second in MaterialColorFade; at 0.5, a fade from 1 to 0 takes about 2
		/// seconds.
		/// </summary>
		private float fadeSpeed = 0.5f;

		/// <summary>
		/// Per-item completion flags that PlayAniFinish reads to decide when to move an item group
		/// up or down.
		/// </summary>
		public Dictionary<GameClinicItemId,bool> ItemCompleteState = new Dictionary<GameClinicItemId, bool>();

		public void PlayAni(GameClinicItemId itemid)
		{
			if (isPlaying)
			{
				return;
			}
			itemCompleteCount ++;
			isPlaying = true;
			mIsCanDragSignal.Dispatch (false);
			// Stopping by name only affects coroutines started by name, which is why
			// PlayCharaterAni is started with a string.
			StopCoroutine ("PlayCharaterAni");
			charaterAnimator.SetBool ("IsPlayAin", false);
			StartCoroutine ("PlayCharaterAni",itemid);
		}

		private IEnumerator PlayCharaterAni(GameClinicItemId itemid)
		{
			// Perspective, Spray and Corron skip a treatment animation and finish at once,
			// followed by a smile or the win; the other items play their own state first.
			if (itemid != GameClinicItemId.Perspective && itemid != GameClinicItemId.Spray && itemid != GameClinicItemId.Corron)
			{
				switch (itemid) 
				{
				case GameClinicItemId.Injector:
					break;
				case GameClinicItemId.Stethoscope:
					yield return new WaitForSeconds(1);
					break;
				case GameClinicItemId.Pill:
					CupAnim.Play ();
					PillAnim.Play ();
					TowelAnim.Play("prop_maojin_chiyao");
					break;
				case GameClinicItemId.IceBag:
					IceBagAnim.Play ();

					// Fades the head overlay and shows the ice bag particles partway through the
					// fade.
					StartCoroutine ("MaterialColorFade", headMaterial);
					break;
				}

				// Idle is stopped so it cannot change IsPlayAin or IsLook while the item state
				// runs.
				StopCoroutine("PlayIdleAnima");
				string stateName = mCharacterClinicStateNames[itemid];
				string animatorInfoName = mCharacterClinicAniNames[itemid];
				charaterAnimator.SetBool("IsPlayAin",true);

				charaterAnimator.SetBool(stateName,true);
				animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
				// The bools stay true until the state is entered so the transition is taken, then
				// they are cleared so it does not fire again.
				while (!animatorInfo.IsName(animatorInfoName)) 
				{
					animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
					yield return new WaitForEndOfFrame();
				}
				charaterAnimator.SetBool(stateName,false);
				charaterAnimator.SetBool("IsPlayAin",false);

				while (animatorInfo.IsName(animatorInfoName)) 
				{
					animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
					yield return new WaitForEndOfFrame();
				}
				yield return new WaitForEndOfFrame();

				// Completion is recorded only after the item state has been left, so dragging
				// stays blocked for the whole animation.
				PlayAniFinish (itemid);
				// With all 8 items counted, the Win state plays and the idle loop is not
				// restarted.
				if (itemCompleteCount == GameGenerateItemValue.Count) 
				{
					charaterAnimator.SetBool("IsWin",true);

					while (!animatorInfo.IsName("Win")) 
					{
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
						yield return new WaitForEndOfFrame();
					}

					TowelAnim.Play ("prop_maojin_shengli");
					charaterAnimator.SetBool("IsWin",false);
					yield return new WaitForSeconds(animatorInfo.length);

				}
				else
				{

					// animatorInfo now holds the state entered after the item state, so this waits
					// one length of that state before re-enabling IsPlayAin.
					yield return new WaitForSeconds(animatorInfo.length);
					if(charaterAnimator.GetBool("IsPlayAin") == false)
					{
						charaterAnimator.SetBool("IsPlayAin",true);
					}
				}

				if (itemCompleteCount != GameGenerateItemValue.Count)
				{
					StartCoroutine("PlayIdleAnima");
				}
			}
			else
			{
				// PlayAniFinish runs before the smile, so dragging is re-enabled, and a new
				// PlayAni call during the smile stops this coroutine.
				PlayAniFinish (itemid);
				StopCoroutine("PlayIdleAnima");
				if (itemCompleteCount == GameGenerateItemValue.Count) 
				{
					charaterAnimator.SetBool("IsWin",true);

					while (!animatorInfo.IsName("Win")) 
					{
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
						yield return new WaitForEndOfFrame();
					}
					TowelAnim.Play ("prop_maojin_shengli");
					charaterAnimator.SetBool("IsWin",false);
					yield return new WaitForSeconds(animatorInfo.length);

				}
				else
				{
					charaterAnimator.SetBool("IsPlayAin",false);

					// Uses the same enter-then-clear pattern as the item branch, then waits one
					// Smile length and restores IsPlayAin.
					charaterAnimator.SetBool("IsSmile",true);
					animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
					while (!animatorInfo.IsName("Base Layer.Smile")) 
					{
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
						yield return new WaitForEndOfFrame();
					}
					charaterAnimator.SetBool("IsSmile",false);
					yield return new WaitForSeconds(animatorInfo.length);
					charaterAnimator.SetBool("IsPlayAin",true);
				}

				if (itemCompleteCount != GameGenerateItemValue.Count)
				{
					StartCoroutine("PlayIdleAnima");
				}
			}
		}

		/// <summary>
		/// Marks the item done, may move one item group, unblocks dragging, dispatches 5 stars of
		/// value 13 and starts the face fade after an injection.
		/// </summary>
		private void PlayAniFinish(GameClinicItemId itemid)
		{
			ItemCompleteState [itemid] = true;

			// Once Corron, IceBag, Spray and Perspective are all done and fewer than 8 items are
			// counted, Down is dispatched; it repeats on each later finish, at counts 4 through 7
			// for example.
			if (itemCompleteCount < ItemCompleteState.Count && 
				ItemCompleteState [GameClinicItemId.Corron] && 
				ItemCompleteState [GameClinicItemId.IceBag] &&
				ItemCompleteState [GameClinicItemId.Spray] &&
				ItemCompleteState [GameClinicItemId.Perspective]) 
			{
				mClinicItemUpDownStateSignal.Dispatch (MoveType.Down);
			}

			// Same rule for Injector, Termomete, Pill and Stethoscope, dispatching Up; when both
			// groups are done the count is at least 8, so neither fires.
			if (itemCompleteCount < ItemCompleteState.Count && 
				ItemCompleteState [GameClinicItemId.Injector] && 
				ItemCompleteState [GameClinicItemId.Termomete] &&
				ItemCompleteState [GameClinicItemId.Pill] &&
				ItemCompleteState [GameClinicItemId.Stethoscope]) 
			{
				mClinicItemUpDownStateSignal.Dispatch (MoveType.Up);
			}

			isPlaying = false;
			mIsCanDragSignal.Dispatch (true);
			mGenerateStarSingal.Dispatch (GameGenerateItemCount[itemid],GameGenerateItemValue[itemid]);
			if (itemid == GameClinicItemId.Injector)
			{
				StartCoroutine("MaterialColorFade", faceMaterial);
			}
		}


		/// <summary>
		/// Lowers the alpha each frame until it reaches 0 or below and forces RGB to white; the
		/// particle steps run only if the material's name contains "head".
		/// </summary>
		private IEnumerator MaterialColorFade(Material  mat)
		{

			if (mat.name.ToLower().Contains ("head"))
			{
				// The head fade waits 1.5 seconds, turns on IceBagPar, and destroys it once the
				// alpha reaches 0.
				yield return new WaitForSeconds (1.5f);
				IceBagPar.gameObject.SetActive (true);
			}

			while (mat.GetColor ("_Color").a > 0)
			{
				// Each frame removes deltaTime times fadeSpeed, about 0.0083 alpha at 60 fps.
				mat.SetColor("_Color",new Color(1,1,1,mat.GetColor ("_Color").a - Time.deltaTime * fadeSpeed));
				yield return new WaitForEndOfFrame ();
			}

			if (mat.name.ToLower().Contains ("head") && IceBagPar != null)
			{
				Destroy(IceBagPar.gameObject);
			}
		}

		/// <summary>
		/// The flag makes a running or newly started PlayIdleAnima exit, and the bools keep the
		/// character out of the Look state.
		/// </summary>
		private void PlayStandLoop()
		{
			isPlaingIdle = true;
			StopCoroutine ("PlayIdleAnima");
			charaterAnimator.SetBool ("IsPlayAin", true);
			charaterAnimator.SetBool (idleStateName, false);
		}

		/// <summary>
		/// Clears the flag and restarts the idle loop with a fresh 2 to 5 second delay.
		/// </summary>
		private void StopPlayStandLoop()
		{
			isPlaingIdle = false;
			StartCoroutine ("PlayIdleAnima");
		}

		/// <summary>
		/// Clears IsSpray at once and restarts PlaySprayAnima so repeated sprays trigger the state
		/// again.
		/// </summary>
		private void StartPlaySprayAnima()
		{
			charaterAnimator.SetBool (mCharacterClinicStateNames [GameClinicItemId.Spray], false);
			StopCoroutine ("PlaySprayAnima");
			StartCoroutine ("PlaySprayAnima");
		}

		private IEnumerator PlaySprayAnima()
		{
			// Waits a frame so the animator processes the cleared bool before it is set again.
			yield return new WaitForEndOfFrame ();
			charaterAnimator.SetBool (mCharacterClinicStateNames [GameClinicItemId.Spray], true);
			animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);

			while (!animatorInfo.IsName(mCharacterClinicAniNames[GameClinicItemId.Spray])) 
			{
				animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForSeconds (animatorInfo.length);
			charaterAnimator.SetBool (mCharacterClinicStateNames [GameClinicItemId.Spray], false);
		}

		private bool isPlaingIdle = false;

		/// <summary>
		/// After a random delay, triggers the Look state and the towel idle clip, waits for that
		/// state and its length, then restarts itself by name so StopCoroutine("PlayIdleAnima") can
		/// end it.
		/// </summary>
		private IEnumerator PlayIdleAnima()
		{
			// The integer Random.Range excludes its upper bound, so the delay is 2, 3, 4 or 5
			// seconds.
			int random = Random.Range (2, 6);
			yield return new WaitForSeconds (random);


			if (isPlaingIdle)
			{
				yield break;
			}
			charaterAnimator.SetBool("IsPlayAin",false);
			charaterAnimator.SetBool(idleStateName,true);
			TowelAnim.Play ("prop_maojin_daiji02");
			animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);

			// Also exits the wait if PlayStandLoop sets the flag meanwhile.
			while (!animatorInfo.IsName(idleAnimName) && !isPlaingIdle) 
			{
				animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			charaterAnimator.SetBool(idleStateName,false);

			if (isPlaingIdle) 
			{
				TowelAnim.Stop ();
				yield break;
			}

			yield return new WaitForSeconds(animatorInfo.length);
			charaterAnimator.SetBool("IsPlayAin",true);
			StartCoroutine("PlayIdleAnima");
		}


	}
}
