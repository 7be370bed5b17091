/*
 * Connects the end of the gift gold move animation to the dance-step flow. Each time the
 * move-finish signal fires, it dispatches the ShowReplayPopup step. The listener is removed on
 * unregister, so no step is sent afterwards.
 */
namespace TabTale.Zenmenia
{
    using TabTale;
    using UnityEngine;
    using UnityEngine.UI;

    public class ShowControlReplayView : GameView
    {
        #region . Signal Injection
        [Inject]
        public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
        [Inject]
        public ProcessDanceStepSignal danceStepSignal { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        #endregion

        void Start()
        {

        }

        #region MVCS Functions
        protected override void OnRegister()
        {
            giftGoldMoveFinishSignal.AddListener(this.SendDanceStep);
        }

        protected override void OnUnRegister()
        {
            this.giftGoldMoveFinishSignal.RemoveListener(this.SendDanceStep);
            base.OnUnRegister();
        }
        #endregion

        private void SendDanceStep()
        {
            // Any listener of the dance-step signal receives the replay-popup step, with no other
            // state checked here.
            this.danceStepSignal.Dispatch(DanceStep.ShowReplayPopup);
        }



    }
}
