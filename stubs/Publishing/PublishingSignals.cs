// Stand-in for the publishing SDK's signals: ad closed, interstitial and app-shelf requests, more-apps button.
using strange.extensions.signal.impl;

namespace TabTale.Publishing
{
    public class LocationClosedSignal : Signal<LocationResult> { }

    public class RequestInterstitialSignal : Signal { }

    public class RequestAppShelfSignal : Signal { }

    public class ShowOrHideMoreAppsSignal : Signal<bool> { }
}
