/*
 * Exercises the clinic and dress-up scene managers end to end: each test calls Kit.Boot, builds
 * the scene's objects with the helpers below, then moves time forward with Engine.Step or
 * Engine.Run so coroutines, tweens and Animator states can advance. Input arrives as dispatched
 * signals (treatment ids, drag, pinch and tap gestures, scene loads). Results are read back
 * through listener lists, which record dispatches in order so assertions check both order and
 * count, and through transforms, Animator state, analytics events, saved files and Kit.Errors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using Xunit;

// Clinic and dress-up scenes.
public class ClinicDressJobsTests
{
    static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }

    /// <summary>
    /// The default clip takes the object's own name and lasts 1 second. Each extra named clip lasts
    /// 9 seconds, so a clip started late in a run, such as the towel's celebration clip, is still
    /// playing when the test checks it.
    /// </summary>
    static Animation Anim(string name, params string[] clips)
    {
        Animation a = new GameObject(name).AddComponent<Animation>();
        a.clip = Clip(name, 1f);
        foreach (string c in clips) a.AddClip(Clip(c, 9f), c);
        return a;
    }

    // The clinic's Animator controller: the states and bools gaps.md lists, and the clips its sound map names.
    static GameClinicSceneManager MakeClinic()
    {
        // Stand is the only state with no clip and no bool. Every other state is entered through
        // its own bool.
        var ctrl = new RuntimeAnimatorController();
        ctrl.AddState("Base Layer.Stand", null, null);
        ctrl.AddState("Base Layer.Stand_Look", Clip("Clinic_daiji02", 1f), "IsLook");
        // The bool name is built from the state name, so "Spray" maps to "IsSpray", while "Pill"
        // is the exception and maps to "IsEatPill".
        foreach (var s in new[] { "Spray", "Pill", "Stethoscope", "Thermometer", "Smile" })
            ctrl.AddState("Base Layer." + s, Clip("Clinic_" + s, 1f), s == "Pill" ? "IsEatPill" : "Is" + s);
        ctrl.AddState("Base Layer.IceBag", Clip("Clinic_fubingdai", 1f), "IsIceBag");
        ctrl.AddState("Base Layer.Injection", Clip("Clinic_dazhen", 1f), "IsInjection");
        // Win's clip is 2 seconds against 1 second for the treatment clips, which is why the
        // celebration checks later wait up to 3 seconds.
        ctrl.AddState("Base Layer.Win", Clip("Clinic_shengli", 2f), "IsWin");
        // The four treatment sounds are registered as 1-second clips under Sounds/. The injector
        // test expects "2.16" to be the one playing.
        foreach (var s in new[] { "2.10", "2.15", "2.16", "2.17" }) Engine.AddResource("Sounds/" + s, new AudioClip { length = 1f });
        // The lambda fills in the clinic's animator controller, prop animations, face and head
        // materials and ice-bag particles on the new manager.
        return Kit.Make<GameClinicSceneManager>("Clinic", c =>
        {
            c.targetAnimatorController = ctrl;
            c.CupAnim = Anim("Cup"); c.IceBagAnim = Anim("IceBag"); c.PillAnim = Anim("Pill");
            c.TowelAnim = Anim("Towel", "prop_maojin_chiyao", "prop_maojin_shengli", "prop_maojin_daiji02");
            c.faceMaterial = new Material { name = "face" };
            c.headMaterial = new Material { name = "head" };
            c.IceBagPar = new GameObject("IceBagPar").AddComponent<ParticleSystem>();
        });
    }

    // Steps for up to the given time and tells whether the Animator entered the state on the way.
    static bool Sees(Animator a, string state, float seconds)
    {
        bool seen = false;
        // The flag is ORed on every frame, so a state entered and left again between checks still
        // counts. The loop runs about seconds / Engine.FrameTime steps, with the float sum
        // possibly adding one more.
        for (float t = 0; t < seconds; t += Engine.FrameTime) { Engine.Step(); seen |= a.GetCurrentAnimatorStateInfo(0).IsName(state); }
        return seen;
    }

    /// <summary>
    /// This only works while the clinic's copy of the character exists: with nothing found, Find's
    /// null result fails on .transform. The teardown check therefore calls GameObject.Find
    /// directly.
    /// </summary>
    static Transform Stooge() { return GameObject.Find("Stooge_0").transform; }

    [Fact]
    public void ClinicTreatsWithEachToolOnceAndCelebratesAfterTheEighth()
    {
        Kit.Boot();
        var dress = Kit.Get<GamePlayerDressController>();
        // The hair is requested on the main character and given one Step to apply before the
        // clinic opens, so the copy can be checked for the same hair.
        var main = dress.CreateMainCharacter(false);
        main.RequestNewClothByDesign("hairsalon_hair_item_001_1", false);
        Engine.Step();
        var clinic = MakeClinic();
        Engine.Run(0.2f);
        Assert.False(main.gameObject.activeSelf);
        Assert.NotNull(Stooge().Find("towel_hospitalgown_item"));
        Assert.NotNull(Stooge().Find("hairsalon_hair_item_001_1"));
        var headMats = Stooge().Find("model_basic_001_head_001").GetComponent<SkinnedMeshRenderer>().materials;
        // The clinic's head material is expected to be appended as the last material of the copy's
        // head renderer.
        Assert.Same(clinic.headMaterial, headMats.Last());

        var drag = new List<bool>(); var stars = new List<string>(); var moves = new List<MoveType>();
        Kit.Get<IsClinicCanDragSignal>().AddListener(drag.Add);
        Kit.Get<GenerateStarSingal>().AddListener((n, v) => stars.Add(n + "x" + v));
        Kit.Get<ClinicItemUpDownStateSignal>().AddListener(moves.Add);
        var play = Kit.Get<ClinicPlayAniSignal>();
        var animator = Stooge().GetComponent<Animator>();

        // The second dispatch comes while the injection is running and is expected to be dropped,
        // so only one drag-lock event (false) has been sent.
        play.Dispatch(GameClinicItemId.Injector);
        play.Dispatch(GameClinicItemId.Pill);     // ignored: a treatment is playing
        Assert.Equal(new[] { false }, drag);
        Engine.Run(0.2f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Injection"));
        Assert.Equal("2.16", clinic.GetComponent<AudioSource>().clip.name);
        // After 1.7 seconds in total, the injection is expected to have finished: dragging
        // unlocked again and one star event, recorded as name and value joined by "x".
        Engine.Run(1.5f);
        Assert.Equal(new[] { false, true }, drag);
        Assert.Equal(new[] { "5x13" }, stars);
        Assert.True(clinic.ItemCompleteState[GameClinicItemId.Injector]);
        // Pill staying incomplete confirms that the dispatch made during the injection was
        // ignored.
        Assert.False(clinic.ItemCompleteState[GameClinicItemId.Pill]);

        foreach (var t in new[] { GameClinicItemId.Perspective, GameClinicItemId.Spray, GameClinicItemId.Corron })
        {
            // These three tools are checked for completion straight after the dispatch, before any
            // frame is stepped.
            play.Dispatch(t);       // finishes at once, then smiles
            Assert.True(clinic.ItemCompleteState[t]);
            Assert.True(Sees(animator, "Base Layer.Smile", 1.5f));
        }
        // Four tools are done by now (the injector and these three) and no up or down move has
        // been sent yet.
        Assert.Empty(moves);
        foreach (var t in new[] { GameClinicItemId.IceBag, GameClinicItemId.Pill, GameClinicItemId.Stethoscope })
        {
            play.Dispatch(t);
            // moves.First() keeps checking the first move ever sent, which is expected to be Down
            // from the fifth tool onward. No Win state is seen for tools five to seven.
            Assert.False(Sees(animator, "Win", 2.5f));
            Assert.Equal(MoveType.Down, moves.First());   // the first group of four is done
        }
        // Termomete is the eighth tool, and the Win state is expected to appear within 3 seconds
        // of it.
        play.Dispatch(GameClinicItemId.Termomete);
        Assert.True(Sees(animator, "Win", 3f));
        Assert.DoesNotContain(MoveType.Up, moves);     // the last tool moves nothing
        // Eight stars in total, one per tool.
        Assert.Equal(8, stars.Count);
        Assert.True(clinic.TowelAnim.IsPlaying("prop_maojin_shengli"));
        Assert.Empty(Kit.Errors());

        // A category is added to the list first, so that the empty list checked after teardown
        // shows that leaving the clinic clears it.
        Kit.Get<GameData>().listSpaOverCategory.Add(AssetCategoryType.Dressup_Top);
        Object.Destroy(clinic.gameObject);
        // One Step lets the destroy take effect before the main character, the removal of the copy
        // and the current controller are checked.
        Engine.Step();
        Assert.Empty(Kit.Get<GameData>().listSpaOverCategory);
        Assert.True(main.gameObject.activeSelf);
        Assert.Null(GameObject.Find("Stooge_0"));
        Assert.Same(main, dress.mCurCharacterController);
    }

    [Fact]
    public void ClinicWithoutMainCharacterWearsTheDefaultHair()
    {
        Kit.Boot();
        var clinic = MakeClinic();
        Engine.Run(0.2f);
        // With no main character created, the copy is expected to wear hair 002_1 instead of
        // 001_1.
        Assert.NotNull(Stooge().Find("hairsalon_hair_item_002_1"));
        // Left mid-treatment: the gone clinic's coroutines stop with it.
        Kit.Get<ClinicPlayAniSignal>().Dispatch(GameClinicItemId.Injector);
        Engine.Run(0.2f);
        Object.Destroy(clinic.gameObject);
        // Three seconds covers the rest of the injection and its follow-up. Any error logged by a
        // leftover coroutine would show up in Kit.Errors.
        Engine.Run(3f);
        Assert.Empty(Kit.Errors());
    }

    // The dress-up scene's objects: a camera on a rig (the stand-in's rays run along +z), the background, buttons.
    static GameDressupSceneManager MakeDressup(GameObject next)
    {
        var rig = new GameObject("CameraRig");
        // The rig sits at y -15.81, so a camera local height of 15.81, as asserted later, puts the
        // camera at world height 0.
        rig.transform.position = new Vector3(0, -15.81f, -100f);
        var cam = Kit.Child(rig.transform, "Main Camera");
        // The tag lets Camera.main find this camera, which the drag test reads.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        new GameObject("Canvas_SceneBg_Texture");
        // The 512×512 mask resource is fetched again when leaving the scene and shapes the saved
        // picture's alpha.
        Engine.AddResource("brush/AvatarMask", new Texture2D(512, 512));
        return Kit.Make<GameDressupSceneManager>("Dressup", d =>
        {
            d.nextButton = next;
            d.avatarCamera = new GameObject("AvatarCamera").AddComponent<Camera>();
            d.characterClips = new[] { Clip("basic_standby", 2f), Clip("cloth_manyi", 2f), Clip("cloth_bumanyi", 2f) };
        });
    }

    static GameObject NextButton() { return Kit.Make<GameLoadLevelButtonView>("Next").gameObject; }

    static void Drag(ContinuousGesturePhase phase, float x, float y, float dx, float dy)
    {
        // Position is in screen pixels, and DeltaMove is this event's own movement.
        Kit.Get<DragGestureSignal>().Dispatch(new DragGesture { Phase = phase, Position = new Vector2(x, y), DeltaMove = new Vector2(dx, dy) });
    }

    static void Pinch(float delta)
    {
        var pinch = Kit.Get<PinchGestureSignal>();
        // Each pinch is a complete Started, Updated, Completed sequence with a single delta. The
        // tests pass ±10000 so the zoom ends at its nearest or farthest camera.
        pinch.Dispatch(new PinchGesture { Phase = ContinuousGesturePhase.Started });
        pinch.Dispatch(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = delta });
        pinch.Dispatch(new PinchGesture { Phase = ContinuousGesturePhase.Completed });
    }

    [Fact]
    public void DressupTurnsMovesZoomsOpensCategoriesAndSavesTheLook()
    {
        Kit.Boot();
        var delay = new List<bool>(); var cats = new List<GameSceneId>(); var items = new List<string>();
        Kit.Get<GameDelayLoadLevelSignal>().AddListener(delay.Add);
        Kit.Get<CreateUICategorySignal>().AddListener(cats.Add);
        Kit.Get<CreateUICategoryItemsSignal>().AddListener(c => items.Add(c.categoryName));
        var plugin = Kit.Get<GamePluginManager>();
        // The picture is deleted first, so that File.Exists later proves this run wrote it.
        string picture = plugin.GetTexturePersistentDataPath(plugin.characterAvatarImagePath);
        System.IO.File.Delete(picture);
        var next = NextButton();
        var view = MakeDressup(next);
        // The delay flag is expected to be true as soon as the scene is built and to go back to
        // false within 0.2 seconds.
        Assert.Equal(new[] { true }, delay);
        Assert.Equal(new[] { GameSceneId.Dress }, cats);
        Assert.Equal(GameSceneId.Nail, next.GetComponent<GameLoadLevelButtonView>().targetSceneId);
        Assert.Contains("Scene_Entry Map_Progress=0", AnalyticsSink.Events);
        Assert.Contains("Dress_Entry Status=unlocked", AnalyticsSink.Events);
        Assert.Contains("Dress_duration_unlocked [timed]", AnalyticsSink.Events);
        Engine.Run(0.2f);
        Assert.Equal(new[] { true, false }, delay);

        var dress = Kit.Get<GamePlayerDressController>();
        Transform ch = dress.mCharacterTrans, root = dress.mCharacterRootTrans, cam = Camera.main.transform;
        float turn = ch.eulerAngles.y;
        Drag(ContinuousGesturePhase.Started, 512, 384, 10, 1);
        // The Updated drag moves 20 pixels to the right, and the expected yaw is 10 degrees lower,
        // compared to two decimal places.
        Drag(ContinuousGesturePhase.Updated, 532, 384, 20, 0);
        Drag(ContinuousGesturePhase.Completed, 532, 384, 0, 0);
        Assert.Equal(turn - 10f, ch.eulerAngles.y, 2);

        Drag(ContinuousGesturePhase.Started, 512, 384, 0, 5);      // at the far camera the root cannot move
        Drag(ContinuousGesturePhase.Updated, 512, 684, 0, 300);
        Assert.Equal(0f, root.position.y, 3);
        Pinch(10000f);                                              // nearest camera
        Assert.Equal(new Vector3(0, 15.81f, 21.2f), cam.localPosition);
        Drag(ContinuousGesturePhase.Started, 512, 384, 0, 5);
        Drag(ContinuousGesturePhase.Updated, 512, 684, 0, 300);
        // At the nearest camera, a 300-pixel upward drag is expected to raise the root by 3.
        // Larger moves stop at 6 going up and at -0.8 going down.
        Assert.Equal(3f, root.position.y, 3);
        Drag(ContinuousGesturePhase.Updated, 512, 1384, 0, 700);
        Assert.Equal(6f, root.position.y, 3);
        Drag(ContinuousGesturePhase.Updated, 512, 0, 0, -1384);
        Assert.Equal(-0.8f, root.position.y, 3);
        Drag(ContinuousGesturePhase.Completed, 512, 0, 0, 0);
        Pinch(-10000f);                                             // back to the far camera, root recentred
        // The far camera's local position. The root is expected back at its local origin after
        // zooming out.
        Assert.Equal(new Vector3(-1.44f, 15.81f, 37.25f), cam.localPosition);
        Assert.Equal(Vector3.zero, root.localPosition);

        // A tap on the shoes (placed apart from the other parts) opens the shoes' items; a second tap on them, once open, does not.
        Transform shoes = ch.Find("dressup_shoes_item_001");
        shoes.localPosition = new Vector3(0, -0.8f, 0);
        var camera = cam.GetComponent<Camera>();
        // The tap's screen point is the shoes' world position projected through the main camera,
        // so the tap lands on them.
        Kit.Get<TapGestureSignal>().Dispatch(new TapGesture { Position = camera.WorldToScreenPoint(shoes.position) });
        Mesh baked = shoes.GetComponent<MeshCollider>().sharedMesh;   // the tap's own collider goes with its mesh
        Engine.Run(2.2f);                                           // the framing tween ends, and so does the standby clip
        // == is used rather than Assert.Null so that the object's own equality decides whether a
        // destroyed mesh counts as null.
        Assert.True(baked == null);
        Kit.Get<TapGestureSignal>().Dispatch(new TapGesture { Position = camera.WorldToScreenPoint(shoes.position) });
        // Only one category-items dispatch is expected, so the second tap opened nothing.
        Assert.Equal(new[] { "Dressup_Shoes" }, items);
        Assert.Equal(new Vector3(-0.4f, 15.81f, 25f), cam.localPosition);
        Assert.Equal(new Vector3(0, 5.5f, 0), root.localPosition);

        var anim = ch.GetComponent<Animation>();
        Assert.False(anim.isPlaying);
        Kit.Get<DressAniPlaySignal>().Dispatch("Dressup_Top");
        // Any one of the three character clips playing satisfies the check.
        Assert.Contains(new[] { "basic_standby", "cloth_manyi", "cloth_bumanyi" }, n => anim.IsPlaying(n));

        // Leaving: the scene switch waits until the masked picture and the clothes record are saved.
        var mask = (Texture2D)Resources.Load("brush/AvatarMask", typeof(Texture));
        Color[] shape = mask.GetPixels();
        // Only the first mask pixel is made white. The saved picture's first two alphas are
        // expected to be 1 and 0, showing that the mask sets the picture's alpha.
        shape[0] = Color.white;
        mask.SetPixels(shape);
        var record = Kit.Get<GameRecordStateModel>();
        bool savedFirst = false;
        // The Nail builder runs when that scene loads and records whether the picture and the
        // shoes in the clothes record already exist at that moment.
        Engine.AddScene("Nail", () => savedFirst = System.IO.File.Exists(picture) && record.GetCharacterRecordData.clothesList.Contains("dressup_shoes_item_001"));
        Kit.Prefab("UI Scene Transition");
        Kit.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Nail);
        Engine.Run(0.2f);
        Assert.True(savedFirst);
        Texture2D saved = null;
        var load = plugin.ProcessDownloadImage(picture, t => saved = t);
        // ProcessDownloadImage is an iterator, drained here synchronously so the callback has run
        // before the checks.
        while (load.MoveNext()) { }
        Assert.Equal(512, saved.width);
        Assert.Equal(new[] { 1f, 0f }, saved.GetPixels().Take(2).Select(c => c.a));
        Assert.False(Kit.Get<GameMainController>().DelaySceneEndSignal);
        // The dress-up view is expected to be destroyed by the scene switch.
        Assert.True(view == null);
        var data = Kit.Get<GameData>();
        Assert.Equal(new[] { GameSceneId.Dress }, data.sceneIdList);   // the first entry ended the first step
        Assert.Equal(150, data.DressUpScore);   // the default outfit's scores in items.txt
        // Leaving is expected to reset the character's scale and the root's position.
        Assert.Equal(Vector3.one, ch.localScale);
        Assert.Equal(Vector3.zero, root.localPosition);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void DressupDragOnUIOffTheCharacterOrWhileLockedTurnsNothing()
    {
        Kit.Boot();
        MakeDressup(NextButton());
        Engine.Run(0.2f);
        Transform ch = Kit.Get<GamePlayerDressController>().mCharacterTrans;
        float turn = ch.eulerAngles.y;
        var main = Kit.Root.GetComponent<GameMainController>();
        var data = Kit.Get<GameData>();
        // On UI / off the character (x 10) / with dragging locked.
        foreach (var (x, ui, can) in new[] { (512f, true, true), (10f, false, true), (512f, false, false) })
        {
            main.IsUGUITouched = ui;
            data.dressCanDrag = can;
            Drag(ContinuousGesturePhase.Started, x, 384, 10, 1);
            Drag(ContinuousGesturePhase.Updated, x + 20, 384, 20, 0);
            Drag(ContinuousGesturePhase.Completed, x + 20, 384, 0, 0);
        }
        Assert.Equal(turn, ch.eulerAngles.y, 2);
    }

    [Fact]
    public void DressupInTheFirstStepPointsAtNailAndGrantsNoStarAfterwardsAtMap()
    {
        // Each flow step boots afresh. The record marks Dress as already visited before the scene
        // is built.
        foreach (var step in new[] { FlowStatus.FirstStep, FlowStatus.SecondStep })
        {
            Kit.Boot();
            var record = Kit.Get<GameRecordStateModel>();
            record.SetFirstEnteredScene(GameSceneId.Dress, false);   // not the first visit
            record.flowStatus = step;
            var next = NextButton();
            var view = MakeDressup(next);
            Engine.Run(0.2f);
            Object.Destroy(view.gameObject);
            // One Step lets the destroy run the scene's teardown before the target, the scene list
            // and the analytics are checked.
            Engine.Step();
            bool first = step == FlowStatus.FirstStep;
            // In the first step the next button points at Nail and the scene list stays empty. In
            // the second it points at Map and holds one entry.
            Assert.Equal(first ? GameSceneId.Nail : GameSceneId.Map, next.GetComponent<GameLoadLevelButtonView>().targetSceneId);
            Assert.Equal(first ? 0 : 1, Kit.Get<GameData>().sceneIdList.Count);
            Assert.Equal(first, AnalyticsSink.Events.Contains("Scene_Entry Map_Progress=0"));
            Assert.Equal(!first, AnalyticsSink.Events.Contains("First_Time_Flow_Go_To_Boutique"));
            Assert.Empty(Kit.Errors());
        }
    }
}
