/*
 * Checks the framework commands and services the game wires up. These are store, rate-us and
 * status popups opened by signals or clicks, the level-up popup's lifecycle, particle sound tied
 * to enable state, and the back-button, modality, sound-layer and localization rules. Facts boot a
 * fresh game, register prefabs with Kit.Prefab, trigger behaviour through signals or direct calls,
 * and detect an open popup with Open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using Xunit;

public class FrameworkJobsTests
{
    /// <summary>
    /// Unity names an instantiated prefab with its prefab name plus "(Clone)".
    /// </summary>
    static bool Open(string prefab) { return GameObject.Find(prefab + "(Clone)") != null; }

    [Fact]
    public void NormalStoreCommandOpensTheStore()
    {
        Kit.Boot();
        Kit.Prefab("UIPrefabs/Common/NormalStorePrefab");
        Kit.Get<GameShowNormalStoreSignal>().Dispatch();
        Assert.NotNull(GameObject.Find("NormalStorePrefab(Clone)").GetComponent<AppModalView>());
    }

    [Fact]
    public void MiniStoreCommandIgnoresSceneRequestsFromUnlockedScenes()
    {
        Kit.Boot();
        Kit.Prefab("UIPrefabs/Common/MiniStorePrefab");
        GameData data = Kit.Get<GameData>();
        data.currentSceneId = GameSceneId.Map;
        // A scene request (true) made from the Map opens nothing, while a plain request (false)
        // opens the store.
        Kit.Get<GameShowMiniStoreSignal>().Dispatch(true);
        Assert.False(Open("MiniStorePrefab"));
        Kit.Get<GameShowMiniStoreSignal>().Dispatch(false);
        GameObject.Find("MiniStorePrefab(Clone)").GetComponent<AppModalView>().Close();
        // The closed store is gone after one frame.
        Engine.Step();
        Assert.False(Open("MiniStorePrefab"));
        data.currentSceneId = GameSceneId.Spa; // locked: nothing bought
        Kit.Get<GameShowMiniStoreSignal>().Dispatch(true);
        Assert.True(Open("MiniStorePrefab"));
    }

    [Fact]
    public void RateUsCommandOpensOnlyWhenAllowed()
    {
        Kit.Boot();
        Kit.Prefab("UIPrefabs/Common/RateUsPrefab");
        int closed = 0; bool? buttons = null;
        Kit.Get<RateUsCloseSignal>().AddListener(() => closed++);
        Kit.Get<SetButtonStateSignal>().AddListener(b => buttons = b);
        GameRecordStateModel record = Kit.Get<GameRecordStateModel>();
        record.isFirstFlow = false;
        // Each refused request sends RateUsCloseSignal, so the two refusals leave closed at 2.
        Kit.Get<GameShowRateUsSignal>().Dispatch(); // the game data has not made it due
        Kit.Get<GameData>().canShowRateUs = true;
        record.isFirstFlow = true;
        Kit.Get<GameShowRateUsSignal>().Dispatch(); // first-time flow: not yet
        Assert.Equal(2, closed);
        record.isFirstFlow = false;
        // Once the prompt is due and the first flow is over, the popup opens, sends false to
        // disable buttons and sends no close.
        Kit.Get<GameShowRateUsSignal>().Dispatch();
        Assert.True(Open("RateUsPrefab"));
        Assert.Equal(false, buttons);
        Assert.Equal(2, closed);
        ((RateUsService)Kit.Get<IRateUsService>()).NeverShow = true;
        Kit.Get<GameShowRateUsSignal>().Dispatch();
        Assert.Equal(3, closed);
    }

    [Fact]
    public void MyStatusClickOpensRankOrVideoOnceAllowed()
    {
        Kit.Boot();
        Kit.Prefab("UIPrefabs/Map/RankBackground");
        Kit.Prefab("UIPrefabs/Map/VideoBackground");
        GameLoadMyStatusView view = Kit.Make<GameLoadMyStatusView>("Video", v => v.myStatusType = MyStatusType.Video);
        // Clicks do nothing until CanClickButtonSignal has fired and the controller allows
        // dragging. After that, Video and Rank each open their own background.
        view.OnPointerClick(null);
        Assert.False(Open("VideoBackground"));
        Kit.Get<CanClickButtonSignal>().Dispatch();
        Kit.Get<GameMainController>().isCanDrag = false;
        view.OnPointerClick(null);
        Assert.False(Open("VideoBackground"));
        Kit.Get<GameMainController>().isCanDrag = true;
        view.OnPointerClick(null);
        Assert.True(Open("VideoBackground"));
        view.myStatusType = MyStatusType.Rank;
        view.OnPointerClick(null);
        Assert.True(Open("RankBackground"));
    }

    [Fact]
    public void LevelPopupShowsLevelAndClosesAfterShrink()
    {
        Kit.Boot();
        GameObject prefab = Kit.Prefab("UIPrefabs/Common/LevelPopup");
        // The view is added to the prefab itself, so the instance the modality manager creates
        // carries it along with both texts.
        GameLevelPopupView pv = prefab.AddComponent<GameLevelPopupView>();
        pv.levelText = Kit.Child(prefab.transform, "Level").AddComponent<Text>();
        pv.text = Kit.Child(prefab.transform, "Text").AddComponent<Text>();
        Kit.Get<GameRecordStateModel>().levelValue = 3;
        int finished = 0;
        Kit.Get<GiftGoldMoveFinishSignal>().AddListener(() => finished++);
        IModalHandle handle = Kit.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/Common/LevelPopup", IModalMaskType.NonMasked), true);
        GameLevelPopupView view = handle.Parent.GetComponentInChildren<GameLevelPopupView>();
        // Opening fills both texts from levelValue 3 and logs one Level_Reached analytics event.
        Assert.Equal("3", view.levelText.text);
        Assert.Equal("Level Up!\nYou reached level 3", view.text.text);
        Assert.Contains("Level_Reached Level=3", AnalyticsSink.Events);
        Engine.Run(0.5f);
        // The shrink ends between 0.3 and 0.5 s after this call. Only then is
        // GiftGoldMoveFinishSignal sent, once, and the modal's parent destroyed.
        view.prefabDisAppear();
        Engine.Run(0.3f);
        Assert.InRange(view.transform.localScale.x, 0.1f, 0.9f);
        Assert.Equal(0, finished);
        Engine.Run(0.2f);
        Assert.Equal(1, finished);
        Assert.True(handle.Parent == null);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void ParticleSoundFollowsEnableUnlessMusicMuted()
    {
        Kit.Boot();
        GamePlayParticleSoundView view = Kit.Make<GamePlayParticleSoundView>("Particle", v =>
        {
            AudioSource s = v.gameObject.AddComponent<AudioSource>();
            s.playOnAwake = false;
            s.clip = new AudioClip { length = 5f };
        });
        AudioSource source = view.GetComponent<AudioSource>();
        // The source plays as soon as the view exists and stops when the object is disabled. After
        // MuteAllLayers, enabling it again leaves it silent.
        Assert.True(source.isPlaying);
        view.gameObject.SetActive(false);
        Assert.False(source.isPlaying);
        Kit.Get<SoundManager>().MuteAllLayers();
        view.gameObject.SetActive(true);
        Assert.False(source.isPlaying);
        Assert.Empty(Kit.Errors());
    }

    /// <summary>
    /// Back-button listener that counts its presses and reports each one as handled.
    /// </summary>
    class Listener : IBackButtonListener
    {
        public int presses;
        public void SubscribeToBackButtonEvent() { }
        public void UnSubscribeFromBackButtonEvent() { }
        public bool HandleBackButtonPress() { presses++; return true; }
    }

    [Fact]
    public void FrameworkRulesBackButtonModalSoundLocalization()
    {
        GameRoot root = Kit.Boot();
        Listener first = new Listener(), last = new Listener(), gone = new Listener();
        IBackButtonService back = Kit.Get<IBackButtonService>();
        back.AddListener(first); back.AddListener(last); back.AddListener(gone);
        back.RemoveListener(gone);
        back.RemoveListener(new Listener());
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        // Only the last still-registered listener gets the single Escape press; the frame without
        // a key adds nothing. Removing a listener that was never added does not fail.
        Engine.Step(); // no key this frame
        Assert.Equal(new[] { 0, 1, 0 }, new[] { first.presses, last.presses, gone.presses });

        Kit.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/Common/Nothing", IModalMaskType.NonMasked), true);
        // Opening a modal for a missing prefab logs exactly one error naming its path.
        Assert.Single(Kit.Errors(), e => e.Contains("UIPrefabs/Common/Nothing"));

        AudioClip clip = new AudioClip { length = 1f };
        Engine.AddResource("Sounds/1.13", clip);
        SoundManager sound = Kit.Get<SoundManager>();
        // PlaySound on a muted layer starts no source. After unmuting, exactly one source plays
        // the loaded clip, and StopSoundLayer stops it.
        sound.MuteAllLayers();
        sound.PlaySound(new System.Collections.Generic.List<string> { "1.13" }, SoundLayer.Main);
        Assert.True(sound.IsLayerMuted(SoundLayer.Main));
        Assert.DoesNotContain(root.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
        sound.UnMuteAllLayers();
        sound.PlaySound(new System.Collections.Generic.List<string> { "1.13" }, SoundLayer.Main);
        AudioSource main = root.GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying);
        Assert.Same(clip, main.clip);
        sound.StopSoundLayer(SoundLayer.Main);
        Assert.False(main.isPlaying);

        // An unknown localization key comes back unchanged.
        Assert.Equal("no_such_key", GameLocalization.Get("no_such_key"));
    }
}
