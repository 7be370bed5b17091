/*
 * Parameterless StrangeIoC signal; GameLoadMyStatusView listens to it to enable clicking.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class CanClickButtonSignal : Signal
	{
	
	}
}
