/*
 * Strange signal whose listeners receive no data when it is dispatched.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class GoldFlyToTargetSingnal:Signal
	{
		
	}
	
}
