using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The player's record, kept in memory: level and fans, stars, show progress, the first-time
	/// flow, the scenes already entered and the saved girl and boy characters.
	/// </summary>
	public class GameRecordStateModel
	{
		// A new player is at level 1, in the band 0..380 of the gift's score list.
		public int levelValue = 1;
		public int lastLevel = 1;
		public int fansValue = 0;
		public int lastLevelPoint = 0;
		public int currentLevelPoint = 380;

		public int currentStar = 0;
		// The map's target before any show is completed.
		public int maxStar = 2;
		// Below the first rank (5, from 550 fans) until the fans grow.
		public int rankValue = 6;
		public int lastRank = 6;

		public int showTimes = 0;
		public int ShowCompleteTimes = 0;
		public int ShowTeachStep = 0;

		public bool isFirstFlow = true;
		public FlowStatus flowStatus = FlowStatus.FirstStep;
		public GameBoyCharaterTypes boyType = GameBoyCharaterTypes.Nerd;

		public int makeupSceneTimes = 0;
		public int dressSceneTimes = 0;
		public int CountClickNextTimes = 0;

		private HashSet<GameSceneId> mEnteredScenes = new HashSet<GameSceneId>();
		private CharacterRecordData mCharacterRecordData = new CharacterRecordData();
		private BoyCharacterRecordData mBoyCharacterRecordData = new BoyCharacterRecordData();

		public CharacterRecordData GetCharacterRecordData
		{
			get { return mCharacterRecordData; }
		}

		public BoyCharacterRecordData GetBoyCharacterRecordData
		{
			get { return mBoyCharacterRecordData; }
		}

		// The dance tutorial: step 1 after the first move is picked, step 2 after the first effect.
		public bool IsFirstPlayDance
		{
			get { return ShowTeachStep < 2; }
		}

		// Rating is never asked during the first-time flow.
		public bool getCanRateus()
		{
			return !isFirstFlow;
		}

		public bool firstEnterScene(GameSceneId pId)
		{
			return !mEnteredScenes.Contains(pId);
		}

		// pValue true marks the scene as not yet entered again, false as entered.
		public void SetFirstEnteredScene(GameSceneId pId, bool pValue)
		{
			if (pValue)
				mEnteredScenes.Remove(pId);
			else
				mEnteredScenes.Add(pId);
		}
	}

	/// <summary>
	/// The saved girl: her type (None before one is saved) and the asset ids she wears.
	/// </summary>
	public class CharacterRecordData
	{
		public GameCharacterTypes characterType = GameCharacterTypes.None;
		public List<string> clothesList = new List<string>();

		public GameCharacterTypes GetRecordCharacterType()
		{
			return characterType;
		}

		public List<string> GetRecordClothesList()
		{
			return clothesList;
		}
	}

	/// <summary>
	/// The saved boy: the same record, read back as the boy's type.
	/// </summary>
	public class BoyCharacterRecordData : CharacterRecordData
	{
		public GameCharacterTypes GetRecordBoyCharacterType()
		{
			return characterType;
		}
	}
}
