/*
 * Reacts to two signals. A gift request plays the gift sound and opens a gift modal, the GiftDance
 * one for the Show scene, with its gift placed at StarPrefab's x and y. It then writes that
 * scene's score into GameData.CurSceneScore, and every scene except Show is also appended to
 * sceneIdList and adds one star. A level-up opens a level popup, using the reward variant at
 * levels 2, 4, 7 and 12 unless the UltimateDance product is owned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TabTale.Zenmenia
{
    public class GameShowGift : GameView
    {
        GameCharacterController gameController;
        private GameObject gift;
        public GameObject StarPrefab;

        #region Injections
        [Inject]
        public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public LevelUpSignal levelUpSignal { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        /// <summary>
        /// A second injection of IModalityManager, used by CreateLevelUpPopup, while ShowGift uses
        /// modalityManager.
        /// </summary>
        [Inject]
        public IModalityManager modlityManager { get; set; }
        #endregion

        #region register and unRegister
        protected override void OnRegister()
        {
            base.OnRegister();
            levelUpSignal.AddListener(CreateLevelUpPopup);
            gameRequestGiftSignal.AddListener(ShowGift);
        }

        protected override void OnUnRegister()
        {
            gameRequestGiftSignal.RemoveListener(ShowGift);
            levelUpSignal.RemoveListener(CreateLevelUpPopup);
            // Listeners are removed first, so ShowGift, which reads StarPrefab, cannot run after
            // these references are cleared.
            gift = null;
            StarPrefab = null;
            gameController = null;
            base.OnUnRegister();
        }
        #endregion
        void ShowGift(GameSceneId sceneID)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.GiftDown, SoundLayer.Main, false);
            if (sceneID == GameSceneId.Show)
            {
                IModalHandle modal = modalityManager.Add(new AppModalHandle("UIPrefabs/Common/GiftDance", IModalMaskType.NonMasked), true);
                // Finds the gift under the modal parent by its "(Clone)" instance name, copies
                // only StarPrefab's x and y and sets z to zero.
                modal.Parent.transform.Find("GiftDance(Clone)/Gift/Gift").localPosition = new Vector3(StarPrefab.transform.localPosition.x, StarPrefab.transform.localPosition.y, 0f);
            }
            else
            {
                IModalHandle modal = modalityManager.Add(new AppModalHandle("UIPrefabs/Common/Gift", IModalMaskType.NonMasked), true);
                modal.Parent.transform.Find("Gift(Clone)/Gift/Gift").localPosition = new Vector3(StarPrefab.transform.localPosition.x, StarPrefab.transform.localPosition.y, 0f);
            }

            // Scenes not listed leave CurSceneScore unchanged.
            switch (sceneID)
            {
                case GameSceneId.Dress:
                    gameController = GameObject.Find("MainCharacter").GetComponent<GameCharacterController>();
                    gameData.CurSceneScore = gameController.GetDressScore();
                    // Outside the GotSocialML flow the computed dress score is replaced by a fixed
                    // 160, though GetDressScore still runs.
                    if (recordStateModel.flowStatus != FlowStatus.GotSocialML)
                    {
                        gameData.CurSceneScore = 160;
                    }

                    break;
                case GameSceneId.MakeUp:
                    gameData.CurSceneScore = gameData.GetMakeupScore();
                    break;
                case GameSceneId.Spa:
                    // Spa and HairSalon both score a fixed 600.
                    gameData.CurSceneScore = 600;
                    break;
                case GameSceneId.HairSalon:
                    gameData.CurSceneScore = 600;
                    break;
                case GameSceneId.Nail:
                    gameData.CurSceneScore = gameData.GetNailScore();
                    break;
                case GameSceneId.School:
                    gameData.CurSceneScore = gameData.GetSchoolScore();
                    break;
                case GameSceneId.Show:
                    gameData.CurSceneScore = gameData.TotalDanceScore;
                    break;
            }
            // Show sets a score but adds no star or list entry. A repeated non-Show scene is added
            // again and earns another star.
            if (sceneID != GameSceneId.Show)
            {
                gameData.sceneIdList.Add(sceneID);
                recordStateModel.currentStar += 1;
            }



        }

        void CreateLevelUpPopup()
        {
            string bundleId = gameData.GetProductBundleIdentifier(GameProductId.UltimateDance);
            bool isBought = inventoryStateModel.HasItem(bundleId);
            // Owners of UltimateDance always get the plain popup, whatever their level.
            if (isBought)
            {
                modlityManager.Add(new AppModalHandle("UIPrefabs/Common/LevelPopup", IModalMaskType.NonMasked), true);
            }
            else
            {
                    // For example, level 4 without the product opens LevelPopupWithReward, while
                    // level 5 opens LevelPopup.
                    if (recordStateModel.levelValue == 2 || recordStateModel.levelValue == 4 || recordStateModel.levelValue == 7 || recordStateModel.levelValue == 12)
                    {
                        modlityManager.Add(new AppModalHandle("UIPrefabs/Common/LevelPopupWithReward", IModalMaskType.NonMasked), true);
                    }
                    else
                    {
                        modlityManager.Add(new AppModalHandle("UIPrefabs/Common/LevelPopup", IModalMaskType.NonMasked), true);
                    }
            }

        }
    }


}
