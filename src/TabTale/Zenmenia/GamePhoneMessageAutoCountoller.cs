/*
 * Drives a phone-message popup. On start it picks a random message entry for the current message
 * type, keeps only the layout that entry uses, and fills its texts, sender portrait and building
 * sprite before scaling the popup in. While registered it blocks map dragging, listens for the
 * close signal, and marks the phone as showing through game data and the have-message signal. A
 * close status from the popup's buttons may re-enable dragging, may set the rate-us flag, and
 * sends a destroy signal carrying either the target scene or None. The popup then shrinks over 0.2
 * seconds and destroys itself.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;
namespace TabTale.Zenmenia{

	public class GamePhoneMessageAutoCountoller : GameView {

		[Inject]
		public GamePhoneMessageCloseSignal closeSignal { get; set; }

		[Inject]
		public GamePhoneMessageDestorySignal destorySignal { get; set; }

		[Inject]
		public GameMainController mainCtrl { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public GamePluginManager pluginMgr { get; set; }

		[Inject]
		public HaveMessageNowSignal haveMessageNowSignal { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }

		/// <summary>
		/// Root object that is scaled from zero to one on open and back to zero on close.
		/// </summary>
		public GameObject messageParent;

		/// <summary>
		/// Candidate layouts; in Start the one chosen for the message stays active and every other
		/// one is destroyed.
		/// </summary>
		public Transform[] contentTransform;

		/// <summary>
		/// Message pools by type; Start uses only the first entry whose type equals the current
		/// message type.
		/// </summary>
		public PhoneMsgContent[] content;

		/// <summary>
		/// Holds the chosen item's contentLocalization after Start and keeps "empty" when no item
		/// was picked; Start logs it.
		/// </summary>
		private string mFlurryKey = "empty";

		/// <summary>
		/// Message type read from gameData.useCurMsg in Start; it decides drag re-enabling and
		/// rate-us handling on close.
		/// </summary>
		private PhoneMsgType _CurPopupMsgType;

		/// <summary>
		/// Scene the chosen item's button leads to; it goes out with the destroy signal only for
		/// the Go status.
		/// </summary>
		private GameSceneId _GameSceneId;

		/// <summary>
		/// Every image here gets the same sender portrait in SetHead.
		/// </summary>
		[SerializeField]
		private Image[] m_head;

		[SerializeField]
		private PhoneSenderSpriteMap[] SenderSprite;

		/// <summary>
		/// Scene-to-sprite table; each entry whose id matches the item's scene is applied to both
		/// building images.
		/// </summary>
		[SerializeField]
		private MapBulidSpriteMap[] BuildSprites;

		[SerializeField]
		private Image m_BuildSprite;

		[SerializeField]
		private Image m_BuildSprite1;

		/// <summary>
		/// Index drawn in Start and the item it selected.
		/// </summary>
		int random = 0;
		PhoneContentItem tItem;

		/// <summary>
		/// Blocks map dragging, subscribes to the close signal, opens the timed duration event and
		/// flags that a phone message is up; OnUnRegister undoes each of these steps.
		/// </summary>
		protected override void OnRegister() {
			base.OnRegister();

			mainCtrl.isCanDrag = false;

			closeSignal.AddListener(OnCloseBtnClicked);
			pluginMgr.LogStartEvent("PhoneMessagePopUp_duration_unlocked");
			haveMessageNowSignal.Dispatch(true);
			gameData.isHasPhone = true;

		}

		protected override void OnUnRegister() {
			closeSignal.RemoveListener(OnCloseBtnClicked);
			haveMessageNowSignal.Dispatch(false);
			pluginMgr.LogEndEvent("PhoneMessagePopUp_duration_unlocked");
			// Unloads assets that are no longer referenced once the popup goes away.
			Resources.UnloadUnusedAssets();
			gameData.isHasPhone = false;
			base.OnUnRegister();
		}

		protected override void Awake() {
			base.Awake();
		}


		protected override void Start() {
			base.Start();

			// Drag is blocked here as well as in OnRegister.
			mainCtrl.isCanDrag = false;

			_CurPopupMsgType = gameData.useCurMsg;

			// Styling runs over every Text under the popup, all layouts included, before the
			// unused layouts are destroyed.
			SetStyle();

			SetHead();

			// Only the first content group with a matching type is used. The loop breaks after
			// that group even when its pool is empty, which leaves all layouts as they are and the
			// key at "empty".
			for (var i = 0; i < content.Length; i++) {
				if (content [i].type == _CurPopupMsgType) {
					if (content [i].content.Length > 0) {
						// For daily invitations, owning the UltimateDance product narrows the
						// draw. Random.Range with int bounds excludes the maximum, so with 4 items
						// an owner draws an index from 0 to 2 and never gets the last item, while
						// a non-owner draws from 0 to 3.
						if (_CurPopupMsgType == PhoneMsgType.DailyInviation) {
							var tBundleName = gameData.GetProductBundleIdentifier (GameProductId.UltimateDance);
							bool tHasUltimatedDance = inventoryStateModel.HasItem (tBundleName);
							if (tHasUltimatedDance) {
								random = Random.Range (0, content [i].content.Length - 1);
								tItem = content [i].content [random];
							} else {
								random = Random.Range (0, content [i].content.Length);
								tItem = content [i].content [random];
							}
						} else {
							random = Random.Range (0, content [i].content.Length);
							tItem = content [i].content [random];
						}

						// The item's own transform overrides the group's layout when it is set.
						Transform tTrans = content[i].trans;
						if(tItem.trans != null){
							tTrans = tItem.trans;
						}
						// Destroy is deferred to the end of the frame, so the other layouts still
						// exist for the rest of Start; only the chosen one is activated.
						foreach (var item in contentTransform) {
							if(item == tTrans)
							{
								item.gameObject.SetActive(true);
							}
							else{
								Destroy(item.gameObject);
							}
						}

						_GameSceneId = tItem.btnSceneId;
						// Both building images take the sprite of each BuildSprites entry that
						// matches the scene, so with a duplicate id the last one wins. Sizes are
						// fixed per scene group (for example, Show gives 250 by 165), and any
						// other scene id keeps the image's current size.
						foreach (var t in BuildSprites) {
							if(t.id == _GameSceneId){
								if(m_BuildSprite1!=null){
									m_BuildSprite1.sprite = t.sprite;
									switch (t.id) {
									case GameSceneId.Rank:
									case GameSceneId.Video:
										m_BuildSprite1.GetComponent<RectTransform> ().SetWidth (155);
										m_BuildSprite1.GetComponent<RectTransform> ().SetHeight (151);
										break;
									case GameSceneId.MakeUp:
									case GameSceneId.HairSalon:
									case GameSceneId.CoverShoot:
										m_BuildSprite1.GetComponent<RectTransform> ().SetWidth (185);
										m_BuildSprite1.GetComponent<RectTransform> ().SetHeight (165);
										break;
									case GameSceneId.Dress:
									case GameSceneId.Spa:
									case GameSceneId.Nail:
									case GameSceneId.School:
										m_BuildSprite1.GetComponent<RectTransform> ().SetWidth (220);
										m_BuildSprite1.GetComponent<RectTransform> ().SetHeight (165);
										break;
									case GameSceneId.Show:
										m_BuildSprite1.GetComponent<RectTransform> ().SetWidth (250);
										m_BuildSprite1.GetComponent<RectTransform> ().SetHeight (165);
										break;
									default:
										break;
									}

								}
								if(m_BuildSprite!=null){
									m_BuildSprite.sprite = t.sprite;
									switch (t.id) {
									case GameSceneId.Rank:
									case GameSceneId.Video:
										m_BuildSprite.GetComponent<RectTransform> ().SetWidth (155);
										m_BuildSprite.GetComponent<RectTransform> ().SetHeight (151);
										break;
									case GameSceneId.MakeUp:
									case GameSceneId.HairSalon:
									case GameSceneId.CoverShoot:
										m_BuildSprite.GetComponent<RectTransform> ().SetWidth (185);
										m_BuildSprite.GetComponent<RectTransform> ().SetHeight (165);
										break;
									case GameSceneId.Dress:
									case GameSceneId.Spa:
									case GameSceneId.Nail:
									case GameSceneId.School:
										m_BuildSprite.GetComponent<RectTransform> ().SetWidth (220);
										m_BuildSprite.GetComponent<RectTransform> ().SetHeight (165);
										break;
									case GameSceneId.Show:
										m_BuildSprite.GetComponent<RectTransform> ().SetWidth (250);
										m_BuildSprite.GetComponent<RectTransform> ().SetHeight (165);
										break;
									default:
										break;
									}
								}
							}
						}


						// Texts are filled only inside the chosen layout.
						SetContent (tTrans,tItem);

						mFlurryKey = tItem.contentLocalization;
					}
					break;
				}
			}
			Debug.Log (mFlurryKey);
			// Starts from zero scale and grows to full size over 0.5 seconds with an overshooting
			// back ease.
			messageParent.transform.localScale = Vector3.zero;
			LeanTween.scale (messageParent, Vector3.one, 0.5f).setEase (LeanTweenType.easeOutBack);
		}
		/// <summary>
		/// Logs an app-closed event from the map phone whenever the app loses focus; quitting logs
		/// the same event.
		/// </summary>
		void OnApplicationFocus(bool focus){
			if(!focus)
			{
				pluginMgr.LogEvent("App_Closed", "From_Other", "map_phone");
			}
		}



		void OnApplicationQuit(){
			pluginMgr.LogEvent("App_Closed", "From_Other", "map_phone");
		}

		public void OnCloseBtnClicked(PhoneMessageCloseStatus pStatus)
		{
			// Unsubscribes first, so a second close status that arrives before the popup is
			// destroyed is ignored.
			closeSignal.RemoveListener(OnCloseBtnClicked);
			switch (pStatus) {
			// Close, Later and any other status re-enable dragging unless the message is
			// FirstPlay; Go leaves drag handling to EndMessageEvent.
			case PhoneMessageCloseStatus.Close:
				PupupClose ();
				if (_CurPopupMsgType != PhoneMsgType.FirstPlay) {
					mainCtrl.isCanDrag = true;
				}
				// Closing a ShowRank message after the show has finished allows the rate-us
				// prompt.
				if (_CurPopupMsgType == PhoneMsgType.ShowRank && gameData.isFinishShow) {
					gameData.canShowRateUs = true;
				}
				break;
			case PhoneMessageCloseStatus.Go:
				PupupClose (true);
				break;
			case PhoneMessageCloseStatus.Later:
				PupupClose ();
				if (_CurPopupMsgType != PhoneMsgType.FirstPlay) {
					mainCtrl.isCanDrag = true;
				}
				break;
			default:
				PupupClose ();
				if (_CurPopupMsgType != PhoneMsgType.FirstPlay) {
					mainCtrl.isCanDrag = true;
				}
				break;
			}
		}

		/// <summary>
		/// Plays the close sound and starts the shrink-and-destroy coroutine; pSwitchScene is true
		/// only for Go.
		/// </summary>
		private void PupupClose(bool pSwitchScene = false) {
			var tAudeiKeys = new List<string> ();

			tAudeiKeys.Add ("1.01");

			soundManager.PlaySound (tAudeiKeys, SoundLayer.Main, false);

			StartCoroutine(EndMessageEvent(pSwitchScene));
		}
		private IEnumerator EndMessageEvent(bool pSwitchScene) {
			// Outside the three first-play types, dragging is re-enabled whenever the target scene
			// is None, Video or Rank, whatever the close status, Go included.
			if (_CurPopupMsgType != PhoneMsgType.FirstPlayNext && _CurPopupMsgType != PhoneMsgType.FirstPlay && _CurPopupMsgType != PhoneMsgType.FirstPlayNextTwo) {
				if (_GameSceneId == GameSceneId.None || _GameSceneId == GameSceneId.Video || _GameSceneId == GameSceneId.Rank) {
					mainCtrl.isCanDrag = true;
				}
			}
			// Listeners receive the real scene only when switching, and None otherwise; the
			// message type is sent in both cases.
			if (pSwitchScene) {
				destorySignal.Dispatch (_GameSceneId, _CurPopupMsgType);
			} else {
				destorySignal.Dispatch (GameSceneId.None, _CurPopupMsgType);
			}
			// The 0.2 second shrink and the 0.2 second wait match, so the object is destroyed as
			// the shrink ends.
			LeanTween.scale (messageParent, Vector3.zero, 0.2f);
			yield return new WaitForSeconds (0.2f);
			Destroy (gameObject);
			yield return null;
		}

		/// <summary>
		/// Fills the body text from "txt_message_" plus the item's key. Each "classbtntext" label,
		/// in hierarchy order, takes the next button key with the "invitation_txt_" prefix, and
		/// names are matched exactly. Labels left over once the keys run out hide their grandparent
		/// object, so two keys and three labels hide the third label's button.
		/// </summary>
		private void SetContent(Transform pTrans, PhoneContentItem pItem){
			string tContent = "txt_message_" + pItem.contentLocalization;
			var texts = pTrans.GetComponentsInChildren<Text> ();
			int btnNumber = 0;
			for (int i = 0; i < texts.Length; i++) {
				if (texts [i].name == "classcontenttext") { 
					texts [i].text = GameLocalization.Get (tContent);
				}
				if (texts [i].name == "classbtntext") {
					if (pItem.btnLocalization.Length > btnNumber) {
						texts [i].text = GameLocalization.Get ("invitation_txt_" + pItem.btnLocalization [btnNumber]);
						btnNumber++;
					} else {
						texts [i].transform.parent.parent.gameObject.SetActive (false);
					}
				}
			}
		}
		/// <summary>
		/// Applies a fixed style to each Text according to its lowercased object name; Texts with
		/// names that are not listed are left untouched.
		/// </summary>
		private void SetStyle(){
			var texts = this.transform.GetComponentsInChildren<Text> ();
			for (int i = 0; i < texts.Length; i++) {
				SetTransStyle (texts [i].transform.name.ToLower (), texts [i]);
			}
		}
		private void SetTransStyle(string pStyleName, Text ptext){
			switch (pStyleName) {
			case "classemptytitle":
				ptext.fontStyle = FontStyle.Bold;
				// Colour channels are byte values divided by 255 to fit Unity's 0 to 1 range.
				ptext.color = new Color (0xa3 / 255.0f, 0x82 / 255.0f, 0x98 / 255.0f);
				ptext.fontSize = 60;
				break;
			case "classemptycontent":
				ptext.fontStyle = FontStyle.Bold;
				ptext.color = new Color (0xa3 / 255.0f, 0x82 / 255.0f, 0x98 / 255.0f);
				ptext.fontSize = 40;
				break;
			case "classcontenttext":
				ptext.color = new Color (0x34 / 255.0f, 0x2f / 255.0f, 0x33 / 255.0f);
				ptext.fontSize = 20;
				break;
			case "classbtntext":
				ptext.color = Color.white;
				ptext.fontSize = 22;
				break;
			case "designername":
				ptext.color = new Color (0x34 / 255.0f, 0x2f / 255.0f, 0x33 / 255.0f);
				ptext.fontSize = 35;
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Maps a scene id to an analytics label. For HairSalon, Spa and CoverShoot it also sets a
		/// locked or unlocked state from whether the product is owned. Show is unlocked when
		/// current stars reach the maximum or the dance access product is owned. Scenes with no
		/// state case leave it empty.
		/// </summary>
		private void PhoneFlurryEnterWitchScene(GameSceneId pSceneId){
			string tFlurryDangerscenes = string.Empty;
			string tFlurryDangerUnDisencre = string.Empty;
			switch (pSceneId) {
			case GameSceneId.HairSalon:
				tFlurryDangerscenes = "Hair Salon";
				if(inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.HairSalon))){
					tFlurryDangerUnDisencre = "unlocked";
				}else{
					tFlurryDangerUnDisencre = "locked";
				}
				break;
			case GameSceneId.Dress:
				tFlurryDangerscenes = "Mall";
				tFlurryDangerUnDisencre = "unlocked";
				break;
			case GameSceneId.Clinic:
				tFlurryDangerscenes = "Clinic";
				break;
			case GameSceneId.Show:
				tFlurryDangerscenes = "school dance";
				if(recordStateModel.currentStar >= recordStateModel.maxStar || inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.DanceAccess))){
					tFlurryDangerUnDisencre = "unlocked";
				}else{
					tFlurryDangerUnDisencre = "locked";
				}
				break;
			case GameSceneId.MakeUp:
				tFlurryDangerscenes = "Make up";
				tFlurryDangerUnDisencre = "unlocked";
				break;
			case GameSceneId.Nail:
				tFlurryDangerscenes = "Nail Salon";
				tFlurryDangerUnDisencre = "unlocked";
				break;
			case GameSceneId.PhotoStudio:
				tFlurryDangerscenes = "Photo_Booth";
				break;
			case GameSceneId.Spa:
				tFlurryDangerscenes = "SPA";
				if(inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.Spa))){
					tFlurryDangerUnDisencre = "unlocked";
				}else{
					tFlurryDangerUnDisencre = "locked";
				}
				break;
			case GameSceneId.Store:
				tFlurryDangerscenes = "Store";
				break;
			case GameSceneId.Restaurant:
				tFlurryDangerscenes = "Restaurant";
				break;
			case GameSceneId.CoverShoot:
				tFlurryDangerscenes = "Cover shoot";
				if(inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.Photo))){
					tFlurryDangerUnDisencre = "unlocked";
				}else{
					tFlurryDangerUnDisencre = "locked";
				}
				break;
			case GameSceneId.Rank:
				tFlurryDangerscenes = "Newspaper";
				tFlurryDangerUnDisencre = "unlocked";
				break;
			case GameSceneId.Video:
				tFlurryDangerscenes = "TV";
				tFlurryDangerUnDisencre = "unlocked";
				break;
			}
		}
		/// <summary>
		/// Maps a message key to an analytics message name; unmatched keys and several listed ones
		/// leave the name empty.
		/// </summary>
		private void PhoneFlurryWhichMessage(string pEvent, string pValKey){
			string tFlurryMessageName = string.Empty;
			switch (pValKey) {
			case "0.1":
				tFlurryMessageName = "First_Time_Flow";
				break;
			case "0.2":
				tFlurryMessageName = "First_Time_Flow_Go_To_Boutique";
				break;
			case "0.3":
				tFlurryMessageName = "First_Time_Flow_Go_To_Show";
				break;
			case "0.4":
				break;
			case "1.1":
				tFlurryMessageName = "Invitation_Go_To_show";
				break;
			case "1.2":
				tFlurryMessageName = "Invitation_Go_To_show";
				break;
			case "1.3":
				break;
			case "1.4":
				break;
			case "2.1":
				tFlurryMessageName = "Show_Win_Thank_You_for_Attending";
				break;
			case "2.2":
				tFlurryMessageName = "Show_Win_Thank_You_for_Attending";
				break;
			case "2.3":
				tFlurryMessageName = "Show_Win_Thank_You_for_Attending";
				break;
			case "2.6":
				break;
			case "2.7":
				break;
			case "2.8":
				break;
			case "2.9":
				tFlurryMessageName = "Show_Win_Go_To_Spa";
				break;
			case "3.1":
				tFlurryMessageName = "You_Can_Do_Better_Go_To_Boutique";
				break;
			case "3.2":
				tFlurryMessageName = "You_Can_Do_Better_Go_To_Make_up";
				break;
			case "3.3":
				break;
			case "3.4":
				break;
			case "3.5":
				break;
			case "3.6":
				break;
			case "3.7":
				break;
			case "4.1":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "4.2":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "4.3":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "4.5":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "4.4":
				tFlurryMessageName = "Invitation_Go_To_Make_up";
				break;
			case "4.6":
				break;
			case "4.9":
				break;
			case "4.7":
				tFlurryMessageName = "Invitation_Go_To_Spa";
				break;
			case "4.8":
				tFlurryMessageName = "Invitation_Go_To_Cover_Shoot";
				break;
			case "5.1":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "5.2":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "5.3":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "5.4":
				tFlurryMessageName = "Invitation_Go_To_Photo_Booth";
				break;
			case "5.5":
				break;
			case "6.1":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "6.2":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "6.3":
				tFlurryMessageName = "Thank_You_for_Attending";
				break;
			case "6.4":
				break;
			case "6.5":
				break;
			case "7.1":
				tFlurryMessageName = "Invitation_Go_To_Boutique";
				break;
			case "7.2":
				tFlurryMessageName = "Invitation_Go_To_Boutique";
				break;
			case "7.3":
				tFlurryMessageName = "Invitation_Go_To_Make_up";
				break;
			case "7.5":
				tFlurryMessageName = "Invitation_Go_To_Spa";
				break;
			case "7.4":
				tFlurryMessageName = "Invitation_Go_To_show";
				break;
			case "7.6":
				break;
			case "8.1":
				tFlurryMessageName = "Empty";
				break;
			default:
				break;

			}
		}

		/// <summary>
		/// Looks up the sender for the current message type. Name1 is swapped for a sender chosen
		/// by the player's boy type, where Musician maps back to Name1 and unlisted types keep it.
		/// The first matching portrait is set on every head image at native size; with no match,
		/// the heads keep their current sprite.
		/// </summary>
		private void SetHead()
		{
			PhoneSenderName tCurSenderType = gameData.GetCurSender (_CurPopupMsgType);
			bool tIsReplaceSender = false;
			if (tCurSenderType == PhoneSenderName.Name1) {
				tIsReplaceSender = true;
			}

			if (tIsReplaceSender) {
				switch (recordStateModel.boyType) {
				case GameBoyCharaterTypes.Nerd:
					tCurSenderType = PhoneSenderName.Name5;
					break;
				case GameBoyCharaterTypes.Rebel:
					tCurSenderType = PhoneSenderName.Name3;
					break;
				case GameBoyCharaterTypes.Artist:
					tCurSenderType = PhoneSenderName.Name2;
					break;
				case GameBoyCharaterTypes.Musician:
					tCurSenderType = PhoneSenderName.Name1;
					break;
				case GameBoyCharaterTypes.Jock:
					tCurSenderType = PhoneSenderName.Name4;
					break;
				default:
					break;
				}
			}

			Sprite tCurHead = null;
			foreach (var item in SenderSprite) {
				if (item.name == tCurSenderType) {
					tCurHead = item.sprite;
					break;
				}
			}

			if (tCurHead == null) {
				return;
			} else {
				foreach (var item in m_head) {
					item.sprite = tCurHead;
					item.SetNativeSize ();
				}
			}
		}

	}

}
