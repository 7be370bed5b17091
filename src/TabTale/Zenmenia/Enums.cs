/*
 * Declares the enums that the scenes, data and signals share. Member names matter beyond the code:
 * GameData turns GameProductId and RoleMegaTypes names into lowercase strings and parses
 * GameCharacterTypes names from a file.
 */
namespace TabTale.Zenmenia
{
	public enum AssetCategoryType
	{
		Basic_Head,
		Basic_Body,
		Basic_EyeShadow,
		MakeUp_EyeColor,
		MakeUp_Eyebrow,
		MakeUp_Eyelash,
		MakeUp_Lipstick,
		MakeUp_Blush,
		Dressup_Top,
		Dressup_Bottom,
		Dressup_Dress,
		Dressup_Shoes,
		Clinic_Gown,
		HairSalon_Hair,
		/// <summary>
		/// The four Spa_ values also make up GameData's spa order, which GetNextSpaCategoryName
		/// follows.
		/// </summary>
		Spa_Steam,
		Spa_Mask,
		Spa_NoseStrip,
		Spa_Perfume,
	}

	public enum DanceStep
	{
		None,
		Start,
		DesignStage,
		DesignDance,
		PlayDance,
		ShowReplayPopup,
	}

	public enum DressPersonType
	{
		coco,
	}

	public enum EntryFromType
	{
		Map,
		Bubble,
		Done,
		Phone,
	}

	public enum FlowStatus
	{
		FirstStep,
		SecondStep,
		GotSocialML,
	}

	public enum GameBoyCharaterTypes
	{
		Nerd,
		Rebel,
		Artist,
		Musician,
		Jock,
	}

	public enum GameButtonID
	{
	}

	/// <summary>
	/// The first field of each characters.txt line is parsed into this enum by name, so renaming a
	/// member breaks those lines.
	/// </summary>
	public enum GameCharacterTypes
	{
		None,
		Girl1,
		Girl2,
		Girl3,
		Boy1,
		Boy2,
	}

	public enum GameClinicItemId
	{
		Stethoscope,
		Termomete,
		Injector,
		Pill,
		IceBag,
		Spray,
		Corron,
		Perspective,
	}

	/// <summary>
	/// Names build bundle identifiers, for example NoAds gives com.game.noads.
	/// </summary>
	public enum GameProductId
	{
		AllItems,
		UltimateDance,
		DanceAccess,
		NoAds,
		HairSalon,
		Spa,
		Photo,
	}

	public enum GameSceneId
	{
		None,
		CoverPage,
		Map,
		Dress,
		MakeUp,
		Spa,
		HairSalon,
		Nail,
		School,
		Clinic,
		PhotoStudio,
		Restaurant,
		CoverShoot,
		Show,
		Store,
		Rank,
		Video,
	}

	public enum MoveType
	{
		Up,
		Down,
	}

	public enum MyStatusType
	{
		Rank,
		Video,
	}

	public enum PhoneMessageCloseStatus
	{
		Close,
		Go,
		Later,
	}

	public enum PhoneMsgType
	{
		FirstPlay,
		FirstPlayNext,
		FirstPlayNextTwo,
		DailyInviation,
		EndDress,
		EndMakeUp,
		EndSpa,
		ShowRank,
		ShowRankFirst,
		FirstShowVideo,
		StarEnough,
	}

	public enum PhoneSenderName
	{
		Name1,
		Name2,
		Name3,
		Name4,
		Name5,
	}

	/// <summary>
	/// MegaMapping turns these into "head" and "body"; they also key each design's morphs and
	/// textures.
	/// </summary>
	public enum RoleMegaTypes
	{
		Head,
		Body,
	}

	public enum SceneStatus
	{
	}
}
