/*
 * Tests the map screen and scene loading by driving both through signals and simulated time. Boot
 * registers the transition, the modal and popup prefabs and the sound clips that a scene change
 * uses. Map wires the map manager's fields to bare UI objects plus one Spa venue button. Loads
 * captures GameLoadLevelSignal dispatches so a test can tell whether a scene change was requested,
 * and Layer reads the AudioSource on a named root child for sound checks. The tests then dispatch
 * drag gestures, venue ids, phone message closes, name buttons and level loads, and advance Engine
 * time so reveals, transitions and popups can finish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using Xunit;

public class MapJobsTests
{
    // Boot plus what a scene change loads: the transition prefab and the modal prefabs.
    static GameRoot Boot()
    {
        GameRoot r = Kit.Boot();
        foreach (string p in new[] { "UI Scene Transition", "UIPrefabs/Common/NormalStorePrefab", "UIPrefabs/Map/RankBackground",
            "UIPrefabs/Map/VideoBackground", "UIPrefabs/Common/RateUsPrefab" }) Kit.Prefab(p);
        // The phone popup gets a RectTransform because it ends up as a child of the map's anchor.
        Kit.Prefab("PhoneMessage/MobileMessagePopup").AddComponent<RectTransform>();
        // Clips are registered under Sounds/ using the names that the Layer clip checks compare
        // against.
        foreach (string s in new[] { "MapBgMusic", "CommonButtonClick", "BuildingButtonClick" })
            Engine.AddResource("Sounds/" + s, new AudioClip { length = 1f });
        return r;
    }

    /// <summary>
    /// Sound layers are children of the root, named SoundLayer_ followed by the enum name.
    /// </summary>
    static AudioSource Layer(SoundLayer l) { return Kit.Root.transform.Find("SoundLayer_" + l).GetComponent<AudioSource>(); }

    /// <summary>
    /// Subscribe before acting; the list then receives every requested scene in order.
    /// </summary>
    static List<GameSceneId> Loads()
    {
        List<GameSceneId> l = new List<GameSceneId>();
        Kit.Get<GameLoadLevelSignal>().AddListener(l.Add);
        return l;
    }

    // The map screen's minimal objects (after Kit.Boot()): uiCamera (Camera) with a child "Canvas - UI"
    // (RectTransform); phone (Image); starProcessImage (Image); starText, fansText, rankText (Text);
    // moveParent, topLeft, imageTopLeft (GameObjects: the x gap of the last two is the scroll half-range);
    // UIMapMiddleTrans, mFingerGestureTrans, buttonParent (venue buttons under it), archor (phone popup parent)
    // (Transforms); mapStar (7 inactive GameObjects: School, Spa, MakeUp, HairSalon, Nail, Dress, Clinic);
    // starAnima (Animation); starEnoughPar (inactive GameObject). Resources: "PhoneMessage/MobileMessagePopup"
    // (with a RectTransform) when a message opens, "Sounds/MapBgMusic" (AudioClip) for the music.
    static GameImageMapSceneManager Map(out GameLoadLevelMapButtonView button)
    {
        Transform ui = new GameObject("UI").transform;
        // Local helper: every map part is a child of UI and active unless told otherwise. The
        // stars and the star-enough mark start inactive so their reveal can be observed.
        GameObject Go(string n, bool on = true) { GameObject g = Kit.Child(ui, n); g.SetActive(on); return g; }
        Camera cam = Go("UICamera").AddComponent<Camera>();
        Kit.Child(cam.transform, "Canvas - UI").AddComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        GameObject parent = Go("Buttons");
        // The only venue button sits under the buttons parent handed to the manager and targets
        // Spa; tests read its allowTouch flag.
        button = Kit.Make<GameLoadLevelMapButtonView>("Spa", b => b.targetSceneId = GameSceneId.Spa, parent.transform);
        return Kit.Make<GameImageMapSceneManager>("Map", m =>
        {
            m.uiCamera = cam; m.buttonParent = parent.transform;
            m.phone = Go("Phone"); m.phone.AddComponent<Image>();
            m.starProcessImage = Go("Bar").AddComponent<Image>();
            m.starText = Go("StarText").AddComponent<Text>();
            m.fansText = Go("Fans").AddComponent<Text>();
            m.rankText = Go("Rank").AddComponent<Text>();
            m.moveParent = Go("MoveParent"); m.topLeft = Go("TopLeft"); m.imageTopLeft = Go("ImageTopLeft");
            // imageTopLeft at x 5 against topLeft at 0 gives a scroll half-range of 5, which is
            // the clamp the drag test hits.
            m.imageTopLeft.transform.position = new Vector3(5, 0, 0);
            m.UIMapMiddleTrans = Go("Middle").transform; m.mFingerGestureTrans = Go("Finger").transform;
            m.archor = Go("Anchor").transform;
            // Seven stars, in the order listed in the comment above the method.
            m.mapStar = Enumerable.Range(0, 7).Select(i => Go("Star" + i, false)).ToArray();
            m.starAnima = Go("StarAnim").AddComponent<Animation>();
            m.starEnoughPar = Go("StarEnough", false);
        });
    }

    [Fact]
    public void MapStartShowsRecordAndRevealsFinishedScenesStars()
    {
        Boot();
        GameData data = Kit.Get<GameData>();
        GameMainController ctrl = Kit.Get<GameMainController>();
        Kit.Get<GameRecordStateModel>().fansValue = 8000;
        // One star against a target of two gives a half-filled bar, since 1 / 2 = 0.5.
        data.lastStarCount = 1;
        // School and Dress are finished scenes waiting for their stars, at indexes 0 and 5 in
        // mapStar.
        data.sceneIdList.AddRange(new[] { GameSceneId.School, GameSceneId.Dress });
        bool clickable = false;
        Kit.Get<CanClickButtonSignal>().AddListener(() => clickable = true);
        GameLoadLevelMapButtonView button;
        GameImageMapSceneManager map = Map(out button);
        // On the first frame the music loops, the texts and bar are filled and School's star is
        // already on. Dress's star is still waiting, and input stays closed.
        Engine.Step();
        Assert.Equal("MapBgMusic", Layer(SoundLayer.Music).clip.name);
        Assert.True(Layer(SoundLayer.Music).loop);
        Assert.Equal(("8000", "3", "1 / 2"), (map.fansText.text, map.rankText.text, map.starText.text));
        Assert.Equal(0.5f, map.starProcessImage.fillAmount);
        Assert.True(map.mapStar[0].activeSelf);
        Assert.False(map.mapStar[5].activeSelf);
        Assert.False(button.allowTouch || ctrl.isCanDrag);
        // By 1.1 s the Dress star is revealed, but the list has not been cleared yet and input
        // stays closed.
        Engine.Run(1.1f);
        Assert.True(map.mapStar[5].activeSelf);
        Assert.Equal(2, data.sceneIdList.Count);
        Assert.False(clickable);
        // By 2.1 s the list is empty and CanClickButton has fired, opening the button and the
        // drag.
        Engine.Run(1f);
        Assert.Empty(data.sceneIdList);
        Assert.True(clickable && button.allowTouch && ctrl.isCanDrag);
        Assert.Equal(new[] { true, false, false, false, false, true, false }, map.mapStar.Select(s => s.activeSelf));
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void StarTargetIsTwoBeforeAShowThreeAfterAndFullWhenUltimateDanceIsBought()
    {
        // Each case boots afresh with currentStar 1. One completed show gives a target of 3, and
        // the Ultimate Dance purchase shows 3 / 3 even with no show.
        foreach (var (shows, bought, bar) in new[] { (1, false, "1 / 3"), (0, true, "3 / 3") })
        {
            Boot();
            GameRecordStateModel rec = Kit.Get<GameRecordStateModel>();
            rec.currentStar = 1;
            rec.ShowCompleteTimes = shows;
            if (bought) Unibiller.RecordPurchase(Kit.Get<GameData>().GetProductBundleIdentifier(GameProductId.UltimateDance));
            GameLoadLevelMapButtonView button;
            GameImageMapSceneManager map = Map(out button);
            Engine.Step();
            Assert.Equal(bar, map.starText.text);
        }
    }

    [Fact]
    public void MapDragMovesWithinRangeAndVenueIdsLoadScenes()
    {
        Boot();
        GameMainController ctrl = Kit.Get<GameMainController>();
        List<GameSceneId> loads = Loads();
        GameLoadLevelMapButtonView button;
        GameImageMapSceneManager map = Map(out button);
        Engine.Run(2.1f);   // input opens after the entry reveal
        DragGestureSignal drag = Kit.Get<DragGestureSignal>();
        // A 30 px drag moves the finger transform to x 0.6, which is 0.02 per pixel.
        drag.Dispatch(new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = new Vector2(30, 0) });
        Assert.Equal(0.6f, map.mFingerGestureTrans.position.x, 3);
        // While a drag is in progress, clicking the venue button does not load anything.
        button.OnPointerClick(null);
        Assert.Empty(loads);
        // A -3000 px drag would reach -60 at 0.02 per pixel, but it clamps at -5, the half-range
        // set up in Map.
        drag.Dispatch(new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = new Vector2(-3000, 0) });
        Assert.Equal(-5f, map.mFingerGestureTrans.position.x, 3);
        // The button is scaled up before the drag finishes, to show that finishing resets its
        // scale and opens touch again.
        button.transform.localScale = new Vector3(2, 2, 2);
        drag.Dispatch(new DragGesture { Phase = ContinuousGesturePhase.Finished });
        Assert.True(button.allowTouch);
        Assert.Equal(Vector3.one, button.transform.localScale);

        SendGameSceneIdSignal send = Kit.Get<SendGameSceneIdSignal>();
        // Store opens its popup in place and leaves drag and touch on, although Store still goes
        // to the load signal.
        send.Dispatch(GameSceneId.Store);
        Assert.True(ctrl.isCanDrag && button.allowTouch);
        Assert.NotNull(GameObject.Find("NormalStorePrefab(Clone)"));
        // Dress, once the drag finishes, closes input and requests a load; 0.2 s later the Dressup
        // scene is active.
        send.Dispatch(GameSceneId.Dress);
        drag.Dispatch(new DragGesture { Phase = ContinuousGesturePhase.Finished });
        Assert.False(ctrl.isCanDrag || button.allowTouch);
        Assert.Equal(new[] { GameSceneId.Store, GameSceneId.Dress }, loads);
        Engine.Run(0.2f);
        Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void PhoneMessageCloseBackNamesStarsAndRateUsOnTheMap()
    {
        Boot();
        GameData data = Kit.Get<GameData>();
        GameRecordStateModel rec = Kit.Get<GameRecordStateModel>();
        GameMainController ctrl = Kit.Get<GameMainController>();
        List<GameSceneId> loads = Loads();
        GameLoadLevelMapButtonView button;
        GameImageMapSceneManager map = Map(out button);
        Engine.Run(2.1f);   // input opens after the entry reveal
        GamePhoneMessageDestorySignal closed = Kit.Get<GamePhoneMessageDestorySignal>();
        // Closing rank or video messages opens their backgrounds on the map instead of loading
        // those scenes.
        closed.Dispatch(GameSceneId.Rank, PhoneMsgType.ShowRank);
        closed.Dispatch(GameSceneId.Video, PhoneMsgType.ShowRank);
        Assert.NotNull(GameObject.Find("RankBackground(Clone)"));
        Assert.NotNull(GameObject.Find("VideoBackground(Clone)"));
        Assert.True(data.isShowRankPar);
        Assert.Empty(loads);

        GameCommonNameButtonSignal names = Kit.Get<GameCommonNameButtonSignal>();
        // An unknown name does nothing; VideoExit ends the first flow without requesting a load.
        names.Dispatch("Other");
        names.Dispatch("VideoExit");
        Assert.False(rec.isFirstFlow);
        Assert.Empty(loads);

        // Two stars against a target of two give a full bar, the star-enough effect and the
        // StarEnough message.
        data.lastStarCount = 2;
        Kit.Get<MapStarFlyFinishSignal>().Dispatch();
        Assert.Equal(("2 / 2", 1f), (map.starText.text, map.starProcessImage.fillAmount));
        Assert.True(map.starEnoughPar.activeSelf);
        Assert.Equal(PhoneMsgType.StarEnough, data.curMsg);

        // Rate us needs both the flag and a non-empty scene list; it then opens on the next frame
        // and clears the list.
        data.canShowRateUs = true;
        Engine.Step();
        Assert.Null(GameObject.Find("RateUsPrefab(Clone)"));
        data.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Spa });
        Engine.Step();
        Assert.NotNull(GameObject.Find("RateUsPrefab(Clone)"));
        Assert.Empty(data.RateusSceneList);

        // Closing FirstPlay moves the message to FirstPlayNext, whose popup appears under the
        // anchor after 0.25 s and blocks drag.
        closed.Dispatch(GameSceneId.None, PhoneMsgType.FirstPlay);
        Assert.Equal(PhoneMsgType.FirstPlayNext, data.curMsg);
        Assert.Equal(0, map.archor.childCount);
        Engine.Run(0.25f);
        Assert.Equal("MobileMessagePopup(Clone)", map.archor.GetChild(0).name);
        Assert.False(ctrl.isCanDrag);
        Assert.Empty(loads);
        // Closing with EndDress requests a load of the scene it carries.
        closed.Dispatch(GameSceneId.Dress, PhoneMsgType.EndDress);
        Assert.Equal(new[] { GameSceneId.Dress }, loads);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void MapBackButtonLoadsTheCoverPage()
    {
        Boot();
        List<GameSceneId> loads = Loads();
        GameLoadLevelMapButtonView button;
        Map(out button);
        Engine.Step();
        // The back button is ignored while drag is disabled and loads the cover page once drag is
        // allowed.
        Kit.Get<GameMainController>().isCanDrag = false;
        Kit.Get<GameCommonNameButtonSignal>().Dispatch("MapBackButtonEvent");
        Assert.Empty(loads);
        Kit.Get<GameMainController>().isCanDrag = true;
        Kit.Get<GameCommonNameButtonSignal>().Dispatch("MapBackButtonEvent");
        Assert.Equal(new[] { GameSceneId.CoverPage }, loads);
    }

    [Fact]
    public void VenueButtonsPlayTheirSoundAndSendTheirScene()
    {
        Boot();
        GameData data = Kit.Get<GameData>();
        List<GameSceneId> loads = Loads(), sent = new List<GameSceneId>();
        Kit.Get<SendGameSceneIdSignal>().AddListener(sent.Add);
        // The entry type starts as Phone so the test can see the map button switch it to Map.
        data.entryType = EntryFromType.Phone;
        var mapButton = Kit.Make<GameLoadLevelMapButtonView>("Spa", b => { b.targetSceneId = GameSceneId.Spa; b.AudioType = "BuildingButtonClick"; });
        // A map venue button plays its own sound and sends its scene id instead of loading the
        // scene.
        mapButton.OnPointerClick(null);
        Assert.Equal("BuildingButtonClick", Layer(SoundLayer.Main).clip.name);
        Assert.Equal(EntryFromType.Map, data.entryType);
        Assert.Equal(new[] { GameSceneId.Spa }, sent);
        Assert.Empty(loads);

        // A layer-2 button that also reacts to Escape.
        var button = Kit.Make<GameLoadLevelButtonView>("Nail", b => { b.targetSceneId = GameSceneId.Nail; b.type = ButtonLayerType.Layer2; b.handleBackButton = true; });
        ForbidButtonUITouchSignal forbid = Kit.Get<ForbidButtonUITouchSignal>();
        // The forbid value is a set of flags; because it includes Layer2, both the click and
        // Escape are ignored.
        forbid.Dispatch(ButtonLayerType.Layer2 | ButtonLayerType.Layer3);
        button.OnPointerClick(null);
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.Empty(loads);
        // Dispatching None lifts the block, and Escape now loads Nail.
        forbid.Dispatch(ButtonLayerType.None);
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.Equal(new[] { GameSceneId.Nail }, loads);
        Layer(SoundLayer.Main).Stop();
        // A click loads Nail again and plays the main layer sound.
        button.OnPointerClick(null);
        Assert.True(Layer(SoundLayer.Main).isPlaying);
        Assert.Equal(new[] { GameSceneId.Nail, GameSceneId.Nail }, loads);

        Layer(SoundLayer.Main).Stop();
        // The model view loads its building scene directly and plays the main layer sound.
        Kit.Make<GameLoadLevelModelView>("Model", v => v.bulidSceneId = GameSceneId.Clinic).LoadLevel();
        Assert.True(Layer(SoundLayer.Main).isPlaying);
        Assert.Equal(GameSceneId.Clinic, loads.Last());
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void LoadLevelCommandSwitchesSceneBehindTheTransition()
    {
        GameRoot root = Boot();
        GameData data = Kit.Get<GameData>();
        GameMainController ctrl = Kit.Get<GameMainController>();
        data.currentSceneId = GameSceneId.Map;
        bool finished = false, mask = false;
        GameSceneId ended = GameSceneId.None;
        ctrl.SceneEndSignl.AddListener(id => ended = id);
        Kit.Get<GameLoadLevelFinishedSignal>().AddListener(() => finished = true);
        Kit.Get<GameSceneLockMaskSignal>().AddListener(b => mask = b);
        GameLoadLevelSignal load = Kit.Get<GameLoadLevelSignal>();
        // The load shows the transition and at once ends the current scene with the target id.
        load.Dispatch(GameSceneId.Dress);
        Assert.NotNull(GameObject.Find("UI Scene Transition(Clone)"));
        Assert.Equal(GameSceneId.Dress, ended);
        Assert.False(ctrl.SceneTranstionFinished);
        // A second load while the transition runs does not replace the first one: Dress is the
        // scene that becomes active.
        load.Dispatch(GameSceneId.Spa);
        Engine.Run(2 * Engine.FrameTime);
        Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("UI Scene Transition(Clone)"));
        Engine.Run(0.8f);
        Assert.False(finished);
        // Delay true holds the transition open past its usual length; after false, the transition
        // is gone 0.2 s later.
        Kit.Get<GameDelayLoadLevelSignal>().Dispatch(true);
        Engine.Run(1f);
        Assert.False(finished);
        Assert.NotNull(GameObject.Find("UI Scene Transition(Clone)"));
        Kit.Get<GameDelayLoadLevelSignal>().Dispatch(false);
        Engine.Run(0.2f);
        Assert.Null(GameObject.Find("UI Scene Transition(Clone)"));
        Assert.True(finished && mask && ctrl.SceneTranstionFinished);
        // Leaving the map for Dress records Map as the last scene and sets the EndDress message.
        Assert.Equal((GameSceneId.Dress, GameSceneId.Map, PhoneMsgType.EndDress), (data.currentSceneId, data.lastSceneId, data.curMsg));
        Assert.Empty(root.context.commandBinder.retainedCommands);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void InterstitialShowsOnlyForQualifyingScenesWithAReadyAdAndNoNoAds()
    {
        // Each case gives the scene, whether the ad is ready, whether NoAds was bought, and the
        // expected number of ads shown. Only Dress with a ready ad and no NoAds shows one, and
        // PhotoStudio and Store show none here.
        foreach (var (scene, ready, noAds, shown) in new[] { (GameSceneId.Dress, false, false, 0), (GameSceneId.Dress, true, false, 1),
            (GameSceneId.Dress, true, true, 0), (GameSceneId.PhotoStudio, true, false, 0), (GameSceneId.Store, true, false, 0) })
        {
            Boot();
            ((LocationManager)Kit.Get<ILocationManager>()).SetReady(ApplicationLocation.SceneTransitions, ready);
            if (noAds) Unibiller.RecordPurchase(Kit.Get<GameData>().GetProductBundleIdentifier(GameProductId.NoAds));
            int ads = 0;
            Kit.Get<LocationClosedSignal>().AddListener(r => ads++);
            Kit.Get<GameLoadLevelSignal>().Dispatch(scene);
            Engine.Run(1.5f);
            Assert.Equal(shown, ads);
            Assert.True(Kit.Get<GameMainController>().SceneTranstionFinished);
            // Store opens its popup and never becomes current, while every other scene does.
            Assert.Equal(scene == GameSceneId.Store, GameObject.Find("NormalStorePrefab(Clone)") != null);
            Assert.Equal(scene != GameSceneId.Store, Kit.Get<GameData>().currentSceneId == scene);
        }
    }

    [Fact]
    public void ReturnsToTheMapFromUnlockedPlayAreasCountOnceTowardsRateUs()
    {
        Boot();
        GameData data = Kit.Get<GameData>();
        // Returns from Dress, Spa, Dress and Nail record Dress and Nail once each, and Spa is not
        // added.
        foreach (GameSceneId from in new[] { GameSceneId.Dress, GameSceneId.Spa, GameSceneId.Dress, GameSceneId.Nail })
        {
            data.currentSceneId = from;
            Kit.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Map);
            Engine.Run(1.5f);
        }
        Assert.Equal(new[] { GameSceneId.Dress, GameSceneId.Nail }, data.RateusSceneList);
        data.canShowRateUs = true;
        Assert.True(Kit.Get<GameMainController>().canShowRateus);
    }

    [Fact]
    public void ClosingRankOrVideoAsksForRatingExceptAfterTheFirstIntroVideo()
    {
        Boot();
        GameData data = Kit.Get<GameData>();
        Kit.Get<GameRecordStateModel>().ShowCompleteTimes = 1;
        Kit.Get<GameRecordStateModel>().isFirstFlow = false;
        GameLoadLevelMapButtonView button;
        Map(out button);
        Engine.Step();
        Kit.Get<GameMainController>().isCanDrag = false;
        data.canShowRateUs = true;
        data.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Spa });
        // Closing after FirstShowVideo brings up no rate-us prompt; closing after ShowRank opens
        // it and empties the list.
        data.curMsg = PhoneMsgType.FirstShowVideo;
        Kit.Get<CloseRankAndVideoSignal>().Dispatch();
        Assert.Null(GameObject.Find("RateUsPrefab(Clone)"));
        data.curMsg = PhoneMsgType.ShowRank;
        Kit.Get<CloseRankAndVideoSignal>().Dispatch();
        Assert.NotNull(GameObject.Find("RateUsPrefab(Clone)"));
        Assert.Empty(data.RateusSceneList);
    }
}
