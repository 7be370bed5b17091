using System;

namespace TabTale
{
	/// <summary>
	/// Layers a button belongs to; ForbidButtonUITouchSignal blocks every button whose layers lie
	/// inside the mask it carries.
	/// </summary>
	[Flags]
	public enum ButtonLayerType
	{
		None = 0,
		Layer1 = 1,
		Layer2 = 2,
		Layer3 = 4,
		All = Layer1 | Layer2 | Layer3
	}

	public interface IUIButton
	{
		ButtonLayerType type { get; set; }
		bool useAnimation { get; set; }
		bool allowTouch { get; set; }
	}
}
