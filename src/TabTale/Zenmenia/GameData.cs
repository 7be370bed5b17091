using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The game's shared working data: scene flow, scores, phone and rate-us state, the lookups the
	/// scenes ask for, the spa tools' state and the dance routine the player designs. Injected, and
	/// also reached as GameData.Instance (the same object).
	/// </summary>
	public class GameData
	{
		public static GameData Instance { get; private set; }

		public GameData()
		{
			Instance = this;
			pauseGameSignal.AddListener(OnPauseGame);
		}

		// Only the record's show progress is read here (isFinishShow).
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		// Only the default clothes are read here (IsDefaultDress).
		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }

		// Stars generated in a scene add to that scene's value (the makeup, nail and school scores).
		[Inject]
		public GenerateStarSingal generateStarSignal
		{
			set { value.AddListener(OnGenerateStar); }
		}

		// A finished category is listed as over for the spa tools.
		[Inject]
		public SpaCategoryOverSignal spaCategoryOverSignal
		{
			set { value.AddListener(OnSpaCategoryOver); }
		}

		#region Animations

		public CCAnimationData CA_Basic_Standby = new CCAnimationData("basic_standby");
		public CCAnimationData CA_Dressup_Girl_Top = new CCAnimationData("dressup_girl_top");
		public CCAnimationData CA_Dressup_Girl_Bottom = new CCAnimationData("dressup_girl_bottom");
		public CCAnimationData CA_Dressup_Girl_Dress = new CCAnimationData("dressup_girl_dress");
		public CCAnimationData CA_Dressup_Girl_Hair = new CCAnimationData("dressup_girl_hair");
		public CCAnimationData CA_Dressup_Girl_Satisfied = new CCAnimationData("cloth_manyi");
		public CCAnimationData CA_Dressup_Girl_Unsatisfied = new CCAnimationData("cloth_bumanyi");
		public CCAnimationData CA_Face_Closeeye = new CCAnimationData("face_closeeye");
		public CCAnimationData CA_Face_Openeyes = new CCAnimationData("face_openeyes");
		public CCAnimationData CA_Face_Perfume = new CCAnimationData("face_perfume");
		public CCAnimationData CA_Face_Standby = new CCAnimationData("face_standby");
		public CCAnimationData CA_Face_Standby1 = new CCAnimationData("face_standby1");
		public CCAnimationData CA_Face_Stay = new CCAnimationData("face_stay");

		#endregion

		#region Scene flow

		// The game opens on the cover page.
		public GameSceneId currentSceneId = GameSceneId.CoverPage;
		public GameSceneId lastSceneId = GameSceneId.None;
		// Scenes finished since the last map visit; each gives the map a star.
		public List<GameSceneId> sceneIdList = new List<GameSceneId>();
		public EntryFromType entryType = EntryFromType.Map;
		public GameProductId LimitShowSceneProductId = GameProductId.AllItems;
		public bool isLimitShowScene;

		public int lastStarCount;
		public bool isEnteredShow;
		public bool isShowRankPar;

		private static readonly Dictionary<GameSceneId, string> mSceneNames = new Dictionary<GameSceneId, string>
		{
			{ GameSceneId.CoverPage, "CoverPage" },
			{ GameSceneId.Map, "Map" },
			{ GameSceneId.Dress, "Dressup" },
			{ GameSceneId.MakeUp, "Makeup" },
			{ GameSceneId.Spa, "Spa" },
			{ GameSceneId.HairSalon, "HairSalon" },
			{ GameSceneId.Nail, "Nail" },
			{ GameSceneId.School, "School" },
			{ GameSceneId.Clinic, "Clinic" },
			{ GameSceneId.PhotoStudio, "PhotoStudio" },
			{ GameSceneId.Restaurant, "Restaurant" },
			{ GameSceneId.CoverShoot, "CoverShoot" },
			{ GameSceneId.Show, "Show" },
		};

		public EntryFromType sceneEntryType
		{
			get { return entryType; }
		}

		public int sceneStarCount
		{
			get { return sceneIdList.Count; }
		}

		public bool isFinishShow
		{
			get { return recordStateModel != null && recordStateModel.ShowCompleteTimes > 0; }
		}

		// Null for the popups (Store, Rank, Video), which are not scenes.
		public string GetSceneName(GameSceneId pId)
		{
			string lName;
			mSceneNames.TryGetValue(pId, out lName);
			return lName;
		}

		public string GetProductBundleIdentifier(GameProductId pId)
		{
			return "com.game." + pId.ToString().ToLowerInvariant();
		}

		#endregion

		#region Scores

		public int CurSceneScore;
		public int DressUpScore;
		public int EffectsScore;

		private Dictionary<GameSceneId, int> mSceneValues = new Dictionary<GameSceneId, int>();

		public void SetSceneValue(GameSceneId pId, int pValue)
		{
			mSceneValues[pId] = pValue;
		}

		private int GetSceneValue(GameSceneId pId)
		{
			int lValue;
			mSceneValues.TryGetValue(pId, out lValue);
			return lValue;
		}

		public int GetMakeupScore()
		{
			return GetSceneValue(GameSceneId.MakeUp);
		}

		public int GetNailScore()
		{
			return GetSceneValue(GameSceneId.Nail);
		}

		public int GetSchoolScore()
		{
			return GetSceneValue(GameSceneId.School);
		}

		// The effects picked during the show plus the moves of the routine.
		public int TotalDanceScore
		{
			get { return EffectsScore + mDanceRoutineScore; }
		}

		private void OnGenerateStar(int pCount, int pValue)
		{
			SetSceneValue(currentSceneId, GetSceneValue(currentSceneId) + pCount * pValue);
		}

		#endregion

		#region Phone and rate-us

		private bool mCanShowRateUs;
		private bool mHasPhone;
		private PhoneMsgType mCurMsg = PhoneMsgType.FirstPlay;

		// Play areas left for the map (unlocked ones, once each) since the last rate-us prompt.
		public List<GameSceneId> RateusSceneList = new List<GameSceneId>();

		public bool canShowRateUs
		{
			get { return mCanShowRateUs; }
			set { mCanShowRateUs = value; }
		}

		public bool isCanShowRateUs
		{
			get { return mCanShowRateUs; }
		}

		public bool isHasPhone
		{
			get { return mHasPhone; }
			set { mHasPhone = value; }
		}

		public bool hasMsg
		{
			get { return mHasPhone; }
		}

		public PhoneMsgType curMsg
		{
			get { return mCurMsg; }
			set { mCurMsg = value; }
		}

		public PhoneMsgType useCurMsg
		{
			get { return mCurMsg; }
		}

		public void ClearRateusLimitData()
		{
			RateusSceneList.Clear();
			mCanShowRateUs = false;
		}

		// Name1 stands for the player's boy; the popup resolves it from the record.
		public PhoneSenderName GetCurSender(PhoneMsgType pType)
		{
			switch (pType)
			{
				case PhoneMsgType.DailyInviation:
				case PhoneMsgType.StarEnough:
					return PhoneSenderName.Name1;
				case PhoneMsgType.EndDress:
				case PhoneMsgType.EndMakeUp:
				case PhoneMsgType.EndSpa:
					return PhoneSenderName.Name3;
				case PhoneMsgType.ShowRank:
				case PhoneMsgType.ShowRankFirst:
				case PhoneMsgType.FirstShowVideo:
					return PhoneSenderName.Name4;
				default:
					return PhoneSenderName.Name2;
			}
		}

		#endregion

		#region Items and rewarded videos

		private HashSet<string> mRvGetButtonDatas = new HashSet<string>();

		public bool GetExistRvButtonData(string pAssetId)
		{
			return mRvGetButtonDatas.Contains(pAssetId);
		}

		public void AddRvGetButtonDatas(string pAssetId)
		{
			mRvGetButtonDatas.Add(pAssetId);
		}

		// What a new main character wears by default is free.
		public bool IsDefaultDress(string pAssetId)
		{
			return itemConfigModel.DefaultClothes.Contains(pAssetId);
		}

		// Camera framing per makeup category: local position and field of view.
		private static readonly Dictionary<AssetCategoryType, Vector3> mCategoryCamPos = new Dictionary<AssetCategoryType, Vector3>
		{
			{ AssetCategoryType.Basic_EyeShadow, new Vector3(0f, 17.1f, 24.6f) },
			{ AssetCategoryType.MakeUp_EyeColor, new Vector3(0f, 17.1f, 24.2f) },
			{ AssetCategoryType.MakeUp_Eyebrow, new Vector3(0f, 17.2f, 24.6f) },
			{ AssetCategoryType.MakeUp_Eyelash, new Vector3(0f, 17.1f, 24.2f) },
			{ AssetCategoryType.MakeUp_Lipstick, new Vector3(0f, 16.7f, 24.4f) },
			{ AssetCategoryType.MakeUp_Blush, new Vector3(0f, 16.9f, 25f) },
			{ AssetCategoryType.HairSalon_Hair, new Vector3(0f, 17f, 27f) },
		};

		private static readonly Dictionary<AssetCategoryType, float> mCategoryCamView = new Dictionary<AssetCategoryType, float>
		{
			{ AssetCategoryType.Basic_EyeShadow, 20f },
			{ AssetCategoryType.MakeUp_EyeColor, 16f },
			{ AssetCategoryType.MakeUp_Eyebrow, 20f },
			{ AssetCategoryType.MakeUp_Eyelash, 16f },
			{ AssetCategoryType.MakeUp_Lipstick, 18f },
			{ AssetCategoryType.MakeUp_Blush, 24f },
			{ AssetCategoryType.HairSalon_Hair, 35f },
		};

		// Other categories show the whole face.
		private static readonly Vector3 mFaceCamPos = new Vector3(0f, 16.9f, 26f);
		private const float mFaceCamView = 30f;

		public Vector3 GetCategoryTypeCamPos(AssetCategoryType pType)
		{
			Vector3 lPos;
			return mCategoryCamPos.TryGetValue(pType, out lPos) ? lPos : mFaceCamPos;
		}

		public float GetCategoryTypeCamView(AssetCategoryType pType)
		{
			float lView;
			return mCategoryCamView.TryGetValue(pType, out lView) ? lView : mFaceCamView;
		}

		#endregion

		#region Dress-up

		public GameCharacterTypes curRole = GameCharacterTypes.None;
		public GameCharacterTypes curBoyRole = GameCharacterTypes.None;
		public bool dressCanDrag = true;
		public CocoUICategoryData lastSceneUICategoryData;

		// The dress-up categories a tap on a cloth can open: camera and scene-root positions.
		public List<CocoUICategoryData> SceneUIBigCategoryGroup = new List<CocoUICategoryData>
		{
			NewCategory("Dressup_Top", new Vector3(-0.7f, 15.81f, 27f), new Vector3(0f, -0.6f, 0f)),
			NewCategory("Dressup_Bottom", new Vector3(-0.7f, 15.81f, 28f), new Vector3(0f, 3f, 0f)),
			NewCategory("Dressup_Dress", new Vector3(-1.44f, 15.81f, 37.25f), Vector3.zero),
			NewCategory("Dressup_Shoes", new Vector3(-0.4f, 15.81f, 25f), new Vector3(0f, 5.5f, 0f)),
			NewCategory("HairSalon_Hair", new Vector3(0f, 15.81f, 23f), new Vector3(0f, -0.8f, 0f)),
		};

		private static CocoUICategoryData NewCategory(string pName, Vector3 pCameraPos, Vector3 pCharacterPos)
		{
			CocoUICategoryData lData = new CocoUICategoryData();
			lData.categoryName = pName;
			lData.cameraPos = pCameraPos;
			lData.characterPos = pCharacterPos;
			return lData;
		}

		public string MegaMapping(RoleMegaTypes pType)
		{
			return pType.ToString().ToLowerInvariant();
		}

		public string[] GameDesignDressInfos(GameCharacterTypes pType)
		{
			return GetDesign(pType).outfit;
		}

		public Dictionary<RoleMegaTypes, float[]> GameDesignFaceliftInfos(GameCharacterTypes pType)
		{
			return GetDesign(pType).facelift;
		}

		public Color GameDesignSkinColorByColor(GameCharacterTypes pType)
		{
			return GetDesign(pType).skinColor;
		}

		public Dictionary<RoleMegaTypes, string> GameDesignSkinColorByTexture(GameCharacterTypes pType)
		{
			return GetDesign(pType).skinTextures;
		}

		// One designed character of StreamingAssets/Characters/characters.txt.
		private class CharacterDesign
		{
			public string[] outfit = new string[0];
			public Dictionary<RoleMegaTypes, float[]> facelift = new Dictionary<RoleMegaTypes, float[]>();
			public Color skinColor = Color.white;
			public Dictionary<RoleMegaTypes, string> skinTextures = new Dictionary<RoleMegaTypes, string>();
		}

		private static Dictionary<GameCharacterTypes, CharacterDesign> sDesigns;

		private static Dictionary<GameCharacterTypes, CharacterDesign> Designs
		{
			get
			{
				if (sDesigns == null)
					sDesigns = LoadDesigns();
				return sDesigns;
			}
		}

		// A type without a design (None) wears nothing and keeps its look.
		private static CharacterDesign GetDesign(GameCharacterTypes pType)
		{
			CharacterDesign lDesign;
			return Designs.TryGetValue(pType, out lDesign) ? lDesign : new CharacterDesign();
		}

		// One character a line: type, outfit ids, head morphs, body morphs, skin colour r,g,b,
		// head texture and body texture (lists comma-separated).
		private static Dictionary<GameCharacterTypes, CharacterDesign> LoadDesigns()
		{
			Dictionary<GameCharacterTypes, CharacterDesign> lDesigns = new Dictionary<GameCharacterTypes, CharacterDesign>();
			foreach (string lLine in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Characters", "characters.txt")))
			{
				string[] lFields = lLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (lFields.Length == 0 || lFields[0].StartsWith("#"))
					continue;
				CharacterDesign lDesign = new CharacterDesign();
				lDesign.outfit = lFields[1].Split(',');
				lDesign.facelift[RoleMegaTypes.Head] = ParseFloats(lFields[2]);
				lDesign.facelift[RoleMegaTypes.Body] = ParseFloats(lFields[3]);
				float[] lColor = ParseFloats(lFields[4]);
				lDesign.skinColor = new Color(lColor[0], lColor[1], lColor[2]);
				lDesign.skinTextures[RoleMegaTypes.Head] = lFields[5];
				lDesign.skinTextures[RoleMegaTypes.Body] = lFields[6];
				lDesigns[(GameCharacterTypes)Enum.Parse(typeof(GameCharacterTypes), lFields[0])] = lDesign;
			}
			return lDesigns;
		}

		private static float[] ParseFloats(string pList)
		{
			string[] lParts = pList.Split(',');
			float[] lValues = new float[lParts.Length];
			for (int i = 0; i < lParts.Length; i++)
				lValues[i] = float.Parse(lParts[i], CultureInfo.InvariantCulture);
			return lValues;
		}

		#endregion

		#region Spa

		// The spa's categories in the order the player goes through them.
		private static readonly AssetCategoryType[] mSpaOrder =
		{
			AssetCategoryType.Spa_Steam,
			AssetCategoryType.Spa_Mask,
			AssetCategoryType.Spa_NoseStrip,
			AssetCategoryType.Spa_Perfume,
		};

		public List<Vector3> listSpaPutPos = new List<Vector3>();
		public List<Transform> listNoseStripTrans = new List<Transform>();
		public List<AssetCategoryType> listSpaOverCategory = new List<AssetCategoryType>();
		public List<AssetCategoryType> listTipCategoryDatas = new List<AssetCategoryType>();
		public bool spaDropItemInUse;
		public bool isTipShow;

		// Empty after the last category and for categories outside the spa.
		public string GetNextSpaCategoryName(AssetCategoryType pType)
		{
			int lIndex = Array.IndexOf(mSpaOrder, pType);
			if (lIndex < 0 || lIndex + 1 >= mSpaOrder.Length)
				return string.Empty;
			return mSpaOrder[lIndex + 1].ToString();
		}

		private void OnSpaCategoryOver(AssetCategoryType pType)
		{
			if (!listSpaOverCategory.Contains(pType))
				listSpaOverCategory.Add(pType);
		}

		// Forgets the treatment state (categories done, tips seen, tool slots) when the scene ends.
		public void InitClinicData()
		{
			listSpaPutPos.Clear();
			listNoseStripTrans.Clear();
			listSpaOverCategory.Clear();
			listTipCategoryDatas.Clear();
			spaDropItemInUse = false;
			isTipShow = false;
		}

		#endregion

		#region Dance show

		public Signal<int> showEffectRoseSingal = new Signal<int>();
		public Signal showEffectUISingal = new Signal();
		public Signal<bool> pauseGameSignal = new Signal<bool>();
		public Signal<DanceStep, string> curDanceItemSelectSignal = new Signal<DanceStep, string>();
		public Signal<DanceStep, string> curDanceCategorySelectSignal = new Signal<DanceStep, string>();
		public Signal<int> curDanceSkillSelectSignal = new Signal<int>();
		public Signal<int> curDanceShowAnimSignal = new Signal<int>();
		public Signal checkDesignStageOverSignal = new Signal();
		public Signal checkDesignDanceOverSignal = new Signal();

		public int curDanceSkillIndex;
		public bool IsTeachStep;
		public float ScreenUIFactor;

		// Whether a recorded dance is replaying, and the current beat; the effect views read them.
		public bool isPlayingRecord;
		public int curTimeIndex;
		public RecordVideoData curRecordVideoData = new RecordVideoData();
		public List<string> listRecordDanceEffect = new List<string>();

		// The routine the player designs: move indices in order.
		public List<int> listDanceSkill = new List<int>();

		// The move list takes the bottom quarter of the screen; a move dropped above it joins the
		// routine.
		private const float DanceListTop = 0.25f;
		private const int DanceMoveScore = 100;
		private const int AdvancedDanceMoveScore = 200;

		private int mDanceRoutineScore;
		private bool mIsPaused;

		// Effects are not picked while the show is paused.
		public bool canPlayDanceEffect
		{
			get { return !mIsPaused; }
		}

		private void OnPauseGame(bool pIsPause)
		{
			mIsPaused = pIsPause;
		}

		public void CheckDanceListItemInitDis(Camera pUiCamera, Transform pTarget, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
		{
			Vector3 lScreenPos = pUiCamera.WorldToScreenPoint(pTarget.position);
			if (lScreenPos.y < Screen.height * DanceListTop)
				return;
			AddDanceSkill(pAnimIndex, pIsAdvanced);
		}

		public void CheckDanceListItemInitDisByPress(Transform pTarget, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
		{
			AddDanceSkill(pAnimIndex, pIsAdvanced);
		}

		private void AddDanceSkill(int pAnimIndex, bool pIsAdvanced)
		{
			listDanceSkill.Add(pAnimIndex);
			mDanceRoutineScore += pIsAdvanced ? AdvancedDanceMoveScore : DanceMoveScore;
		}

		#endregion
	}
}
