/*
 * A draggable dance-move button in a list. A tap selects its animation index, a mostly vertical
 * drag lifts targetMoveObj out of the list and drops it, and a horizontal drag leaves it in place.
 * A tap broadcasts the index on curDanceSkillSelectSignal, which every item hears, so only the
 * matching item runs its shrinking select effect. The lock state comes from the inventory, and a
 * tap on a locked item opens the mini store instead of selecting. While gameData.IsTeachStep is
 * set, only the item marked isFirstSkill reacts to taps and drags are ignored. OnRegister must run
 * before any pointer event, because it records the scale, parent and camera that dragging uses and
 * restores.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

#pragma warning disable 429

namespace TabTale.Zenmenia
{
    public class DesignDanceSkillItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        #region Fileds

        /// <summary>
        /// Animation index this item selects; it is compared against each broadcast index to decide
        /// which item shows as selected.
        /// </summary>
        public int targetAnimIndex;


        private Vector3 recordScale;
        public GameObject targetMoveObj;                // 移动对象
        public GameObject targetDragParent;             // 移动状态父节点
        private GameObject targetRecordParent;          // 移动状态父节点记录

        public GameObject selectEffectObj;              //目标特效

        [SerializeField]
        private bool isSelected;                        // 是否被选择

        [SerializeField]
        private bool isLocked;                          // 是否锁定

        public GameObject mLockekObj;

        public bool neverLocked;

        [SerializeField]
        private bool isAdvanced;                        // 是高级动作

        [SerializeField]
        private float dragAngel = 45f;                  // 滑动角度范围，小于时算横向滑动，大于则算纵向滑动

        [SerializeField]
        private DragDirection dragDir;                  // 滑动方向

        private Camera uiCamera;

        public GameObject imageShield;
        public bool isFirstSkill;
        /// <summary>
        /// Set on every pointer down: 0 while gameData.IsTeachStep is true, 1 otherwise. The drag
        /// handlers read whatever value the latest press left.
        /// </summary>
        private int teachStep;

        #endregion

        #region 计时器

        private float startTime;
        /// <summary>
        /// Set when a drag begins so that the following pointer up is not treated as a tap;
        /// OnPointerUp clears it.
        /// </summary>
        private bool draged;

        #endregion

        #region 鼠标/手指响应

        private float uiCanvasScalerWith = 1366f;
        private float uiGridWith = 1366f;
        private Vector2 startDragPos = Vector2.zero;

        #endregion

        #region Relevant Objects

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public GameShowMiniStoreSignal showMiniStoreSignal {get;set;}

        [Inject]
        public RequestUpdatePriceSignal requestUpdatePriceSignal{get;set;}

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        public bool useScale=true;
        public Vector3 targetScale=Vector3.one*1.1f;
        public Vector3 offSetPos=Vector3.zero;

        bool processSelectEffect;

        #endregion

        #region Event Controlled

        protected override void OnRegister()
        {
            base.OnRegister();
            // OnEndDrag and MoveTargetObj restore the scale and parent recorded here, so they must
            // be captured while the object still sits in its list slot.
            recordScale = targetMoveObj.transform.localScale;
            uiCamera = GetComponentInParent<Camera>();
            targetRecordParent = targetMoveObj.transform.parent.gameObject;
            mLockekObj.SetActive(false);
            selectEffectObj.SetActive(true);
            // Both listeners are removed in OnUnRegister. InitLoackStatus reruns each time the
            // price-update signal fires, so the lock is reread from the inventory then.
            gameData.curDanceSkillSelectSignal.AddListener(ProcessSkillButtonClickEvent);
            requestUpdatePriceSignal.AddListener(InitLoackStatus);
            
            InitLoackStatus();
        }

        protected override void OnUnRegister()
        {
            gameData.curDanceSkillSelectSignal.RemoveListener(ProcessSkillButtonClickEvent);
            requestUpdatePriceSignal.RemoveListener(InitLoackStatus);
            base.OnUnRegister();
        }

        #region Button Event

        public void OnPointerDown(PointerEventData eventData)
        {
            // The first pressed item computes the screen-to-canvas width ratio once and shares it
            // through gameData; for example, a 2732-pixel-wide screen over a 1366-wide canvas
            // gives 2.
            if (gameData.ScreenUIFactor == 0)
            {
                var canvasScaler = GetComponentInParent<CanvasScaler>();
                gameData.ScreenUIFactor = Screen.width / canvasScaler.GetComponent<RectTransform>().GetWidth();
            }

            teachStep = gameData.IsTeachStep ? 0 : 1;
            // During a teaching step, a press on any item except the first skill returns before
            // the click sound. OnPointerUp repeats the same test, so the tap does nothing.
            if (teachStep == 0 && !isFirstSkill)
            {
                return;
            }
            
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick,SoundLayer.Main,false);

            if (imageShield != null)
            {
                imageShield.SetActive(true);
            }

            if (isLocked)
            {
                return;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (imageShield != null)
            {
                imageShield.SetActive(false);
            }

            // A finished drag consumes this release, so dragging an item never also selects it.
            if (draged)
            {
                draged = false;
                return;
            }

            if (teachStep == 0 && !isFirstSkill)
            {
                return;
            }

            // A locked item opens the mini store on the UltimateDance product rather than
            // selecting the move.
            if (isLocked)
            {
                gameData.LimitShowSceneProductId = GameProductId.UltimateDance;
                gameData.isLimitShowScene = true;
                showMiniStoreSignal.Dispatch(false);
                return;
            }


            // Every item, this one included, receives this broadcast in
            // ProcessSkillButtonClickEvent before curDanceSkillIndex is updated, so listeners rely
            // on the argument, not on the stored index.
            gameData.curDanceSkillSelectSignal.Dispatch(targetAnimIndex);
            gameData.curDanceSkillIndex = targetAnimIndex;
            gameData.CheckDanceListItemInitDisByPress(targetMoveObj.transform, GetComponent<Image>().sprite.texture, targetAnimIndex, isAdvanced);

            gameData.curDanceShowAnimSignal.Dispatch(gameData.curDanceSkillIndex);
            // DesignDanceSkillItemView moves ShowTeachStep from 0 to 1 here; PlayDanceManagerView
            // shows its teaching tip only at that value.
            if (recordStateModel.ShowTeachStep == 0)
            {
                recordStateModel.ShowTeachStep = 1;
            }
        }

        #endregion

        public void OnBeginDrag(PointerEventData eventData)
        {
            draged = true;
            startDragPos = eventData.position;
            startTime = Time.time;
            // The direction stays undecided until OnDrag sees enough movement, and InitUiData
            // refreshes the canvas and grid widths for this drag.
            dragDir = DragDirection.None;
            InitUiData();

            if (teachStep == 0)
            {
                if (isFirstSkill)
                {
                    draged = true;
                }
                return;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (teachStep == 0)
            {
                return;
            }
            
            switch (dragDir)
            {
                case DragDirection.None:
                    var dir = eventData.position - startDragPos;

                    // Waits for movement of more than 2 pixels (squared length above 4) before
                    // choosing a direction, so small jitter during a tap picks none.
                    if (Vector2.SqrMagnitude(dir) > 4)
                    {
                        // Taking absolute components folds every direction into 0–90 degrees. For
                        // example, a move of (3, 4) gives about 53 degrees, above the default 45,
                        // so it is vertical; (4, 3) gives about 37 and is horizontal.
                        var angle = Mathf.Atan2(Mathf.Abs(dir.y), Mathf.Abs(dir.x)) * Mathf.Rad2Deg;
                        dragDir = angle > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;
                        if (teachStep == 0)
                        {
                            dragDir = DragDirection.Vertical;
                        }
                        if(isLocked){
                            // A locked item falls back to None, so each later drag event
                            // reevaluates and the item is never lifted.
                            dragDir = DragDirection.None;
                        }
                        if (dragDir == DragDirection.Vertical)
                        {
                            if (useScale)
                            {
                                targetMoveObj.transform.localScale = targetScale;
                            }
                            // From here the object sits under targetDragParent and follows the
                            // pointer until OnEndDrag returns it to the recorded parent.
                            targetMoveObj.transform.SetParent(targetDragParent.transform);
                        }
                    }
                    break;
                // The item does not move during a horizontal drag.
                case DragDirection.Horizontal:
                    break;
                
                case DragDirection.Vertical:
                    // 推放
                    MoveTargetObj(eventData.position);
                    break;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (teachStep == 0)
            {
                return;
            }
            
            // Only a vertical drag counts as a drop. The scale is restored, the drop transform and
            // camera are handed to gameData.CheckDanceListItemInitDis, and then the design-over
            // check is signalled.
            if (dragDir == DragDirection.Vertical)
            {
                if (useScale)
                {
                    targetMoveObj.transform.localScale = recordScale;
                }
                gameData.CheckDanceListItemInitDis(uiCamera, targetMoveObj.transform, GetComponent<Image>().sprite.texture, targetAnimIndex, isAdvanced);
                gameData.checkDesignDanceOverSignal.Dispatch();
            }
            // Runs for every drag direction and puts the object back in its list slot at local
            // zero, whatever happened above.
            MoveTargetObj(eventData.position,true);
        }

        /// <summary>
        /// With pReset, the object returns under its recorded parent at local zero. Otherwise it
        /// goes to the pointer's world position and is then shifted by offSetPos in its own local
        /// space, so the offset scales and rotates with the object; a zero offset leaves it exactly
        /// under the pointer.
        /// </summary>
        private void MoveTargetObj(Vector2 pScreenPos, bool pReset = false)
        {
            if (pReset)
            {
                targetMoveObj.transform.SetParent(targetRecordParent.transform);
                targetMoveObj.transform.localPosition = Vector3.zero;
                return;
            }

            var wordPos = uiCamera.ScreenToWorldPoint(pScreenPos);
            targetMoveObj.transform.position = wordPos;
            targetMoveObj.transform.position = targetMoveObj.transform.TransformPoint(offSetPos);
        }


        #endregion

        #region 自定义函数

        private void SetScrollData(PointerEventData eventData)
        {
        }

        private void InitUiData()
        {
            // When no GridLayoutGroup is among the parents, the grid is searched for among the
            // grandparent's children instead.
            uiCanvasScalerWith = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetWidth();
            // 有可能是横向布局滑动列表，也可能是横向布局滑动列表中，包含一个纵向布局滑动列表
            if (GetComponentInParent<GridLayoutGroup>() == null)
            {
                uiGridWith = transform.parent.parent.GetComponentInChildren<GridLayoutGroup>().GetComponent<RectTransform>().GetWidth();
            }
            else
            {
                uiGridWith = GetComponentInParent<GridLayoutGroup>().GetComponent<RectTransform>().GetWidth();
            }
        }

        /// <summary>
        /// The item is locked unless the inventory holds either the UltimateDance or the
        /// DanceAccess product. neverLocked overrides both, and the lock overlay mirrors the
        /// result.
        /// </summary>
        void InitLoackStatus()
        {
            string ultimateDance = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
            string danceAccess = gameData.GetProductBundleIdentifier(GameProductId.DanceAccess);
            isLocked = !(inventoryStateModel.HasItem(ultimateDance) || inventoryStateModel.HasItem(danceAccess));
            if (neverLocked)
            {
                isLocked = false;
            }
            
            mLockekObj.SetActive(isLocked);
        }

        /// <summary>
        /// 动作Index有变Event回调
        /// </summary>
        /// <param name="pTargetIndex">Target index</param>
        private void ProcessSkillButtonClickEvent(int pTargetIndex)
        {
            // Runs on every item for each selection. The effect coroutine starts only on the
            // change into the selected state, so reselecting the same item does not restart it.
            // Deselection clears processSelectEffect, which ends the coroutine's loop, and sets
            // the fill to zero.
            isSelected = targetAnimIndex == pTargetIndex;
            if(isSelected && !processSelectEffect){
                StartCoroutine(ShowSelectEffect());
            }
            processSelectEffect=isSelected;
            selectEffectObj.GetComponent<Image>().fillAmount = processSelectEffect?selectEffectObj.GetComponent<Image>().fillAmount:0;
        }

        /// <summary>
        /// Sets the fill to 1 and lowers it by 0.125 per second, so it reaches 0 after 8 seconds
        /// and then holds there until the item is deselected.
        /// </summary>
        System.Collections.IEnumerator ShowSelectEffect()
        {
            processSelectEffect=true;
            selectEffectObj.GetComponent<Image>().fillAmount = 1;
            while(processSelectEffect){
                float fillAmount = selectEffectObj.GetComponent<Image>().fillAmount;
                fillAmount-=Time.deltaTime*0.125f;
                fillAmount=Mathf.Clamp(fillAmount,0,1);
                selectEffectObj.GetComponent<Image>().fillAmount=fillAmount;
                yield return new WaitForEndOfFrame();
            }
            processSelectEffect=false;
        }

        #endregion

        #region 结构体

        /// <summary>
        /// None means the drag has not yet moved far enough to be classified.
        /// </summary>
        private enum DragDirection
        {
            None,
            Horizontal,
            Vertical,
        }

        #endregion

    }
}
