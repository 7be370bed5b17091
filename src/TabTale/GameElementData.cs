using strange.extensions.signal.impl;

namespace TabTale
{
	public enum GameElementType
	{
		Item
	}

	/// <summary>
	/// What a rewarded ad unlocks: the element's id (every element is an item).
	/// </summary>
	public class GameElementData
	{
		public string key;

		public GameElementData(GameElementType type, string key)
		{
			this.key = key;
		}
	}

	public class RequestRewardedAdsSignal : Signal<GameElementData>
	{
	}

	public class RewardedAdResultSignal : Signal<bool, GameElementData>
	{
	}
}
