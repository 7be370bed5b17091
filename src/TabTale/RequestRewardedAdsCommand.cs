using strange.extensions.command.impl;
using TabTale.Publishing;

namespace TabTale
{
	/// <summary>
	/// Shows a rewarded video for the element asked for and reports whether it paid.
	/// </summary>
	public class RequestRewardedAdsCommand : Command
	{
		[Inject]
		public GameElementData elementData { get; set; }

		[Inject]
		public IRewardedAds rewardedAds { get; set; }

		[Inject]
		public RewardedAdResultSignal resultSignal { get; set; }

		public override void Execute()
		{
			resultSignal.Dispatch(rewardedAds.ShowAd(), elementData);
		}
	}
}
