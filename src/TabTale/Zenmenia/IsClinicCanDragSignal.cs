/*
 * Strange signal carrying whether clinic items may currently be dragged.
 */
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class IsClinicCanDragSignal : Signal<bool> {}
}
