/*
 * Plays the object's AudioSource when it is enabled and stops it when it is disabled. Both steps
 * are skipped when the Music layer is muted or there is no AudioSource.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
    public class GamePlayParticleSoundView : GameView
    {
        [Inject]
        public SoundManager soundManager { get; set; }

        void OnEnable()
        {
            PlaySoundEffect(true);
        }
        void OnDisable()
        {
            PlaySoundEffect(false);
        }

        private void PlaySoundEffect(bool pStart)
        {
            // Muting is checked on the Music layer, not Main.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
                return;
            if (GetComponent<AudioSource>() == null)
                return;
            if (pStart)
            {
                GetComponent<AudioSource>().Play();
            }
            else
            {
                GetComponent<AudioSource>().Stop();
            }
        }

    }
}
