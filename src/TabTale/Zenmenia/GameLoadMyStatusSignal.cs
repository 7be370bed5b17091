/*
 * Signal with one MyStatusType payload, the same type that GameLoadMyStatusCommand injects.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameLoadMyStatusSignal : Signal<MyStatusType>
    {
 
    }
}
