using strange.extensions.signal.impl;

namespace TabTale
{
	public enum GameElementType
	{
		Item
	}

	/// <summary>
	/// What a rewarded ad unlocks: the kind of element and its id.
	/// </summary>
	public class GameElementData
	{
		public GameElementType type;
		public string key;

		public GameElementData(GameElementType type, string key)
		{
			this.type = type;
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
