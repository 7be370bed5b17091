// Stand-in for the publishing SDK's ad locations: none is ready unless a test says so; a shown ad closes at once.
using System.Collections.Generic;

namespace TabTale.Publishing
{
    public enum ApplicationLocation { Interstitial, SceneTransitions, MoreApps }

    public struct LocationResult
    {
        public LocationResult(ApplicationLocation location)
        {
            this.location = location;
        }

        public ApplicationLocation location { get; }
    }

    public interface ILocationManager
    {
        bool IsReady(ApplicationLocation location);
        void Show(ApplicationLocation location);
    }

    public class LocationManager : ILocationManager
    {
        [Inject]
        public LocationClosedSignal locationClosedSignal { get; set; }

        private HashSet<ApplicationLocation> mReady = new HashSet<ApplicationLocation>();

        public void SetReady(ApplicationLocation location, bool ready)
        {
            if (ready)
            {
                mReady.Add(location);
            }
            else
            {
                mReady.Remove(location);
            }
        }

        public bool IsReady(ApplicationLocation location)
        {
            return mReady.Contains(location);
        }

        public void Show(ApplicationLocation location)
        {
            locationClosedSignal.Dispatch(new LocationResult(location));
        }
    }
}
