/*
 * Shows a shadow effect by scaling this object from zero to one when a dance item with its exact
 * name is picked for the configured step. Objects whose names share the part before the last
 * underscore form a category, and a pick of another item in the category hides this one. Outside
 * replay, picks are appended to the recording, and the first use of each name adds 50 to the
 * effects score. When following is on, Update keeps the first child at the ground-level midpoint
 * between two named objects. A timed Invoke hides the shadow again after workTime seconds.
 */
namespace TabTale.Zenmenia
{
    using System;
    using System.Linq;
    using TabTale;
    using UnityEngine;
    using UnityEngine.UI;

    public class PlayDanceShadowEffectView : GameView
    {
        #region . Init
        [SerializeField]
        private DanceStep targetDanceStep;

        #region . Injection
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);

            // A zero scale keeps the shadow hidden until a matching pick.
            this.transform.localScale = Vector3.zero;
            int index = this.transform.name.LastIndexOf("_");
            // The category is the name up to its last underscore; for "Shadow_2" it is "Shadow".
            this.selfCategoryName = this.transform.name.Substring(0, index);
        }

        protected override void OnUnRegister()
        {
            CancelInvoke();
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            // Clearing followParent stops Update from positioning the shadow after unregistering.
            followParent = null;
            this.transform.localScale = Vector3.zero;
            base.OnUnRegister();
        }

        private void Update()
        {
            if (!this.isFollowPlayer || this.followParent == null || this.followParentBoy == null)
                return;

            // This is the average of the two followed objects' positions, flattened to y = 0 and
            // shifted by offSetPos; objects at (0,0,0) and (2,1,4) with zero offset give (1,0,2).
            var midPos = (this.followParentBoy.transform.position + this.followParent.transform.position) / 2;
            midPos.y = 0;
            midPos += this.offSetPos;
            this.girlPar.position = midPos;
        }

        private string selfCategoryName = string.Empty;
        [SerializeField]
        private float workTime = 8;
        #endregion

        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (!this.gameData.canPlayDanceEffect)
                return;

            // A pick must match this step and contain this object's category name.
            if (pStep != this.targetDanceStep || string.IsNullOrEmpty(pName) || !pName.Contains(this.selfCategoryName))
                return;

            // A different item of the same category hides this shadow at once.
            if (pName != this.transform.name)
            {
                this.transform.localScale = Vector3.zero;
                // Such a pick is recorded only outside replay and only when the picked name
                // contains this object's full name.
                if (!this.gameData.isPlayingRecord && pName.Contains(this.transform.name))
                {
                    var recordDanceItemInfo = string.Format("{0},{1}", this.gameData.curTimeIndex, pName) + ";";
                    this.gameData.curRecordVideoData.danceEffectData += recordDanceItemInfo;
                }
                return;
            }

            if (!this.gameData.isPlayingRecord)
            {
                // The score and the teaching step advance only the first time this name is used in
                // the session list.
                if (!this.gameData.listRecordDanceEffect.Contains(this.transform.name))
                {
                    this.gameData.EffectsScore += 50;
                    this.gameData.listRecordDanceEffect.Add(this.transform.name);
                    this.recordStateModel.ShowTeachStep++;
                }
                var recordDanceItemInfo = string.Format("{0},{1}", this.gameData.curTimeIndex.ToString(), pName) + ";";
                this.gameData.curRecordVideoData.danceEffectData += recordDanceItemInfo;
            }
            InitFollowParent();
            // The shadow hides again a full work time after its latest pick.
            this.CancelInvoke("StopEffect");
            this.Invoke("StopEffect", this.workTime);
        }

        private Transform girlPar;
        private Transform boyPar;

        public bool isFollowPlayer = false;
        public GameObject followParent;
        public GameObject followParentBoy;
        [SerializeField]
        private string targetFollowName = string.Empty;
        [SerializeField]
        private string targetBoyFollowName = string.Empty;
        public Vector3 offSetPos = Vector3.zero;
        /// <summary>
        /// Looks up each follower's first child and this object's first two children, but only when
        /// following is on and a girl-side name is set.
        /// </summary>
        private void InitFollowParent()
        {
            if (isFollowPlayer && !string.IsNullOrEmpty(this.targetFollowName))
            {
                this.followParent = GameObject.Find(this.targetFollowName).transform.GetChild(0).gameObject;
                this.followParentBoy = GameObject.Find(this.targetBoyFollowName).transform.GetChild(0).gameObject;
                this.girlPar = this.transform.GetChild(0);
                this.boyPar = this.transform.GetChild(1);
            }
            // The shadow becomes visible only when a follow object is set, whether found here or
            // serialized.
            if(this.followParent != null)
                this.transform.localScale = Vector3.one;
        }

        private void StopEffect()
        {
            this.transform.localScale = Vector3.zero;
        }


    }
}
