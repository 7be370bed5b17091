/*
 * Signal with no payload, also dispatched when the rate-us prompt is skipped.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class RateUsCloseSignal : Signal
    {
    }
}
