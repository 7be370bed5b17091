/*
 * Signal with no payload that requests the rate-us prompt.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameShowRateUsSignal : Signal
    {
    }
}
