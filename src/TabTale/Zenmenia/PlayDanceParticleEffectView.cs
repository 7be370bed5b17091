/*
 * Plays a particle effect, and its child audio if music is not muted, when a dance item whose name
 * matches this object's name is picked for the configured dance step. The pick arrives through the
 * game data's selection signal; outside record replay it is appended to the recording and scored.
 * A timed Invoke stops the effect after workTime seconds. The object can optionally track a named
 * follow object, either by copying its ground position each frame or by being reparented under it
 * until the effect stops. The original parent is cached at registration and restored on stop or
 * unregister.
 */
namespace TabTale.Zenmenia
{
    using System;
    using System.Linq;
    using TabTale;
    using UnityEngine;
    using UnityEngine.UI;

    public class PlayDanceParticleEffectView : GameView
    {
        #region . Init
        /// <summary>
        /// Only picks for this step can trigger the effect; others are ignored.
        /// </summary>
        [SerializeField]
        private DanceStep targetDanceStep;

        #region . Injection
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        #endregion

        protected override void OnRegister()
        {
            // The base call runs first so injected members are ready before the listeners and
            // lookups below.
            base.OnRegister();
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);

            // Takes the first ParticleSystem in this object or its children; start and stop both
            // use this cached reference.
            particles = GetComponentInChildren<ParticleSystem>();

            // Cached here because InitFollowParent may reparent this object, and both
            // StopPlayEffect and OnUnRegister put it back under this transform.
            recordParent = transform.parent;
            gameData.pauseGameSignal.AddListener(PauseGameSignalEvent);
            InitFollowParent();
        }

        protected override void OnUnRegister()
        {
            // Clears a pending StopPlayEffect so it cannot fire after unregistering.
            CancelInvoke();
            transform.SetParent(recordParent);
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            gameData.pauseGameSignal.RemoveListener(PauseGameSignalEvent);
            base.OnUnRegister();
        }

        private void Update()
        {
            // Position tracking runs only while the effect plays, following is enabled and a
            // follow object was found.
            if (!this.isPlaying || !this.isFollowPlayer || this.followParent == null)
                return;
            if (this.isFollowPos)
            {
                var newPos = this.followParent.transform.position;
                // The follower's height is dropped, so the effect stays at ground level plus
                // offSetPos; a follower at (2, 1.5, 3) with offset (0, 0.1, 0) gives (2, 0.1, 3).
                newPos.y = 0;
                newPos += this.offSetPos;
                this.transform.position = newPos;
            }
        }

        /// <summary>
        /// Seconds from the start of the effect until the Invoke calls StopPlayEffect.
        /// </summary>
        public float workTime = 5;

        private bool isPlaying;
        private ParticleSystem particles;
        #endregion

        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (!this.gameData.canPlayDanceEffect)
                return;

            // The pick must match this step and this object's exact name.
            if (pStep != this.targetDanceStep || string.IsNullOrEmpty(pName) || this.transform.name != pName)
                return;
            // A second pick while playing is ignored, so the stop timer is not stacked.
            if (isPlaying)
                return;




            if (!this.gameData.isPlayingRecord)//record replay show info
            {
                // Each entry is "timeIndex,name;" and is appended to the recording's effect
                // string, for example "42,Sparkle;".
                var recordDanceItemInfo = string.Format("{0},{1}", this.gameData.curTimeIndex.ToString(), pName) + ";";
                this.gameData.curRecordVideoData.danceEffectData += recordDanceItemInfo;

                var isAlreadyInList = this.gameData.listRecordDanceEffect.Contains(this.transform.name);
                // The name is added even when it is already present, so the list can hold repeats;
                // only the check above decides the score.
                this.gameData.listRecordDanceEffect.Add(this.transform.name);
                // The first play of this effect scores addScoreNotPlayed (50); any later play
                // scores addScorePlayed (0).
                var addScore = isAlreadyInList ? this.addScorePlayed : this.addScoreNotPlayed;

                this.gameData.EffectsScore += addScore;
                this.recordStateModel.ShowTeachStep++;
            }

            InitFollowParent();
            StartPlayEffect();
            // Invoke looks the method up by its string name, so renaming StopPlayEffect silently
            // breaks the timed stop.
            this.Invoke("StopPlayEffect", this.workTime);
        }

        private void StartPlayEffect()
        {
            this.isPlaying = true;
            // Play(true) also starts the particle systems of the children.
            this.particles.Play(true);

            // The audio is skipped while the music layer is muted, but the particles still play.
            if (this.soundManager.IsLayerMuted(SoundLayer.Music))
                return;

            var audio = this.transform.GetComponentInChildren<AudioSource>();
            if (audio == null)
                return;
            audio.Play();
        }

        private void StopPlayEffect()
        {
            this.isPlaying = false;
            this.particles.Stop(true);

            // This undoes the reparenting that InitFollowParent does in attach mode.
            if (this.isFollowPlayer && !this.isFollowPos)
                this.transform.SetParent(recordParent);
        }





        public bool isFollowPlayer = false;
        public bool isFollowPos = true;
        public GameObject followParent;
        private Transform recordParent;
        [SerializeField]
        private string targetFollowName = string.Empty;
        public Vector3 offSetPos = Vector3.zero;

        /// <summary>
        /// The follow object is found by name only when following is on and a name is set.
        /// Otherwise the serialized followParent is kept.
        /// </summary>
        private void InitFollowParent()
        {
            if (isFollowPlayer && !string.IsNullOrEmpty(this.targetFollowName))
                followParent = GameObject.Find(this.targetFollowName);
            // In attach mode, this object becomes a child of the follow object and sits at
            // offSetPos in that object's local space.
            if (!this.isFollowPos && this.followParent != null)
            {
                this.transform.SetParent(this.followParent.transform);
                this.transform.localPosition = this.offSetPos;
            }
        }

        private void PauseGameSignalEvent(bool pIsPause)
        {
            // Pausing and unpausing are skipped while music is muted, matching StartPlayEffect,
            // which never started the audio then.
            if (this.soundManager.IsLayerMuted(SoundLayer.Music))
                return;

            var audio = this.transform.GetComponentInChildren<AudioSource>();
            if (audio == null)
                return;
            if (pIsPause)
            {
                audio.Pause();
            }
            else
            {
                audio.UnPause();
            }
        }

        private int addScorePlayed = 0;
        private int addScoreNotPlayed = 50;


    }
}
