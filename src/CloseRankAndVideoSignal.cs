/*
 * Parameterless StrangeIoC signal whose listeners receive no arguments on dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class CloseRankAndVideoSignal : Signal
{

}
