/*
 * Declares Strange IoC signals with no logic of their own. The type parameters give each payload:
 * nothing, a clinic item id with a flag, or just a flag.
 */
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
    public class PlaySparyAnimSingal : Signal 
    {
        public PlaySparyAnimSingal(){}
    }

    public class ClinicTipSignal : Signal<GameClinicItemId ,bool>
    {
        public ClinicTipSignal() {}
    }

    public class SprayHandTipSignal : Signal<bool>
    {
        public SprayHandTipSignal(){}
    }


	
	
}
