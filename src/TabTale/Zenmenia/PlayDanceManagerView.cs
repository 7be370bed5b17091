/*
 * Controls the play-dance panel. It slides the panel and the pause button as the dance step
 * changes, loads the item list for a play-dance category from Resources, and can run a first-play
 * teaching tip over that list. A show-effects signal slides the panel in and, 0.2 seconds later,
 * requests a fixed particle list through the same category signal this view handles. The tip runs
 * when ShowTeachStep is 1 and keeps gameData.IsTeachStep set until the record model reports that
 * the first play dance is over.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class PlayDanceManagerView : GameView
    {
        #region Fileds

        public GameObject targetUIParent;               // 默认为这个Object

        private bool isSelfStep;

        private GameObject targetItemsParent;

        public GameObject pauseButtonObj;

        public GameObject secondTipObj;
        public GameObject handParent;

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
        public GameRecordStateModel recordStateModel { get; set; }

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
            // The second tip stays hidden until StartShowTipEffect turns it on.
            secondTipObj.SetActive(false);
            danceStepSignal.AddListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
            gameData.showEffectUISingal.AddListener(ProcessShowUIEvent);

            // Starts hidden and applies the None step at once, so the pause button takes its
            // off-step position.
            targetUIParent.transform.localPosition = hidePos; 
            ProcessDanceStepEvent(DanceStep.None);
        }

        protected override void OnUnRegister()
        {
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
            gameData.showEffectUISingal.RemoveListener(ProcessShowUIEvent);
            base.OnUnRegister();
        }

        /// <summary>
        /// Step有变Event回调
        /// </summary>
        /// <param name="pStep">Target step</param>
        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            isSelfStep = pStep == DanceStep.PlayDance;
            Vector3 targetPos;
            // When showTimes is 1 this handler does not move the panel. The pause button still
            // slides to 60 on this step and to -60 otherwise.
            if (recordStateModel.showTimes != 1)
            {
                targetPos = isSelfStep ? showPos : hidePos;
                LeanTween.moveLocal(targetUIParent, targetPos, 0.2f);
            }
            float xValue = isSelfStep? 60f : -60f;
            LeanTween.moveLocalX(pauseButtonObj, xValue, 0.2f);

            if (isSelfStep)
            {
                if (!isProcessingFlurry)
                {
                    isProcessingFlurry = true;
                }
            }
            else
            {
                if (isProcessingFlurry)
                {
                    isProcessingFlurry = false;
                }
            }
        }

        private void ProcessShowUIEvent()
        {
            LeanTween.moveLocal(targetUIParent, showPos, 0.2f);
            // The coroutine waits for the 0.2-second slide before dispatching. The dispatched
            // PlayDance category comes back into ProcessCategorySelectEvent, which builds the
            // list.
            StartCoroutine(StartProcessForFisrtTime());
        }

        IEnumerator StartProcessForFisrtTime()
        {
            yield return new WaitForSeconds(0.2f);

            gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.PlayDance, "UIPrefabs/Show/Show_Items_Particles");
        }

        /// <summary>
        /// 选中某一专辑的响应回调
        /// </summary>
        /// <param name="pStep">所选步骤</param>
        /// <param name="pName">所选名字</param>
        private void ProcessCategorySelectEvent(DanceStep pStep, string pName)
        {
            if (pStep != DanceStep.PlayDance || string.IsNullOrEmpty(pName))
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
                // A list that has slid in sits at negative x, so it slides back to 80 before it is
                // destroyed.
                if (targetItemsParent.transform.localPosition.x < 0)
                {
                    LeanTween.moveLocalX(targetItemsParent, 80f, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }
                Destroy(targetItemsParent);
            }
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
            // Moved three siblings earlier when possible, so the three children that were last
            // stay after it; for example, index 6 becomes 3.
            if (targetItemsParent.transform.GetSiblingIndex() >= 3)
            {
                targetItemsParent.transform.SetSiblingIndex(targetItemsParent.transform.GetSiblingIndex() - 3);
            }
            targetItemsParent.transform.localPosition = Vector3.right * 80f;
            targetItemsParent.transform.localScale = Vector3.one;
            // Same entry slide as the stage list, but ending at -185.
            LeanTween.moveLocalX(targetItemsParent, -185f, 0.2f);


            // DesignDanceSkillItemView moves ShowTeachStep from 0 to 1 on a tap, and only at that
            // value does the tip appear.
            if (recordStateModel.ShowTeachStep == 1)
            {
                StartCoroutine(StartShowTipEffect());
            }
        }

        IEnumerator StartShowTipEffect()
        {
            yield return new WaitForSeconds(0.2f);
            secondTipObj.SetActive(true);
            // The hand is placed on the first child of the first child of the new list; GetChild
            // fails if the prefab lacks that child.
            handParent.transform.position=targetItemsParent.transform.GetChild(0).GetChild(0).position;
            handParent.SetActive(true);
            // While IsTeachStep is true, DesignDanceSkillItemView lets only its first-skill item
            // respond to presses. The loop checks IsFirstPlayDance once per frame and, when it
            // turns false, clears the flag and hides the tip and hand.
            gameData.IsTeachStep = true;
            while (recordStateModel.IsFirstPlayDance)
            {
                yield return new WaitForEndOfFrame();
            }
            
            gameData.IsTeachStep = false;
            
            secondTipObj.SetActive(false);
            handParent.SetActive(false);
        }

#endregion
    }
}
