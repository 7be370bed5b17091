/*
 * Slides the stage-design panel in or out as the dance step changes, and fills it with an item
 * list loaded from Resources when a stage category is chosen. Step changes also move the home
 * button and toggle the chosen-state background. A new category selection replaces the previous
 * list through a slide-out, destroy and slide-in sequence. When stage design is signalled as
 * finished, the next button pops in with a particle burst and then pulses.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class DesignStageManagerView : GameView
    {
        #region Fileds

        public GameObject targetUIParent;               // 默认为这个Object
        public GameObject chooseBg;                     // 选中状态背景板

        private bool isSelfStep;

        private GameObject targetItemsParent;

        public GameObject targetHomeButton;

        public GameObject targetNextButton;

        public GameObject particleEffect;                 // Fad夸张特效

        public Vector3 showPos = Vector3.zero;           // 显示状态位置
        public Vector3 hidePos = Vector3.right * 400;    // 隐藏状态位置

        private bool isProcessingFlurry;                // 是否正在执行浮动效果

        #endregion

        #region Relevant Objects

        [Inject]
        public ProcessDanceStepSignal danceStepSignal { get; set; }

        [Inject]
        public GameData gameData{ get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        #endregion

        #region Event Controlled

        protected override void OnRegister()
        {
            base.OnRegister();
            if (targetUIParent == null)
            {
                targetUIParent = gameObject;
            }

            danceStepSignal.AddListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
            gameData.checkDesignStageOverSignal.AddListener(ProcessDesignStageOverEvent);

            // Starts hidden and runs the step handler once with None, so the home button and
            // background match the no-step state before any signal arrives.
            targetUIParent.transform.localPosition = hidePos;
            ProcessDanceStepEvent(DanceStep.None);
        }

        protected override void OnUnRegister()
        {
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
            gameData.checkDesignStageOverSignal.RemoveListener(ProcessDesignStageOverEvent);
            base.OnUnRegister();
        }

        /// <summary>
        /// Step有变Event回调
        /// </summary>
        /// <param name="pStep">Target step</param>
        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            // The home button's x is 60 while the stage is being designed. Otherwise it is -60 for
            // PlayDance, DesignDance and Start, and 60 for any other step.
            isSelfStep = pStep == DanceStep.DesignStage;
            targetUIParent.transform.localPosition = isSelfStep ? showPos : hidePos;

            chooseBg.SetActive(isSelfStep);
            if (isSelfStep)
            {
                targetHomeButton.transform.localPosition = new Vector3(60, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);
                if (!isProcessingFlurry)
                {
                    isProcessingFlurry = true;
                }
            }
            else
            {
                float xValue = pStep == DanceStep.PlayDance||pStep==DanceStep.DesignDance||pStep==DanceStep.Start ? -60f : 60f;
                targetHomeButton.transform.localPosition = new Vector3(xValue, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);

                if (isProcessingFlurry)
                {
                    isProcessingFlurry = false;
                }
            }
        }

        /// <summary>
        /// 编舞台设计阶段结束回调（开始点击）
        /// </summary>
        private void ProcessDesignStageOverEvent()
        {
            // The button collapses to zero scale and the particle effect spawns at its position on
            // its layer. Cancelling the button's earlier tweens first keeps an old pulse from
            // fighting the new scale-up.
            targetNextButton.transform.localScale = Vector3.zero;

            var effectObj = Instantiate(particleEffect);
            effectObj.layer = targetNextButton.layer;
            effectObj.transform.localScale = Vector3.one;
            effectObj.transform.position = targetNextButton.transform.position;

            LeanTween.cancel(targetNextButton);
            // Grows elastically to 0.9 over one second; PingpongAnim then loops the scale between
            // 0.9 and 1.0 with one-second legs.
            LeanTween.scale(targetNextButton, Vector3.one * 0.9f, 1).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
        }

        private void PingpongAnim()
        {
            LeanTween.scale(targetNextButton, Vector3.one * 1.0f, 1).setLoopPingPong();
        }

        /// <summary>
        /// 选中某一专辑的响应回调
        /// </summary>
        /// <param name="pStep">所选步骤</param>
        /// <param name="pName">所选名字</param>
        private void ProcessCategorySelectEvent(DanceStep pStep, string pName)
        {
            // Only selections for the design-stage step are handled here; selections for other
            // steps are ignored.
            if (pStep != DanceStep.DesignStage || string.IsNullOrEmpty(pName))
            {
                return;
            }

            StartCoroutine(CreateItemsPrefab(pName));
        }

        private IEnumerator CreateItemsPrefab(string pName)
        {

            // 先销毁掉之前创建的东西
            if (targetItemsParent != null)
            {
                // A list that has slid in sits at negative x, so it first slides back to 80 and
                // waits the 0.2 seconds before it is destroyed.
                if (targetItemsParent.transform.localPosition.x < 0)
                {
                    LeanTween.moveLocalX(targetItemsParent, 80f, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }
                Destroy(targetItemsParent);
            }
            // A path with no prefab ends the coroutine quietly and leaves no list.
            var pResPrefab = Resources.Load(pName, typeof(GameObject)) as GameObject;

            if (pResPrefab == null)
            {
                yield break;
            }

            targetItemsParent = Instantiate(pResPrefab);
            if (targetItemsParent == null)
            {
                Debug.LogError("Prefab is not exit ! path : " + pName);
                yield break;
            }
            targetItemsParent.transform.SetParent(transform);
            // The list is appended as the last child and then moved three places earlier, so the
            // three children that were last stay drawn over it; for example, index 6 becomes 3.
            // Below index 3 it keeps its place.
            if (targetItemsParent.transform.GetSiblingIndex() >= 3)
            {
                targetItemsParent.transform.SetSiblingIndex(targetItemsParent.transform.GetSiblingIndex() - 3);
            }
            // Enters at x 80 and slides to -200 over 0.2 seconds; the negative x is what the
            // slide-out test above relies on.
            targetItemsParent.transform.localPosition = Vector3.right * 80f;
            targetItemsParent.transform.localScale = Vector3.one;
            LeanTween.moveLocalX(targetItemsParent, -200f, 0.2f);
        }

        #endregion
    }
}
