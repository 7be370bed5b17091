using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Loads an item's icon from Resources ("Icons/" + asset id) into its data and hands the data back.
	/// </summary>
	public class RequestAssetIconCommand : Command
	{
		[Inject]
		public CocoAssetData assetData { get; set; }

		[Inject]
		public ResultAssetIconSignal resultSignal { get; set; }

		public override void Execute()
		{
			if (assetData.targetIcons.Count == 0)
			{
				Texture2D lIcon = Resources.Load<Texture2D>("Icons/" + assetData.targetAssetId);
				if (lIcon == null)
				{
					Debug.LogWarning("No icon for " + assetData.targetAssetId);
					return;
				}
				assetData.targetIcons.Add(lIcon);
			}
			resultSignal.Dispatch(assetData);
		}
	}
}
