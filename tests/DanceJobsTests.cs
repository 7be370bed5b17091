/*
 * Drives the dance show's views through xUnit facts, with no scene loaded. Each fact boots a fresh
 * game with Boot, or with Canvas, which adds a camera, a 1366x768 canvas, a drag layer and a grid.
 * It builds views with Kit.Make, feeds them signals or direct pointer calls, and moves time with
 * Engine.Step and Engine.Run. Then it asserts on GameData, GameRecordStateModel, transforms and
 * sounds. Boot fills gd and rec; Canvas also fills cam, canvas and dragLayer. Move and Tap need
 * Canvas to have run first, because Move parents into the canvas's Grid and uses the drag layer.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale.Zenmenia;
using Xunit;

// The dance show: move buttons, stage and perform panels, effects, roses, replay step.
public class DanceJobsTests
{
    /// <summary>
    /// Handles into the booted game's injected GameData and GameRecordStateModel. xUnit builds a
    /// new instance for each fact, so both start null until Boot assigns them.
    /// </summary>
    GameData gd;
    GameRecordStateModel rec;
    /// <summary>
    /// Set only by Canvas; facts that call Boot alone leave these null.
    /// </summary>
    Camera cam;
    Transform canvas, dragLayer;

    /// <summary>
    /// Starts a fresh game and caches its models. Every fact calls this first, either directly or
    /// through Canvas.
    /// </summary>
    void Boot()
    {
        Kit.Boot();
        gd = Kit.Get<GameData>();
        rec = Kit.Get<GameRecordStateModel>();
        // The audio effects share one static "playing" flag; a new game starts with it clear, whatever an earlier test left.
        typeof(PlayDanceAudioEffectView).GetField("isPlaying", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    /// <summary>
    /// Writes a non-public instance field by reflection, for fields a fact must preset, such as
    /// targetDanceStep. GetField returns null for a public or misspelled name, so such a name
    /// throws NullReferenceException here.
    /// </summary>
    static void Set(object o, string field, object v)
    {
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);
    }

    /// <summary>
    /// Builds a pointer event that carries only a screen position, which is all the move handlers
    /// read in these facts.
    /// </summary>
    static PointerEventData At(float x, float y) { return new PointerEventData { position = new Vector2(x, y) }; }

    // The camera holding the canvas (scaled to 1366 wide) with the move list's grid and the drag layer.
    void Canvas()
    {
        Boot();
        cam = new GameObject("UICamera").AddComponent<Camera>();
        var c = Kit.Child(cam.transform, "Canvas");
        c.AddComponent<CanvasScaler>();
        canvas = c.transform;
        // The 1366 width is the reference that the tap fact checks: its ScreenUIFactor assertion
        // expects 1024 / 1366 ≈ 0.750.
        c.GetComponent<RectTransform>().sizeDelta = new Vector2(1366, 768);
        dragLayer = Kit.Child(canvas, "DragLayer").transform;
        // Move parents every button into this Grid, so the Grid must exist before Move is called.
        Kit.Child(canvas, "Grid").AddComponent<GridLayoutGroup>();
    }

    /// <summary>
    /// Builds one move button under the Grid: an 8x8 sprite, an Icon child that drags, a Ring child
    /// whose Image fill is read, and a Lock child. Setting neverLocked to false gives a move that
    /// needs a purchase; first marks the move that still answers during the tutorial.
    /// </summary>
    DesignDanceSkillItemView Move(int index, bool neverLocked = true, bool first = false)
    {
        return Kit.Make<DesignDanceSkillItemView>("Move" + index, v =>
        {
            v.targetAnimIndex = index; v.neverLocked = neverLocked; v.isFirstSkill = first;
            v.gameObject.AddComponent<Image>().sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            v.targetMoveObj = Kit.Child(v.transform, "Icon");
            // A vertical drag reparents the Icon under this layer, which the drag fact checks with
            // Assert.Same.
            v.targetDragParent = dragLayer.gameObject;
            v.selectEffectObj = Kit.Child(v.transform, "Ring");
            v.selectEffectObj.AddComponent<Image>();
            v.mLockekObj = Kit.Child(v.transform, "Lock");
        }, canvas.Find("Grid"));
    }

    /// <summary>
    /// A press and release at the same point with no drag between them; the facts treat this as a
    /// selection.
    /// </summary>
    static void Tap(DesignDanceSkillItemView v) { v.OnPointerDown(At(500, 50)); v.OnPointerUp(At(500, 50)); }

    [Fact]
    public void TapSelectsMoveIntoRoutineAndDrainsRing()
    {
        Canvas();
        var move = Move(2);
        var shown = new List<int>();
        // Collects every index sent on curDanceShowAnimSignal, so the fact can check that one tap
        // shows exactly one animation.
        gd.curDanceShowAnimSignal.AddListener(shown.Add);
        Engine.Step();
        Tap(move);
        Assert.Equal(2, gd.curDanceSkillIndex);
        Assert.Equal(new[] { 2 }, shown);
        Assert.Equal(new[] { 2 }, gd.listDanceSkill);
        // The first selection also moves the tutorial record to step 1.
        Assert.Equal(1, rec.ShowTeachStep);
        Assert.Equal(1024f / 1366f, gd.ScreenUIFactor, 3);
        var ring = move.selectEffectObj.GetComponent<Image>();
        // The ring drains over time: it is about half full at 4 s and empty by 8.2 s, which fits a
        // drain of roughly 8 s.
        Engine.Run(4f);
        Assert.InRange(ring.fillAmount, 0.45f, 0.55f);
        Engine.Run(4.2f);
        Assert.Equal(0f, ring.fillAmount);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void LockedMoveOpensMiniStoreUntilBoughtAndPriceUpdated()
    {
        Canvas();
        Kit.Prefab("UIPrefabs/Common/MiniStorePrefab");
        var move = Move(3, neverLocked: false);
        // A move built with neverLocked false starts with its lock shown.
        Assert.True(move.mLockekObj.activeSelf);
        Tap(move);
        // Tapping a locked move opens the mini store for UltimateDance instead of adding the move
        // to the routine.
        Assert.True(gd.isLimitShowScene);
        Assert.Equal(GameProductId.UltimateDance, gd.LimitShowSceneProductId);
        Assert.NotNull(GameObject.Find("MiniStorePrefab(Clone)"));
        Assert.Empty(gd.listDanceSkill);

        // Either product alone unlocks the move. Transactions are cleared before each purchase so
        // that each pass tests one product, and the lock only refreshes after the price-update
        // signal.
        foreach (var product in new[] { GameProductId.UltimateDance, GameProductId.DanceAccess })
        {
            Unibiller.clearTransactions();
            Unibiller.RecordPurchase(gd.GetProductBundleIdentifier(product));
            Kit.Get<RequestUpdatePriceSignal>().Dispatch();
            Assert.False(move.mLockekObj.activeSelf);
        }
        // Once the move is unlocked, the same tap adds it.
        Tap(move);
        Assert.Equal(new[] { 3 }, gd.listDanceSkill);
    }

    [Fact]
    public void VerticalDragDropsMoveHorizontalDragLeavesItToTheList()
    {
        Canvas();
        var move = Move(4);
        var icon = move.targetMoveObj.transform;
        int over = 0, selected = 0;
        gd.checkDesignDanceOverSignal.AddListener(() => over++);
        gd.curDanceSkillSelectSignal.AddListener(i => selected++);
        Engine.Step();

        // First gesture, mostly vertical (5 px across, 30 px up): the Icon lifts onto the drag
        // layer and follows the pointer in camera world space.
        move.OnPointerDown(At(500, 50));
        move.OnBeginDrag(At(500, 50));
        move.OnDrag(At(505, 80));
        Assert.Same(dragLayer, icon.parent);
        move.OnDrag(At(600, 500));
        Assert.Equal(cam.ScreenToWorldPoint(new Vector3(600, 500, 0)), icon.position);
        // Released at y 500, the move joins the routine and fires checkDesignDanceOverSignal once.
        // The Icon snaps back to its button at zero offset and unit scale, and no select signal is
        // sent for a drop.
        move.OnEndDrag(At(600, 500));
        move.OnPointerUp(At(600, 500));
        Assert.Equal(new[] { 4 }, gd.listDanceSkill);
        Assert.Equal(1, over);
        Assert.Same(move.transform, icon.parent);
        Assert.Equal(Vector3.zero, icon.localPosition);
        Assert.Equal(Vector3.one, icon.localScale);
        Assert.Equal(0, selected);

        // Second gesture, mostly sideways (30 px across, 5 px up): the Icon never leaves its
        // button and the routine stays at one move.
        move.OnPointerDown(At(500, 50));
        move.OnBeginDrag(At(500, 50));
        move.OnDrag(At(530, 55));
        move.OnDrag(At(700, 55));
        Assert.Same(move.transform, icon.parent);
        move.OnEndDrag(At(700, 55));
        move.OnPointerUp(At(700, 55));
        Assert.Equal(1, over);
        Assert.Single(gd.listDanceSkill);
    }

    // The drop check: a move released over the list itself (the bottom quarter) does not join the routine.
    [Fact]
    public void VerticalDragReleasedOverTheListDoesNotJoinRoutine()
    {
        Canvas();
        var move = Move(5);
        move.OnPointerDown(At(500, 50));
        move.OnBeginDrag(At(500, 50));
        // The first step is 40 px straight up, so this gesture counts as vertical; only the
        // release point at y 150 keeps the move out.
        move.OnDrag(At(500, 90));
        move.OnDrag(At(520, 150));
        move.OnEndDrag(At(520, 150));
        Assert.Empty(gd.listDanceSkill);
    }

    [Fact]
    public void DuringTutorialOnlyFirstMoveAnswers()
    {
        Canvas();
        var first = Move(0, first: true);
        var other = Move(1);
        // With the tutorial on, a tap on any move other than the first adds nothing, and its
        // vertical drag does not lift its Icon.
        gd.IsTeachStep = true;
        Tap(other);
        Assert.Empty(gd.listDanceSkill);
        other.OnPointerDown(At(500, 50));
        other.OnBeginDrag(At(500, 50));
        other.OnDrag(At(500, 90));
        Assert.Same(other.transform, other.targetMoveObj.transform.parent);
        Tap(first);
        Assert.Equal(new[] { 0 }, gd.listDanceSkill);
    }

    [Fact]
    public void StagePanelFollowsStepsLoadsCategoryAndPopsNextButton()
    {
        Boot();
        Kit.Prefab("UIPrefabs/Show/Stage_A");
        Kit.Prefab("UIPrefabs/Show/Stage_B");
        var fx = Kit.Prefab("UIPrefabs/Show/Fx");
        var home = new GameObject("Home");
        var next = new GameObject("Next");
        // Layer 5 is Unity's built-in UI layer; the effect spawned when the stage is finished is
        // expected on that same layer.
        next.layer = 5;
        var panel = Kit.Make<DesignStageManagerView>("Stage", v =>
        {
            v.chooseBg = new GameObject("Bg"); v.targetHomeButton = home; v.targetNextButton = next; v.particleEffect = fx;
        });
        var step = Kit.Get<ProcessDanceStepSignal>();
        // The panel waits off to the side at x 400 until DesignStage arrives; that step brings it
        // to the origin and shows the background.
        Assert.Equal(400f, panel.transform.localPosition.x);
        step.Dispatch(DanceStep.DesignStage);
        Assert.Equal(Vector3.zero, panel.transform.localPosition);
        Assert.True(panel.chooseBg.activeSelf);
        Assert.Equal(60f, home.transform.localPosition.x);
        // The home button sits at 60 while the stage is designed. Each of these later steps moves
        // it to -60, and ShowReplayPopup brings it back, hides the background and sends the panel
        // off again.
        foreach (var s in new[] { DanceStep.PlayDance, DanceStep.DesignDance, DanceStep.Start })
        {
            step.Dispatch(s);
            Assert.Equal(-60f, home.transform.localPosition.x);
        }
        step.Dispatch(DanceStep.ShowReplayPopup);
        Assert.Equal(60f, home.transform.localPosition.x);
        Assert.False(panel.chooseBg.activeSelf);
        Assert.Equal(400f, panel.transform.localPosition.x);

        gd.curDanceCategorySelectSignal.Dispatch(DanceStep.PlayDance, "UIPrefabs/Show/Stage_A");   // the perform panel's pick
        Assert.Equal(0, panel.transform.childCount);
        gd.curDanceCategorySelectSignal.Dispatch(DanceStep.DesignStage, "UIPrefabs/Show/Stage_A");
        // After 0.3 s the loaded stage sits at x -200. Picking another stage destroys the first
        // clone within 0.5 s, and the new one lands at the same place.
        Engine.Run(0.3f);
        var a = panel.transform.Find("Stage_A(Clone)");
        Assert.Equal(-200f, a.localPosition.x, 2);
        gd.curDanceCategorySelectSignal.Dispatch(DanceStep.DesignStage, "UIPrefabs/Show/Stage_B");
        Engine.Run(0.5f);
        Assert.True(a == null);
        Assert.Equal(-200f, panel.transform.Find("Stage_B(Clone)").localPosition.x, 2);

        // Finishing the stage design pops the next button up from zero scale: 0.9 after 1 s, about
        // 0.95 at 1.5 s and 1 at 2 s.
        gd.checkDesignStageOverSignal.Dispatch();
        Assert.Equal(Vector3.zero, next.transform.localScale);
        Assert.Equal(5, GameObject.Find("Fx(Clone)").layer);
        Engine.Run(1f);
        Assert.Equal(0.9f, next.transform.localScale.x, 2);
        Engine.Run(0.5f);
        Assert.InRange(next.transform.localScale.x, 0.92f, 0.98f);
        Engine.Run(0.5f);
        Assert.Equal(1f, next.transform.localScale.x, 2);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void PerformPanelSlidesInLoadsParticlesAndShowsHintUntilFirstDance()
    {
        Boot();
        var list = Kit.Prefab("UIPrefabs/Show/Show_Items_Particles");
        // Offsetting the first item's Icon lets the final hand assertion tell the icon apart from
        // its parents' positions.
        Kit.Child(Kit.Child(list.transform, "Item").transform, "Icon").transform.localPosition = new Vector3(3, 0, 0);
        var pause = new GameObject("Pause");
        var panel = Kit.Make<PlayDanceManagerView>("Perform", v =>
        {
            v.pauseButtonObj = pause; v.secondTipObj = new GameObject("Tip"); v.handParent = new GameObject("Hand");
        });
        var step = Kit.Get<ProcessDanceStepSignal>();
        // PlayDance slides the panel in to x 0 and the pause button to 60; Start slides the panel
        // out to 400 and the pause button to -60.
        step.Dispatch(DanceStep.PlayDance);
        Engine.Run(0.3f);
        Assert.Equal(0f, panel.transform.localPosition.x, 2);
        Assert.Equal(60f, pause.transform.localPosition.x, 2);
        step.Dispatch(DanceStep.Start);
        Engine.Run(0.3f);
        Assert.Equal(400f, panel.transform.localPosition.x, 2);
        Assert.Equal(-60f, pause.transform.localPosition.x, 2);

        // With showTimes 1 and tutorial step 1, PlayDance alone leaves the panel out. It comes in
        // only after showEffectUISingal, loads the particle list at x -185, shows the tip and puts
        // the hand on the first item's icon.
        gd.curDanceCategorySelectSignal.Dispatch(DanceStep.DesignStage, "UIPrefabs/Show/Show_Items_Particles");   // the stage panel's pick
        Assert.Equal(0, panel.transform.childCount);
        rec.showTimes = 1;
        rec.ShowTeachStep = 1;
        step.Dispatch(DanceStep.PlayDance);
        Engine.Run(0.3f);
        Assert.Equal(400f, panel.transform.localPosition.x, 2);
        gd.showEffectUISingal.Dispatch();
        Engine.Run(0.7f);
        Assert.Equal(0f, panel.transform.localPosition.x, 2);
        var items = panel.transform.Find("Show_Items_Particles(Clone)");
        Assert.Equal(-185f, items.localPosition.x, 2);
        Assert.True(panel.secondTipObj.activeSelf);
        Assert.True(gd.IsTeachStep);
        Assert.Equal(items.GetChild(0).GetChild(0).position, panel.handParent.transform.position);
        // Moving the record to step 2 hides the tip and the hand and clears IsTeachStep within two
        // frames.
        rec.ShowTeachStep = 2;
        Engine.Step();
        Engine.Step();
        Assert.False(panel.secondTipObj.activeSelf);
        Assert.False(panel.handParent.activeSelf);
        Assert.False(gd.IsTeachStep);
    }

    // An effect view answering PlayDance, with an AudioSource child holding a clip (and its own particles).
    T Effect<T>(string name, float clip, bool particles = false) where T : Component
    {
        return Kit.Make<T>(name, v =>
        {
            // Looping particles that never start by themselves, so isPlaying reflects only what a
            // pick started.
            if (particles) { var p = v.gameObject.AddComponent<ParticleSystem>(); p.loop = true; p.playOnAwake = false; }
            // Presets the private step so the view answers picks sent with DanceStep.PlayDance.
            Set(v, "targetDanceStep", DanceStep.PlayDance);
            var a = Kit.Child(v.transform, "Audio").AddComponent<AudioSource>();
            a.playOnAwake = false;
            a.clip = new AudioClip { length = clip };
        });
    }

    [Fact]
    public void EffectsPlayRecordScoreOnceAndStop()
    {
        Boot();
        var sparkle = Effect<PlayDanceParticleEffectView>("Sparkle", 2f, true);
        var ps = sparkle.GetComponent<ParticleSystem>();
        var music = Effect<PlayDanceAudioEffectView>("Music_1", 3f);
        var shadow = Kit.Make<PlayDanceShadowEffectView>("Shadow_1", v =>
        {
            Set(v, "targetDanceStep", DanceStep.PlayDance); v.followParent = new GameObject("Dancer");
        });
        Assert.Equal(Vector3.zero, shadow.transform.localScale);
        Assert.False(ps.isPlaying);
        // Each pick is recorded as the time index and the name, so all three entries below carry
        // 12.
        gd.curTimeIndex = 12;
        foreach (var n in new[] { "Sparkle", "Music_1", "Shadow_1", "Sparkle", "Music_1" })   // repeats while playing are ignored
            gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, n);
        Assert.True(ps.isPlaying);
        Assert.True(sparkle.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.True(music.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.Equal(Vector3.one, shadow.transform.localScale);
        // Three distinct picks give three records and a score of 150, 50 each; the repeated
        // Sparkle and Music_1 add no record and no score.
        Assert.Equal("12,Sparkle;12,Music_1;12,Shadow_1;", gd.curRecordVideoData.danceEffectData);
        Assert.Equal(150, gd.EffectsScore);
        // The first effect pick also moves the tutorial record to step 3.
        Assert.Equal(3, rec.ShowTeachStep);

        Engine.Run(5.1f);
        Assert.False(ps.isPlaying);
        // Music_1 picked again after it stopped is recorded at index 20 but adds no score, so each
        // effect scores once per show.
        gd.curTimeIndex = 20;
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Music_1");
        Assert.Equal(150, gd.EffectsScore);
        Assert.EndsWith("20,Music_1;", gd.curRecordVideoData.danceEffectData);
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Shadow_1");   // re-picked: shown a full work time more
        // The shadow is still shown at 3.1 s and hidden again by 8.1 s.
        Engine.Run(3.1f);
        Assert.Equal(Vector3.one, shadow.transform.localScale);
        Engine.Run(5f);
        Assert.Equal(Vector3.zero, shadow.transform.localScale);

        // Leaving mid-sound to the map and coming back: a new pick plays.
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Music_1");
        Engine.Run(0.5f);
        // The transition prefab lets the map load run, which destroys the old views. The fresh
        // Music_1 below must still play, so leaving mid-sound must not leave the shared playing
        // flag set.
        Kit.Prefab("UI Scene Transition");
        Kit.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Map);
        Engine.Run(2f);
        Assert.True(music == null);
        var again = Effect<PlayDanceAudioEffectView>("Music_1", 3f);
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Music_1");
        Assert.True(again.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void ReplayShowsWithoutScoringAndPauseHoldsEffectAudio()
    {
        Boot();
        var sparkle = Effect<PlayDanceParticleEffectView>("Sparkle", 10f, true);
        var ps = sparkle.GetComponent<ParticleSystem>();
        var music = Effect<PlayDanceAudioEffectView>("Music_2", 10f);
        // In a replay, picks still play but are not recorded, not scored and do not advance the
        // tutorial.
        gd.isPlayingRecord = true;
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Sparkle");
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Music_2");
        Assert.True(ps.isPlaying);
        Assert.Equal("", gd.curRecordVideoData.danceEffectData);
        Assert.Equal(0, gd.EffectsScore);
        Assert.Equal(0, rec.ShowTeachStep);

        var audio = music.GetComponentInChildren<AudioSource>();
        // Pausing silences both the audio effect and the particle effect's sound, and unpausing
        // resumes both.
        gd.pauseGameSignal.Dispatch(true);
        Assert.False(audio.isPlaying);
        Assert.False(sparkle.GetComponentInChildren<AudioSource>().isPlaying);
        gd.pauseGameSignal.Dispatch(false);
        Assert.True(audio.isPlaying);
        Assert.True(sparkle.GetComponentInChildren<AudioSource>().isPlaying);
    }

    // The pick's guards: another step and a paused show are ignored; a sibling's pick hides a shown shadow.
    [Fact]
    public void EffectPickIgnoredForOtherStepOrPauseAndSiblingHidesShadow()
    {
        Boot();
        var ps = Effect<PlayDanceParticleEffectView>("Sparkle", 1f, true).GetComponent<ParticleSystem>();
        var shadows = new List<PlayDanceShadowEffectView>();
        foreach (var n in new[] { "Shadow_1", "Shadow_2" })
            shadows.Add(Kit.Make<PlayDanceShadowEffectView>(n, v =>
            {
                Set(v, "targetDanceStep", DanceStep.PlayDance); v.followParent = new GameObject("Dancer");
            }));
        // A pick sent for another step, and picks sent while paused, start no particles, show no
        // shadow and add no score.
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.DesignStage, "Sparkle");
        gd.pauseGameSignal.Dispatch(true);
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Sparkle");
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Shadow_1");
        Assert.False(ps.isPlaying);
        Assert.Equal(Vector3.zero, shadows[0].transform.localScale);
        Assert.Equal(0, gd.EffectsScore);
        gd.pauseGameSignal.Dispatch(false);
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Shadow_1");
        Assert.Equal(Vector3.one, shadows[0].transform.localScale);
        // Picking Shadow_2 hides Shadow_1, and the two scored shadow picks add up to 100.
        gd.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Shadow_2");
        Assert.Equal(Vector3.zero, shadows[0].transform.localScale);
        Assert.Equal(Vector3.one, shadows[1].transform.localScale);
        Assert.Equal(100, gd.EffectsScore);
    }

    [Fact]
    public void RosesFallWhileShownAndAreRemovedOnTwo()
    {
        Boot();
        var rose = Engine.CreatePrefab("Rose");
        rose.AddComponent<BoxCollider>();
        var view = Kit.Make<ShowDropRoseView>("Roses", v => v.rosePrefab = rose);
        // Sending 0 starts the fall: a rose exists after 0.5 s and has moved by 2 s.
        gd.showEffectRoseSingal.Dispatch(0);
        Engine.Run(0.5f);
        var first = view.transform.GetChild(0);
        var start = first.localPosition;
        Engine.Run(1.5f);
        Assert.NotEqual(start, first.localPosition);
        // Sending 1 leaves between 4 and 20 roses, and that count holds steady over the next
        // second.
        gd.showEffectRoseSingal.Dispatch(1);
        Engine.Step();
        int count = view.transform.childCount;
        Assert.InRange(count, 4, 20);
        Engine.Run(1f);
        Assert.Equal(count, view.transform.childCount);
        // Sending 2 removes every rose within one frame.
        gd.showEffectRoseSingal.Dispatch(2);
        Engine.Step();
        Assert.Equal(0, view.transform.childCount);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void GiftGoldMoveFinishAsksForReplayPopup()
    {
        Boot();
        Kit.Make<ShowControlReplayView>("Replay");
        var steps = new List<DanceStep>();
        Kit.Get<ProcessDanceStepSignal>().AddListener(steps.Add);
        // Finishing the gift gold move makes the replay view send exactly one step,
        // ShowReplayPopup.
        Kit.Get<GiftGoldMoveFinishSignal>().Dispatch();
        Assert.Equal(new[] { DanceStep.ShowReplayPopup }, steps);
    }
}
