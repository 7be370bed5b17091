/*
 * Moves the game to another scene. A request for the store opens the store modal and does not
 * switch scenes. For any other target, if no transition is running, the command retains itself,
 * records the previous and current scene ids, and starts a coroutine on the main controller. The
 * coroutine shows a transition object, switches the scene, may show an interstitial ad, waits for
 * any external delay, then cleans up. Signal listeners set flags that the coroutine polls every
 * frame. OnSceneLoadFinished removes the listeners, marks the transition finished and releases the
 * command, so it has to run last.
 */
using System;
using UnityEngine;
using System.Collections;
using TabTale.Publishing;
using TabTale;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameLoadLevelButtonCommand : Command
    {
        [Inject]
        public GameData mData { get; set; }
        [Inject]
        public GameMainController mainCtrl { get; set; }
        [Inject]
        public GameSceneId targetSceneId { get; set; }
        [Inject]
        public GameDelayLoadLevelSignal delaySignal { get; set; }
        [Inject]
        public GameLoadLevelFinishedSignal fishedSignal { get; set; }
        [Inject]
        public RequestInterstitialSignal requestInterstitialSignal { get; set; }
        [Inject]
        public LocationClosedSignal interstitialAdResultSignal { get; set; }
        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }
        [Inject]
        public ILocationManager locationManager { get; set; }
        [Inject]
        public GameSceneLockMaskSignal lockMaskSignal { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameShowNormalStoreSignal showNormalStoreSignal { get; set; }

        /// <summary>
        /// Resolved from GameData in Execute and passed to SwitchScene by the coroutine.
        /// </summary>
        string targetSceneName;
        /// <summary>
        /// Resources path of the transition prefab that stays on screen through the switch.
        /// </summary>
        string targetSceneTransitionResName = "UI Scene Transition";
        /// <summary>
        /// Set by OnInterstitialAdResutl; the coroutine waits on it while an ad is showing.
        /// </summary>
        bool mIsInterstitlaAdClosed = false;
        /// <summary>
        /// Driven by delaySignal; while true, the coroutine holds just before it destroys the
        /// transition object.
        /// </summary>
        bool delayLoadLevel = false;
        /// <summary>
        /// Set by OnNewSceneLoaded; the coroutine waits on it after SwitchScene.
        /// </summary>
        bool isNewSceneLoaded = false;
        public override void Execute()
        {
            UnityEngine.Debug.LogWarning("Scene ID = " + targetSceneId);
            // The store is a modal and not a scene, so this path returns before Retain and adds no
            // listeners.
            if (targetSceneId == GameSceneId.Store)
            {
                showNormalStoreSignal.Dispatch();
                return;
            }

            // first checking whether the previous scene transition has finished
            if (!mainCtrl.SceneTranstionFinished)
            {
                // A request made while a transition is running is dropped, not queued.
                return;
            }

            // Keeps the command alive while the coroutine runs; it is balanced by Release in
            // OnSceneLoadFinished.
            Retain();

            delaySignal.AddListener(OnDelayLoadLevelSignalEvent);
            // lastSceneId must be set here because the Map check below and the CoverPage case in
            // the coroutine both read it.
            mData.lastSceneId = mData.currentSceneId;
            mData.currentSceneId = targetSceneId;

            if (targetSceneId == GameSceneId.Map)
            {
                // Returning to the map from one of these activity scenes adds that scene to
                // RateusSceneList once, and only if it is not locked.
                if (mData.lastSceneId == GameSceneId.Clinic || mData.lastSceneId == GameSceneId.Dress
                    || mData.lastSceneId == GameSceneId.HairSalon || mData.lastSceneId == GameSceneId.MakeUp
                    || mData.lastSceneId == GameSceneId.PhotoStudio || mData.lastSceneId == GameSceneId.Nail
                    || mData.lastSceneId == GameSceneId.Spa || mData.lastSceneId == GameSceneId.Restaurant
                    || mData.lastSceneId == GameSceneId.School || mData.lastSceneId == GameSceneId.CoverShoot)
                {
                    if (!mainCtrl.GetSceneIsLocked(mData.lastSceneId) && !mData.RateusSceneList.Contains(mData.lastSceneId))
                    {
                        mData.RateusSceneList.Add(mData.lastSceneId);
                    }
                }
            }

            targetSceneName = mData.GetSceneName(targetSceneId);

            // Command is not a MonoBehaviour, so the coroutine is hosted on the main controller.
            mainCtrl.StartCoroutine(LoadNewSceneProcess());

            interstitialAdResultSignal.AddListener(OnInterstitialAdResutl);
        }

        private IEnumerator LoadNewSceneProcess()
        {
            // Cleared first so that every further Execute returns early until OnSceneLoadFinished
            // sets it again.
            mainCtrl.SceneTranstionFinished = false;

            isNewSceneLoaded = false;

            // DontDestroyOnLoad keeps the transition object through the scene switch; it is
            // destroyed explicitly near the end.
            GameObject pTransition = GameObject.Instantiate(Resources.Load(targetSceneTransitionResName, typeof(GameObject))) as GameObject;

            GameObject.DontDestroyOnLoad(pTransition);

            mainCtrl.SceneEndSignl.Dispatch(targetSceneId);

            // Listeners of the scene-end signal can hold the switch by keeping DelaySceneEndSignal
            // set.
            while (mainCtrl.DelaySceneEndSignal)
            {
                yield return new WaitForEndOfFrame();
            }

            // Subscribed before SwitchScene so the load event cannot be missed, and unsubscribed
            // right after it fires.
            GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;

            GameApplication.Instance.SceneManager.SwitchScene(targetSceneName);

            while (!isNewSceneLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;

            soundManager.StopSoundLayer(SoundLayer.Main);

            yield return new WaitForEndOfFrame();

            // The NoAds product id is checked in the inventory; a player who owns it never sees
            // this ad.
            string pNoAdsId = mData.GetProductBundleIdentifier(GameProductId.NoAds);
            bool pNeedShowInsterstital = false;
            switch (targetSceneId)
            {
                case GameSceneId.Map:
                case GameSceneId.Dress:
                case GameSceneId.Spa:
                case GameSceneId.MakeUp:
                case GameSceneId.Show:
                case GameSceneId.HairSalon:
                case GameSceneId.Clinic:
                case GameSceneId.Nail:
                case GameSceneId.School:
                case GameSceneId.CoverShoot:
                    pNeedShowInsterstital = true;
                    break;
                // CoverPage gets an ad only when coming from Map; for example Map to CoverPage
                // qualifies, while any other scene to CoverPage does not.
                case GameSceneId.CoverPage:
                    if (mData.lastSceneId == GameSceneId.Map)
                        pNeedShowInsterstital = true;
                    break;
                default:
                    break;
            }
            if (pNeedShowInsterstital && mainCtrl.shouldShowInsterstitial
                && locationManager.IsReady(ApplicationLocation.SceneTransitions)
                && !inventoryStateModel.HasItem(pNoAdsId))
            {
                mIsInterstitlaAdClosed = false;

                // The music mute state is saved before muting everything; afterwards all layers
                // are unmuted only if music was not muted, so a player who muted music stays
                // muted.
                bool pAudioMuteStatus = soundManager.IsLayerMuted(SoundLayer.Music);
                soundManager.MuteAllLayers();
                locationManager.Show(ApplicationLocation.SceneTransitions);

                // There is no timeout; the loop ends only when a close result for the Interstitial
                // or SceneTransitions location arrives.
                while (!mIsInterstitlaAdClosed)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (!pAudioMuteStatus)
                {
                    soundManager.UnMuteAllLayers();
                }
                soundManager.StopSoundLayer(SoundLayer.Main);
            }

            // A fixed one-second pause, then any delay requested through delaySignal is honoured.
            yield return new WaitForSeconds(1.0f);

            while (delayLoadLevel)
            {
                yield return new WaitForEndOfFrame();
            }

            GameObject.Destroy(pTransition);
            yield return new WaitForEndOfFrame();

            // Runs after the transition object is destroyed, so its assets can also be unloaded.
            Resources.UnloadUnusedAssets();

            GC.Collect();

            // currentSceneId equals targetSceneId at this point, so the message depends on the
            // scene just entered.
            AddPhoneMessage();

            yield return new WaitForEndOfFrame();

            OnSceneLoadFinished();
        }

        private void OnInterstitialAdResutl(LocationResult pLocationResult)
        {
            // Close results for any other location are ignored.
            if (pLocationResult.location == ApplicationLocation.Interstitial || pLocationResult.location == ApplicationLocation.SceneTransitions)
            {

                mIsInterstitlaAdClosed = true;
            }
        }

        private void OnSceneLoadFinished()
        {
            delaySignal.RemoveListener(OnDelayLoadLevelSignalEvent);
            interstitialAdResultSignal.RemoveListener(OnInterstitialAdResutl);

            fishedSignal.Dispatch();

            mainCtrl.SceneTranstionFinished = true;

            // Dispatches the lock mask signal with true once the new scene is ready.
            lockMaskSignal.Dispatch(true);

            Release();
        }

        private void OnDelayLoadLevelSignalEvent(bool pDelay)
        {
            delayLoadLevel = pDelay;
        }

        /// <summary>
        /// Sets curMsg for Dress, MakeUp, and Spa (Spa only when the current scene is not locked);
        /// every other scene leaves curMsg unchanged.
        /// </summary>
        private void AddPhoneMessage()
        {
            switch (mData.currentSceneId)
            {
                case GameSceneId.Dress:
                    mData.curMsg = PhoneMsgType.EndDress;
                    break;
                case GameSceneId.Nail:
                case GameSceneId.Clinic:
                    break;
                case GameSceneId.MakeUp:
                    mData.curMsg = PhoneMsgType.EndMakeUp;
                    break;
                case GameSceneId.Spa:
                    if (!mainCtrl.getCurSceneLock)
                    {
                        mData.curMsg = PhoneMsgType.EndSpa;
                    }
                    break;
                case GameSceneId.School:
                    break;
                default:
                    break;
            }
        }

        private void OnNewSceneLoaded(string pSceneName)
        {
            UnityEngine.Debug.LogWarning("New Scene Loaded! " + pSceneName);
            isNewSceneLoaded = true;
        }
    }
}
