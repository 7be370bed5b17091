// Stand-in for the publishing SDK's rewarded videos: none is ready unless a test says so.
namespace TabTale.Publishing
{
    public interface IRewardedAds
    {
        bool IsAdReady();
    }

    public class RewardedAds : IRewardedAds
    {
        private bool mReady;

        public void SetReady(bool ready)
        {
            mReady = ready;
        }

        public bool IsAdReady()
        {
            return mReady;
        }
    }
}
