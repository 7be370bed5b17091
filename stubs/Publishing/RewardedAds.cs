// Stand-in for the publishing SDK's rewarded videos: none is ready and none pays unless a test says so.
namespace TabTale.Publishing
{
    public interface IRewardedAds
    {
        bool IsAdReady();
        bool ShowAd();
    }

    public class RewardedAds : IRewardedAds
    {
        private bool mReady;
        private bool mPays;

        public void SetReady(bool ready, bool pays = false)
        {
            mReady = ready;
            mPays = pays;
        }

        public bool IsAdReady()
        {
            return mReady;
        }

        // The video closes at once; it pays only when ready and a test said it pays.
        public bool ShowAd()
        {
            return mReady && mPays;
        }
    }
}
