/*
 * Strange signal that carries a bool flag together with a game button identifier.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
public class ChangeSwitchButtonStatusSignal : Signal<bool,GameButtonID>
{
    }
}
