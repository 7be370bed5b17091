using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Dresses one character: one worn item per category, each shown as a child part named after
	/// its asset, loaded a frame after it is requested.
	/// </summary>
	public class GameCharacterController : MonoBehaviour
	{
		public string selfCharacterName;
		// Set by GamePlayerDressController once the character is built; null on a bare controller.
		public Transform mCharacterTrans;
		public ItemConfigModel itemConfigModel;
		// Only the main character keeps its clothes in the saved record.
		public GameRecordStateModel recordStateModel;

		private Dictionary<AssetCategoryType, CocoAssetData> mDressupStatus = new Dictionary<AssetCategoryType, CocoAssetData>();
		private Dictionary<string, List<SkinnedMeshRenderer>> mSkinDic = new Dictionary<string, List<SkinnedMeshRenderer>>();
		private List<CocoAssetData> mLoading = new List<CocoAssetData>();

		public bool IsAllClothReady
		{
			get { return mLoading.Count == 0; }
		}

		public Dictionary<string, List<SkinnedMeshRenderer>> GetDressupSkinedMeshRendersDic
		{
			get { return mSkinDic; }
		}

		public void RequestNewClothByDesign(string pAssetId, bool pIsRecord)
		{
			CocoAssetData lData = itemConfigModel.GetAssetData(pAssetId);
			if (lData == null)
			{
				UnityEngine.Debug.LogWarning("unknown cloth: " + pAssetId);
				return;
			}
			RequestNewClothByClothAssetData(lData, pIsRecord);
		}

		/// <summary>
		/// Takes off the item of the same category, then loads the new part (ready next frame).
		/// </summary>
		public void RequestNewClothByClothAssetData(CocoAssetData pData, bool pIsRecord)
		{
			CocoAssetData lWorn = GetDressupStatusRef(pData.targetCategoryType);
			if (lWorn != null)
				TakeOff(lWorn);
			mDressupStatus[pData.targetCategoryType] = pData;
			mLoading.Add(pData);
			StartCoroutine(LoadCloth(pData));
			if (pIsRecord)
				SaveClothRecord();
		}

		public void RemoveClothByClothAssetData(CocoAssetData pData, bool pIsRecord)
		{
			CocoAssetData lWorn = GetDressupStatusRef(pData.targetCategoryType);
			if (lWorn == null || lWorn.targetAssetId != pData.targetAssetId)
				return;
			TakeOff(lWorn);
			if (pIsRecord)
				SaveClothRecord();
		}

		public CocoAssetData GetDressupStatusRef(AssetCategoryType pType)
		{
			CocoAssetData lData;
			mDressupStatus.TryGetValue(pType, out lData);
			return lData;
		}

		/// <summary>
		/// Takes every item off, so a new outfit starts from a bare character.
		/// </summary>
		public void ClearDressupStatusRef()
		{
			foreach (CocoAssetData lData in new List<CocoAssetData>(mDressupStatus.Values))
				TakeOff(lData);
		}

		/// <summary>
		/// Turns the character about its vertical axis to face the camera (the main camera when none
		/// is given), then calls pOnFinished.
		/// </summary>
		public void MakeCharacterFaceToCamera(Transform pCameraTrans = null, Action pOnFinished = null)
		{
			if (pCameraTrans == null && Camera.main != null)
				pCameraTrans = Camera.main.transform;
			if (pCameraTrans != null)
			{
				Vector3 lTarget = pCameraTrans.position;
				lTarget.y = transform.position.y;
				transform.LookAt(lTarget);
			}
			if (pOnFinished != null)
				pOnFinished();
		}

		public int GetDressScore()
		{
			int lScore = 0;
			foreach (CocoAssetData lData in mDressupStatus.Values)
				lScore += lData.score;
			return lScore;
		}

		public void SaveClothRecord()
		{
			if (recordStateModel == null)
				return;
			List<string> lClothes = new List<string>();
			foreach (CocoAssetData lData in mDressupStatus.Values)
				lClothes.Add(lData.targetAssetId);
			recordStateModel.GetCharacterRecordData.clothesList = lClothes;
		}

		private void TakeOff(CocoAssetData pData)
		{
			mDressupStatus.Remove(pData.targetCategoryType);
			mLoading.Remove(pData);
			List<SkinnedMeshRenderer> lSkins;
			if (mSkinDic.TryGetValue(pData.targetAssetId, out lSkins))
			{
				foreach (SkinnedMeshRenderer lSkin in lSkins)
					Destroy(lSkin.gameObject);
				mSkinDic.Remove(pData.targetAssetId);
			}
		}

		/// <summary>
		/// Builds the part a frame later: a child named after the asset with a skinned renderer
		/// (blank placeholder mesh); head and body parts carry the face/body morph.
		/// </summary>
		private IEnumerator LoadCloth(CocoAssetData pData)
		{
			yield return null;
			if (!mLoading.Remove(pData))
				yield break;
			GameObject lPart = new GameObject(pData.targetAssetId);
			lPart.transform.SetParent(transform);
			lPart.transform.localPosition = Vector3.zero;
			lPart.transform.localEulerAngles = Vector3.zero;
			lPart.transform.localScale = Vector3.one;
			SkinnedMeshRenderer lSkin = lPart.AddComponent<SkinnedMeshRenderer>();
			lSkin.sharedMesh = new Mesh();
			lSkin.sharedMesh.name = pData.targetAssetId;
			Material lMaterial = new Material(Shader.Find("Standard"));
			lMaterial.name = pData.targetAssetId;
			lSkin.material = lMaterial;
			if (pData.targetCategoryType == AssetCategoryType.Basic_Head || pData.targetCategoryType == AssetCategoryType.Basic_Body)
				lPart.AddComponent<MegaMorph>();
			pData.targetSMRs = new SkinnedMeshRenderer[] { lSkin };
			pData.targetMats = lSkin.materials;
			mSkinDic[pData.targetAssetId] = new List<SkinnedMeshRenderer>(pData.targetSMRs);
		}
	}
}
