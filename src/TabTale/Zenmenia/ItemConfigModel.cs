using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The item config shipped in StreamingAssets/Items/items.txt, one item a line:
	/// assetId category index score lockDefault, then "default" for what a new main character wears.
	/// </summary>
	public class ItemConfigModel
	{
		private Dictionary<string, CocoAssetData> mItems;
		private List<string> mDefaultClothes;

		public List<string> DefaultClothes
		{
			get
			{
				if (mItems == null)
					Load();
				return mDefaultClothes;
			}
		}

		/// <summary>
		/// A fresh copy of the item's config, so each wearer keeps its own part data; null when the
		/// id is unknown.
		/// </summary>
		public CocoAssetData GetAssetData(string pAssetId)
		{
			if (mItems == null)
				Load();
			CocoAssetData lItem;
			if (!mItems.TryGetValue(pAssetId, out lItem))
				return null;
			CocoAssetData lData = new CocoAssetData();
			lData.targetAssetId = lItem.targetAssetId;
			lData.targetCategoryType = lItem.targetCategoryType;
			lData.targetIndex = lItem.targetIndex;
			lData.score = lItem.score;
			lData.lockDefault = lItem.lockDefault;
			return lData;
		}

		private void Load()
		{
			mItems = new Dictionary<string, CocoAssetData>();
			mDefaultClothes = new List<string>();
			foreach (string lLine in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Items", "items.txt")))
			{
				string[] lFields = lLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (lFields.Length == 0 || lFields[0].StartsWith("#"))
					continue;
				CocoAssetData lItem = new CocoAssetData();
				lItem.targetAssetId = lFields[0];
				lItem.targetCategoryType = (AssetCategoryType)Enum.Parse(typeof(AssetCategoryType), lFields[1]);
				lItem.targetIndex = int.Parse(lFields[2]);
				lItem.score = int.Parse(lFields[3]);
				lItem.lockDefault = bool.Parse(lFields[4]);
				mItems[lItem.targetAssetId] = lItem;
				if (lFields.Length > 5 && lFields[5] == "default")
					mDefaultClothes.Add(lItem.targetAssetId);
			}
		}
	}
}
