/*
 * Declares the game's event channels as empty subclasses of the StrangeIoC signal types, one class
 * per event. The generic arguments fix what each dispatch carries and in what order. The separate
 * classes keep events with the same payload, such as the many taking a bool or a CocoAssetData,
 * from sharing one channel.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A one-argument signal: each dispatch passes one MoveType to every listener added to it.
	/// </summary>
	public class ClinicItemUpDownStateSignal : Signal<MoveType> {}
	public class ClinicPlayAniSignal : Signal<GameClinicItemId> {}
	public class CreateUICategoryItemsSignal : Signal<CocoUICategoryData> {}
	public class CreateUICategorySignal : Signal<GameSceneId> {}
	public class DragGestureSignal : Signal<DragGesture> {}
	public class DressAniPlaySignal : Signal<string> {}
	public class GameCommonNameButtonSignal : Signal<string> {}
	public class GameDelayLoadLevelSignal : Signal<bool> {}
	/// <summary>
	/// Takes no arguments, so a listener learns only that the event happened.
	/// </summary>
	public class GameLoadLevelFinishedSignal : Signal {}
	public class GameLoadLevelSignal : Signal<GameSceneId> {}
	public class GamePhoneMessageCloseSignal : Signal<PhoneMessageCloseStatus> {}
	/// <summary>
	/// The scene comes first and the message type second, and listeners must take them in that
	/// order.
	/// </summary>
	public class GamePhoneMessageDestorySignal : Signal<GameSceneId, PhoneMsgType> {}
	public class GameRequestGiftSignal : Signal<GameSceneId> {}
	public class GameSceneLockMaskSignal : Signal<bool> {}
	public class GameShowMiniStoreSignal : Signal<bool> {}
	public class GameShowNormalStoreSignal : Signal {}
	public class GameUITouchDownAnimationSignal : Signal<Transform> {}
	public class GameUITouchUpAnimationSignal : Signal<Transform> {}
	public class GiftGoldMoveFinishSignal : Signal {}
	public class HaveMessageNowSignal : Signal<bool> {}
	public class InitUICategoryItemButtonSignal : Signal<CocoAssetData> {}
	public class PinchGestureSignal : Signal<PinchGesture> {}
	public class PlayStandLoopSignal : Signal {}
	public class ProcessDanceStepSignal : Signal<DanceStep> {}
	/// <summary>
	/// It has the same payload type as ResultAssetIconSignal below, so only the class tells the two
	/// apart.
	/// </summary>
	public class RequestAssetIconSignal : Signal<CocoAssetData> {}
	public class RequestClothAssetBundleSignal : Signal {}
	public class RequestPlayAnimSignal : Signal {}
	public class RequestPlayAnimationSignal : Signal<CCAnimationData> {}
	public class RequestRefreshButtonRvSignal : Signal {}
	public class RequestUpdatePriceSignal : Signal {}
	public class ResultAssetIconSignal : Signal<CocoAssetData> {}
	/// <summary>
	/// The bool comes first here but second in ShowOrHideToolTipSignal, so each listener's
	/// signature must follow its own signal's order.
	/// </summary>
	public class ShowOrHideSpaPlateSignal : Signal<bool, AssetCategoryType> {}
	public class ShowOrHideToolTipSignal : Signal<AssetCategoryType, bool> {}
	public class SpaCategoryOverSignal : Signal<AssetCategoryType> {}
	public class SpaCleanMainPaintSignal : Signal<AssetCategoryType, bool> {}
	public class SpaNozzleStatusSignal : Signal<bool> {}
	public class StopPlayStandLoopSignal : Signal {}
	public class TapGestureSignal : Signal<TapGesture> {}
	public class UICategoryButtonSelectByNameSignal : Signal<string> {}
	public class UICategoryItemButtonSelectSignal : Signal<CocoAssetData> {}
	public class UIItemInitFinishedSignal : Signal<AssetCategoryType> {}
}
