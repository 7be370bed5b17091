using System;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
	public class PlayDanceAudioEffectView: GameView
	{
        [SerializeField]
        private DanceStep targetDanceStep;

		private string selfCategoryName = string.Empty;

        private AudioSource audioSource;

        private static bool isPlaying;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);
            gameData.pauseGameSignal.AddListener(PauseGameSignalEvent);
            int lastIndex = transform.name.LastIndexOf("_");

            selfCategoryName = transform.name.Substring(0, lastIndex);
            audioSource = GetComponentInChildren<AudioSource>();
        }

        protected override void OnUnRegister()
        {
            if (IsInvoking("StopEffect")) StopEffect();
            CancelInvoke();
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            gameData.pauseGameSignal.RemoveListener(PauseGameSignalEvent);
            base.OnUnRegister();
        }

        /// <summary>
        /// 选中了其中一个Item回调
        /// </summary>
        /// <param name="pStep">当前步骤</param>
        /// <param name="pName">Item名字</param>
        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (!gameData.canPlayDanceEffect)
            {
                return;
            }
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }
            if (pStep != targetDanceStep || string.IsNullOrEmpty(pName)||!pName.Contains(selfCategoryName))
            {
                return;
            }

            if (pName != transform.name)
            {
                return;
            }

            if (audioSource == null)
            {
                return;
            }
            if (isPlaying)
            {
                return;
            }

            isPlaying = true;

            if (!gameData.isPlayingRecord)
            {
                string danceEffectData = gameData.curTimeIndex + "," + pName + ";";
                gameData.curRecordVideoData.danceEffectData += danceEffectData;
                if (!gameData.listRecordDanceEffect.Contains(transform.name))
                {
                    gameData.listRecordDanceEffect.Add(transform.name);
                    gameData.EffectsScore += 50;

                    
#if UNITY_EDITOR                        
                    Debug.LogError("recordStateModel.ShowTeachStep:"+recordStateModel.ShowTeachStep);
#endif
                    if (recordStateModel.ShowTeachStep==1)
                    {
                    }
                    recordStateModel.ShowTeachStep += 1;
#if UNITY_EDITOR
                    Debug.LogError("final recordStateModel.ShowTeachStep:"+recordStateModel.ShowTeachStep);
#endif
                }
            }

            audioSource.Play();
            Invoke("StopEffect", audioSource.clip.length);
        }

        private void StopEffect()
        {
            isPlaying = false;
        }

        private void PauseGameSignalEvent(bool pIsPause)
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }
            AudioSource pSource = transform.GetComponentInChildren<AudioSource>();
            if (pSource == null)
            {
                return;
            }

            if (pIsPause)
            {
                pSource.Pause();
            }
            else
            {
                pSource.UnPause();
            }
        }

	}
}
