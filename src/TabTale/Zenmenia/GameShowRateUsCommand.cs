/*
 * Shows the rate-us modal when it is allowed. Otherwise it dispatches the close signal right away,
 * so listeners continue as if the dialog had closed.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameShowRateUsCommand : Command
    {
        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
        public IRateUsService rateUsService { get; set; }
        [Inject]
        public RateUsCloseSignal rateUsClosesignal { get; set; }
        string mTargetPrefabName = "UIPrefabs/Common/RateUsPrefab";
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SetButtonStateSignal SetButtonStateSignal { get; set; }

        public override void Execute()
        {
            // NeverShow is read from the concrete RateUsService, so the cast throws if another
            // IRateUsService implementation is injected.
            RateUsService rateUsServiceImpl = (RateUsService)rateUsService;
            // All three checks must pass: not opted out, the record model allows it, and GameData
            // permits showing.
            if (!rateUsServiceImpl.NeverShow && recordStateModel.getCanRateus() && gameData.isCanShowRateUs)
            {
                // The button state signal is dispatched with false before the modal is added.
                SetButtonStateSignal.Dispatch(false);
                modalityManager.Add(new AppModalHandle(mTargetPrefabName, IModalMaskType.NonMasked), true);
            }
            else
            {
                rateUsClosesignal.Dispatch();
            }
        }
    }
}
