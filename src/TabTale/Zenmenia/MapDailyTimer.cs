/*
 * Counts down the controller's daily remaining time once a second while the Restaurant scene stays
 * locked, then hides every marker transform. Start runs the loop on the injected controller rather
 * than on this view.
 */
using System.Collections;

using UnityEngine;

namespace TabTale.Zenmenia
{
    public class MapDailyTimer : GameView
    {
        [Inject]
        public GameMainController mainCtrl { get; set; }

        public TextMesh text;
        public Transform[] trans;

        protected override void Start()
        {
            base.Start();
            // A coroutine started on mainCtrl keeps running after this view is destroyed, which is
            // why the loop checks text and the view for null.
            mainCtrl.StartCoroutine(UpdateRemainingTimeLabel());
        }

        private IEnumerator UpdateRemainingTimeLabel()
        {
            var remainingTime = mainCtrl.dailyRemaining;
            Debug.LogWarning("remainingTime : " + remainingTime.TotalSeconds);
            while (remainingTime.TotalSeconds > 0 && mainCtrl.GetSceneIsLocked(GameSceneId.Restaurant))
            {
                if (text == null)
                    yield break;
                // With 3725 seconds left this shows 01:02:05. Hours excludes whole days.
                string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                text.text = timeText;
                yield return new WaitForSeconds(1.0f);
                remainingTime = mainCtrl.dailyRemaining;
            }
            // Reached once time runs out or Restaurant unlocks; a destroyed view has no markers left.
            if (this == null)
                yield break;
            for (int i = 0; i < trans.Length; i++)
            {
                trans[i].gameObject.SetActive(false);
            }
        }
    }
}
