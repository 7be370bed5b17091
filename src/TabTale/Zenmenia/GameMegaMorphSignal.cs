/*
 * Signal carrying the character, role type, index and value, the same types GameMegaMorphCommand
 * injects.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameMegaMorphSignal : Signal<GameCharacterController, RoleMegaTypes, int, float>
    {
        public GameMegaMorphSignal ()
        {
        }
    }
}
