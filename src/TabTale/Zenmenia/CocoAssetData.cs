using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One wearable item: its config (id, category, index, score, lock) and, once worn, the
	/// materials and skinned renderers of its part.
	/// </summary>
	public class CocoAssetData
	{
		public string targetAssetId;
		public AssetCategoryType targetCategoryType;
		public int targetIndex;
		public int score;
		public bool lockDefault;
		public List<Texture2D> targetIcons = new List<Texture2D>();
		public Material[] targetMats;
		public SkinnedMeshRenderer[] targetSMRs;
	}
}
