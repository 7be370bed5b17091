using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Builds and keeps the characters under one root that lives across scenes: the main character
	/// (named "MainCharacter", dressed from the saved record) and the scenes' extra characters.
	/// </summary>
	public class GamePlayerDressController
	{
		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		public GameCharacterController mCharacterController;
		public GameCharacterController mCurCharacterController;
		public Transform mCharacterTrans;
		public Transform mCharacterRootTrans;

		public List<string> changedCategory = new List<string>();
		public List<string> changedDress = new List<string>();
		public string currentCategory;

		private Dictionary<string, GameCharacterController> mCharacters = new Dictionary<string, GameCharacterController>();

		/// <summary>
		/// Makes the main character once (later calls give the same one back) and makes it current.
		/// With pIsRecord it wears the saved record's clothes, else (or with none saved) the defaults.
		/// </summary>
		public GameCharacterController CreateMainCharacter(bool pIsRecord)
		{
			if (mCharacterController == null)
			{
				mCharacterController = CreateCharacter("MainCharacter");
				mCharacterController.recordStateModel = recordStateModel;
				mCharacterController.gameObject.AddComponent<Animation>();
				mCharacterController.gameObject.AddComponent<CapsuleCollider>();
				mCharacterTrans = mCharacterController.transform;
				List<string> lClothes = recordStateModel.GetCharacterRecordData.clothesList;
				if (!pIsRecord || lClothes.Count == 0)
					lClothes = itemConfigModel.DefaultClothes;
				foreach (string lAssetId in lClothes)
					mCharacterController.RequestNewClothByDesign(lAssetId, false);
			}
			mCurCharacterController = mCharacterController;
			return mCharacterController;
		}

		/// <summary>
		/// Makes an undressed character with an Animator (the scene sets its controller).
		/// </summary>
		public GameCharacterController CreateNewCharaterTrans(string pName, DressPersonType pPersonType, int pIndex)
		{
			GameCharacterController lCharacter = CreateCharacter(pName);
			lCharacter.gameObject.AddComponent<Animator>();
			return lCharacter;
		}

		public void RemoveCharacterController(string pName)
		{
			GameCharacterController lCharacter;
			if (!mCharacters.TryGetValue(pName, out lCharacter))
				return;
			mCharacters.Remove(pName);
			if (lCharacter != null)
				Object.Destroy(lCharacter.gameObject);
		}

		public void SaveMainCharacterClothRecord()
		{
			if (mCharacterController != null)
				mCharacterController.SaveClothRecord();
		}

		private GameCharacterController CreateCharacter(string pName)
		{
			if (mCharacterRootTrans == null)
			{
				GameObject lRoot = new GameObject("CharacterRoot");
				Object.DontDestroyOnLoad(lRoot);
				mCharacterRootTrans = lRoot.transform;
			}
			GameObject lObject = new GameObject(pName);
			lObject.transform.SetParent(mCharacterRootTrans);
			lObject.transform.localPosition = Vector3.zero;
			GameCharacterController lCharacter = lObject.AddComponent<GameCharacterController>();
			lCharacter.selfCharacterName = pName;
			lCharacter.mCharacterTrans = lObject.transform;
			lCharacter.itemConfigModel = itemConfigModel;
			mCharacters[pName] = lCharacter;
			return lCharacter;
		}
	}
}
