/*
 * Strange signal whose dispatch passes one integer to its listeners.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GoldMoveFinishSignal : Signal<int>
	{
	
	
	}
}
