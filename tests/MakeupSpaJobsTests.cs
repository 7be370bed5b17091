/*
 * Tests the makeup item buttons, the spa drag and drop tools and the designed-look commands. Each
 * test builds minimal scene objects with Kit and drives them with pointer events, signal
 * dispatches and simulated time from Engine.Step and Engine.Run. Listeners are registered through
 * Heard before any action, so every dispatched signal is captured as a string in dispatch order.
 * Assertions made before a time step check what happens at once, and assertions made after one
 * check what a delayed step or tween finishes later. Most tests end by asserting that Kit.Errors
 * is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using Xunit;

// Makeup item buttons, spa tools and the designed-look commands.
public class MakeupSpaJobsTests
{
    /// <summary>
    /// Creates a bare scene object and applies a tag only when one is given. Scene needs the
    /// cameras tagged, and Camera.main finds the camera tagged MainCamera, while the drag parent
    /// needs only its name.
    /// </summary>
    static GameObject Obj(string name, string tag, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        if (tag != null) go.tag = tag;
        go.transform.position = pos;
        return go;
    }

    /// <summary>
    /// Pointer event that carries only a screen position. The tests use (512, 384) as the centre,
    /// and the steam test presses 500 pixels to the right of it to aim away from the face.
    /// </summary>
    static PointerEventData At(float x, float y) { return new PointerEventData { position = new Vector2(x, y) }; }

    /// <summary>
    /// Subscribes to the signal instance Kit resolves for T and returns the list the listener
    /// appends to. The listen delegate must turn each dispatch's arguments into one string, and
    /// dispatches fired later inside Engine.Run still land in the list in order.
    /// </summary>
    static List<string> Heard<T>(Action<T, Action<string>> listen) { var l = new List<string>(); listen(Kit.Get<T>(), l.Add); return l; }

    // The scene a makeup/spa screen holds: main character, main/UI/particle cameras, the tools' drag parent.
    // The main camera sits 100 below the UI camera: a tool pressed at screen centre aims steam at the face.
    static GamePlayerDressController Scene()
    {
        // Kit.Boot comes first because the dress controller and every later Kit.Get are resolved
        // from the context it sets up.
        Kit.Boot();
        GamePlayerDressController dc = Kit.Get<GamePlayerDressController>();
        // The main character is created before the cameras exist, and tests reach it through
        // mCurCharacterController.
        dc.CreateMainCharacter(false);
        Obj("Main Camera", "MainCamera", new Vector3(0, -100, -10)).AddComponent<Camera>();
        Obj("UI Camera", "UICamera", Vector3.zero).AddComponent<Camera>();
        Obj("Particle Camera", "Camera_Particel", Vector3.zero).AddComponent<Camera>();
        // The drag parent gets an Image like the tools do; a held perfume tool is reparented under
        // this object, which the perfume test checks by name.
        Obj("Spa_ToolsDragParent", null, Vector3.zero).AddComponent<Image>();
        // One frame lets the new objects run their start-up before a test acts on them.
        Engine.Step();
        return dc;
    }

    /// <summary>
    /// Makes a tool view under parent and adds an Image and a CanvasGroup before the caller's setup
    /// runs. Setup is where each test fills in the public fields the view reads, such as category,
    /// hide objects and progress bar.
    /// </summary>
    static T Tool<T>(string name, Transform parent, Action<T> setup) where T : Component
    {
        return Kit.Make<T>(name, v => { v.gameObject.AddComponent<Image>(); v.gameObject.AddComponent<CanvasGroup>(); setup(v); }, parent);
    }

    /// <summary>
    /// Builds a makeup item button with lock, get-free and select marks and an icon Image. It then
    /// dispatches InitUICategoryItemButtonSignal with the asset data looked up by id, and the tests
    /// read the marks and the icon right after this init.
    /// </summary>
    static GameMakeupWearItemView Item(string id)
    {
        GameMakeupWearItemView v = Kit.Make<GameMakeupWearItemView>(id, x =>
        {
            // New GameObjects start active, so any mark that is inactive after init was switched
            // off by the view.
            x.mLockekObj = new GameObject("lock"); x.mGetFreeObj = new GameObject("free"); x.mSelectObj = new GameObject("sel");
            // The icon sits on its own child so that its RectTransform size can be asserted
            // separately from the button's.
            x.mTargetImage = Kit.Child(x.transform, "icon").AddComponent<Image>();
        });
        Kit.Get<InitUICategoryItemButtonSignal>().Dispatch(Kit.Get<ItemConfigModel>().GetAssetData(id));
        return v;
    }

    [Fact]
    public void MakeupItem_LockIconVideoStarsWearAndTakeOff()
    {
        GameCharacterController ch = Scene().mCurCharacterController;
        // Set to a second makeup visit before any item is built, because the star value asserted
        // at the end depends on it.
        Kit.Get<GameRecordStateModel>().makeupSceneTimes = 2;
        // The mini store prefab must be available before the locked item is clicked while no video
        // is ready.
        Kit.Prefab("UIPrefabs/Common/MiniStorePrefab");
        // Records each icon request so the test can check the order of requests and which texture
        // ends up on the sprite.
        var asked = new List<CocoAssetData>(); Kit.Get<RequestAssetIconSignal>().AddListener(asked.Add);
        var stars = Heard<GenerateStarSingal>((s, add) => s.AddListener((c, v) => add(c + "x" + v)));
        var ads = Heard<RequestRewardedAdsSignal>((s, add) => s.AddListener(d => add(d.key)));
        // Lipstick 001 is worn before the buttons exist, so its button should start selected once
        // it is initialised.
        ch.RequestNewClothByDesign("makeup_lipstick_item_001", false);
        Engine.Step();
        // The icons are 64 by 32 rather than square, so the size check shows the icon is sized to
        // its texture.
        foreach (string id in new[] { "makeup_lipstick_item_002", "makeup_blush_item_002", "makeup_lipstick_item_001" })
            Engine.AddResource("Icons/" + id, new Texture2D(64, 32));

        var locked = Item("makeup_lipstick_item_002"); var other = Item("makeup_blush_item_002"); var free = Item("makeup_lipstick_item_001");
        // With no video ready, a locked item shows the lock mark and hides the get-free mark.
        Assert.True(locked.mLockekObj.activeSelf && !locked.mGetFreeObj.activeSelf);
        Assert.False(free.mLockekObj.activeSelf || free.mGetFreeObj.activeSelf);
        // Item makes one icon request per call, in the order the items were built.
        Assert.Equal(new[] { "makeup_lipstick_item_002", "makeup_blush_item_002", "makeup_lipstick_item_001" }, asked.Select(a => a.targetAssetId));
        Assert.Equal(new Vector2(64, 32), ((RectTransform)free.mTargetImage.transform).sizeDelta);
        // The sprite wraps the first texture handed back in the third request, which is the free
        // item's request.
        Assert.Same(asked[2].targetIcons[0], free.mTargetImage.sprite.texture);
        Assert.True(free.mSelectObj.activeSelf && !locked.mSelectObj.activeSelf);

        free.OnPointerClick(new PointerEventData());          // the worn item comes off
        Assert.Null(ch.GetDressupStatusRef(AssetCategoryType.MakeUp_Lipstick));
        Assert.False(free.mSelectObj.activeSelf);
        locked.OnPointerClick(new PointerEventData());        // locked, no video: the mini store
        Assert.NotNull(GameObject.Find("MiniStorePrefab(Clone)"));

        // The cast exposes SetReady on the ads double. The refresh signal afterwards makes the
        // buttons read readiness again; the blush button switches as well, so the refresh reaches
        // buttons of other categories.
        RewardedAds rv = (RewardedAds)Kit.Get<IRewardedAds>();
        rv.SetReady(true);
        Kit.Get<RequestRefreshButtonRvSignal>().Dispatch();
        Assert.True(locked.mGetFreeObj.activeSelf && other.mGetFreeObj.activeSelf && !locked.mLockekObj.activeSelf);
        locked.OnPointerClick(new PointerEventData());        // the video pays nothing: still locked
        Assert.True(locked.mGetFreeObj.activeSelf);
        rv.SetReady(true, true);
        locked.OnPointerClick(new PointerEventData());        // a paid video unlocks it
        // Each of the two clicks on the get-free mark requested one ad keyed by the item id. The
        // third click came after the unlock and requested none.
        Assert.Equal(new[] { "makeup_lipstick_item_002", "makeup_lipstick_item_002" }, ads);
        // No stars are granted at unlock time; the grant comes only after the item is worn below.
        Assert.Empty(stars);
        Assert.False(locked.mGetFreeObj.activeSelf || locked.mLockekObj.activeSelf);
        // Turning ads off again and refreshing puts the blush item back behind its lock, while the
        // unlocked lipstick stays unlocked.
        rv.SetReady(false);
        Kit.Get<RequestRefreshButtonRvSignal>().Dispatch();
        Assert.True(other.mLockekObj.activeSelf && !locked.mLockekObj.activeSelf);

        foreach (bool on in new[] { true, false, true })     // on, off, on again: the mark follows each click
        {
            locked.OnPointerClick(new PointerEventData());
            Assert.Equal(on, locked.mSelectObj.activeSelf);
            Assert.Equal(on, ch.GetDressupStatusRef(AssetCategoryType.MakeUp_Lipstick) != null);
        }
        // Half a second lets the star grant and the camera move finish, since both are asserted
        // only after this time step.
        Engine.Run(0.5f);
        Assert.Equal(new[] { "7x25" }, stars);                // RV table, second visit, paid once
        GameData gd = Kit.Get<GameData>();
        // The main camera takes the position that GameData gives for the lipstick category, with a
        // field of view of 18.
        Assert.Equal(gd.GetCategoryTypeCamPos(AssetCategoryType.MakeUp_Lipstick), Camera.main.transform.localPosition);
        Assert.Equal(18f, Camera.main.fieldOfView);
        Assert.Equal("makeup_lipstick_item_002", ch.GetDressupStatusRef(AssetCategoryType.MakeUp_Lipstick).targetAssetId);
        // The worn item shows up as a child of the character named after its id.
        Assert.NotNull(ch.transform.Find("makeup_lipstick_item_002"));
        // Analytics logs the paid video click together with its category and index.
        Assert.Contains("RV_Button_Clicked Category=MakeUp_Lipstick Index=2", AnalyticsSink.Events);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void MakeupItem_BundleUnlocks_DesignedOutfitStaysLocked_LateResultIgnored_FreeTable()
    {
        Scene();
        // A first makeup visit, where the test above used a second.
        Kit.Get<GameRecordStateModel>().makeupSceneTimes = 1;
        var stars = Heard<GenerateStarSingal>((s, add) => s.AddListener((c, v) => add(c + "x" + v)));
        ((RewardedAds)Kit.Get<IRewardedAds>()).SetReady(true);
        var lip = Item("makeup_lipstick_item_002"); var hair = Item("hairsalon_hair_item_003_1"); var blush = Item("makeup_blush_item_001");
        Assert.True(lip.mGetFreeObj.activeSelf);
        Assert.True(hair.mGetFreeObj.activeSelf);             // worn by a designed character, yet locked
        lip.OnPointerClick(new PointerEventData());           // an unpaid video ends the request
        Kit.Get<RewardedAdResultSignal>().Dispatch(true, new GameElementData(GameElementType.Item, "makeup_lipstick_item_002"));
        Assert.True(lip.mGetFreeObj.activeSelf);              // a later paid result, with no request open, is ignored
        // Recording the all-items bundle purchase and then refreshing clears every lock and
        // get-free mark, including the hair item's.
        Unibiller.RecordPurchase(Kit.Get<GameData>().GetProductBundleIdentifier(GameProductId.AllItems));
        Kit.Get<RequestRefreshButtonRvSignal>().Dispatch();
        Assert.False(lip.mGetFreeObj.activeSelf || lip.mLockekObj.activeSelf || hair.mGetFreeObj.activeSelf);
        // Both clicks wear an unlocked item and grant stars with no time step, unlike the paid
        // unlock above, which needed Engine.Run before its stars arrived.
        hair.OnPointerClick(new PointerEventData());
        blush.OnPointerClick(new PointerEventData());
        Assert.Equal(new[] { "7x35", "5x35" }, stars);
        Assert.Empty(Kit.Errors());
    }

    /// <summary>
    /// Builds a spa drag tool of category t and first creates a particle object with the given name
    /// in the scene. Its plate and progress bar are made under tools, and local position (1, 0, 0)
    /// is the home spot the perfume tool must return to.
    /// </summary>
    static GameSpaDragItemView Drag(Transform tools, AssetCategoryType t, string particle)
    {
        Obj(particle, null, Vector3.zero).AddComponent<ParticleSystem>();
        return Tool<GameSpaDragItemView>(t.ToString(), tools, v =>
        {
            v.targetCategoryType = t; v.transform.localPosition = new Vector3(1, 0, 0);
            v.hideObjs = new[] { Kit.Child(tools, "plate " + t) };
            v.processBarImage = Kit.Child(tools, "bar " + t).AddComponent<Image>();
        });
    }

    [Fact]
    public void SpaDragTools_PerfumeFillsWhileHeld_SteamOnlyOnFace()
    {
        Scene();
        // The tools parent sits away from the origin, so returning home is checked against this
        // parent and not against world zero.
        Transform tools = Obj("Tools", null, new Vector3(3, 3, 0)).transform;
        var over = Heard<SpaCategoryOverSignal>((s, add) => s.AddListener(t => add(t.ToString())));
        var plate = Heard<ShowOrHideSpaPlateSignal>((s, add) => s.AddListener((b, t) => add(b + " " + t)));
        var next = Heard<UICategoryButtonSelectByNameSignal>((s, add) => s.AddListener(add));
        var clean = Heard<SpaCleanMainPaintSignal>((s, add) => s.AddListener((t, b) => add(t.ToString())));
        var perfume = Drag(tools, AssetCategoryType.Spa_Perfume, "particle_spa_perfume");
        var steam = Drag(tools, AssetCategoryType.Spa_Steam, "particle_spa_steam");
        Assert.False(perfume.processBarImage.gameObject.activeSelf);
        // The first hold lasts one second and is released before the fill ends; the bar hiding
        // again shows that the fill resets.
        perfume.OnPointerDown(At(512, 384));
        Engine.Run(1f);
        perfume.OnPointerUp(At(512, 384));                    // let go early: the fill starts over
        Assert.False(perfume.processBarImage.gameObject.activeSelf);

        perfume.OnPointerDown(At(512, 384));
        // While the tool is held, it is reparented under the drag parent and its plate is hidden.
        Assert.Equal("Spa_ToolsDragParent", perfume.transform.parent.name);
        Assert.False(perfume.hideObjs[0].activeSelf);
        Engine.Run(1f);
        // After one second of the second hold the bar is near 0.4, so a full fill takes about 2.5
        // s; the range allows for frame rounding.
        Assert.InRange(perfume.processBarImage.fillAmount, 0.37f, 0.43f);
        Assert.True(perfume.targetParticleEffect.isPlaying);
        // Two more seconds makes three in total, past the 2.5 s a fill needs, so the bar is
        // clamped at 1 and perfume is reported over once.
        Engine.Run(2f);
        Assert.Equal(1f, perfume.processBarImage.fillAmount);
        Assert.Equal(new[] { "Spa_Perfume" }, over);
        // Release sends the tool home, stops its effect, shows its plate again and dispatches the
        // plate signal with false for perfume.
        perfume.OnPointerUp(At(512, 384));
        Assert.Same(tools, perfume.transform.parent);
        Assert.Equal(new Vector3(1, 0, 0), perfume.transform.localPosition);
        Assert.False(perfume.processBarImage.gameObject.activeSelf || perfume.targetParticleEffect.isPlaying);
        Assert.True(perfume.hideObjs[0].activeSelf);
        Assert.Equal(new[] { "False Spa_Perfume" }, plate);

        steam.OnPointerDown(At(1012, 384));                   // aimed beside the face
        Engine.Run(1f);
        // After a second held beside the face the bar reads 0.001 instead of about 0.4, so
        // progress only builds once the drag below aims at the face.
        Assert.Equal(0.001f, steam.processBarImage.fillAmount);
        steam.OnDrag(At(512, 384));
        // 3.5 s on the face fills the bar and sends one clean-paint signal for steam, while
        // perfume sent none even though the listener was active.
        Engine.Run(3.5f);
        Assert.Equal(1f, steam.processBarImage.fillAmount);
        Assert.Equal(new[] { "Spa_Steam" }, clean);
        steam.OnPointerUp(At(512, 384));
        Assert.Equal(new[] { "Spa_Perfume", "Spa_Steam" }, over);
        // When steam finishes, the mask is the next category button requested by name.
        Assert.Equal(new[] { "Spa_Mask" }, next);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void SpaSteam_CategoryAlreadyOver_DoesNotCleanAgain()
    {
        Scene();
        var clean = Heard<SpaCleanMainPaintSignal>((s, add) => s.AddListener((t, b) => add(t.ToString())));
        var next = Heard<UICategoryButtonSelectByNameSignal>((s, add) => s.AddListener(add));
        // Steam is marked over before its tool exists, so the full fill below sends no clean-paint
        // signal but still requests the next category.
        Kit.Get<SpaCategoryOverSignal>().Dispatch(AssetCategoryType.Spa_Steam);
        var steam = Drag(Obj("Tools", null, Vector3.zero).transform, AssetCategoryType.Spa_Steam, "particle_spa_steam");
        steam.OnPointerDown(At(512, 384));
        Engine.Run(3.5f);
        steam.OnPointerUp(At(512, 384));
        Assert.Empty(clean);
        Assert.Equal(new[] { "Spa_Mask" }, next);
    }

    [Fact]
    public void SpaDropTools_PadsSnapToFreeSlots_StripPeelsToNextCategory()
    {
        Scene();
        Transform pads = Obj("Pads", null, Vector3.zero).transform;
        // Factory for mask pads placed under one parent, with nothing to hide.
        Func<string, GameSpaDropItemView> pad = n => Tool<GameSpaDropItemView>(n, pads, v => { v.targetCategoryType = AssetCategoryType.Spa_Mask; v.hideObjs = new GameObject[0]; });
        var pad1 = pad("pad1"); var pad2 = pad("pad2");
        // put runs a full press, begin-drag, drag and release on a pad, then waits 0.3 s for the
        // snap to finish.
        Action<GameSpaDropItemView> put = p => { p.OnPointerDown(At(600, 400)); p.OnBeginDrag(At(600, 400)); p.OnDrag(At(500, 500)); p.OnPointerUp(At(500, 500)); Engine.Run(0.3f); };
        put(pad1);
        // The first pad snaps to the first free slot's local position.
        Assert.Equal(new Vector3(-196, 335, 0), pad1.transform.localPosition);
        Kit.Get<SpaNozzleStatusSignal>().Dispatch(true);      // a slot left: the pad comes home
        Assert.Equal(Vector3.zero, pad1.transform.localPosition);
        // The second pad takes the next slot, 175 further left: -196 minus 175 gives -371.
        put(pad1); put(pad2);
        Assert.Equal(new Vector3(-371, 335, 0), pad2.transform.localPosition);
        Kit.Get<SpaNozzleStatusSignal>().Dispatch(true);      // both slots taken: the pads hide
        Assert.Equal(Vector3.zero, pad1.transform.localScale);
        Assert.Equal(Vector3.zero, pad2.transform.localScale);

        GameData gd = Kit.Get<GameData>();
        var tips = Heard<ShowOrHideToolTipSignal>((s, add) => s.AddListener((t, b) => add(t + " " + b)));
        var clean = Heard<SpaCleanMainPaintSignal>((s, add) => s.AddListener((t, b) => add(t.ToString())));
        var over = Heard<SpaCategoryOverSignal>((s, add) => s.AddListener(t => add(t.ToString())));
        var next = Heard<UICategoryButtonSelectByNameSignal>((s, add) => s.AddListener(add));
        // Each strip gets its own holder, so the test can check that the unused strip's holder is
        // scaled to zero.
        Func<string, GameSpaDropPaintItemView> strip = n => Tool<GameSpaDropPaintItemView>(n, Obj(n + " holder", null, Vector3.zero).transform, v =>
        {
            // targetPutPos is where a placed strip settles, and the blink Image is its first
            // child, which is read back below.
            v.targetCategoryType = AssetCategoryType.Spa_NoseStrip; v.hideObjs = new GameObject[0]; v.targetPutPos = new Vector3(0, 50, 0);
            Kit.Child(v.transform, "blink").AddComponent<Image>();
        });
        var s1 = strip("strip1"); var s2 = strip("strip2");
        // Tips are on, so a press shows the tool tip.
        Assert.True(gd.isTipShow);
        s1.OnPointerDown(At(512, 384));
        s1.OnPointerUp(At(512, 384));
        // The press shows the tip twice and the release hides it once, in that order.
        Assert.Equal(new[] { "Spa_NoseStrip True", "Spa_NoseStrip True", "Spa_NoseStrip False" }, tips);
        // After the 0.3 s snap, the nose paint has been cleaned once, the strip sits at
        // targetPutPos and the other strip's holder has shrunk to zero.
        Engine.Run(0.3f);
        Assert.Equal(new[] { "Spa_NoseStrip" }, clean);
        Assert.Equal(new Vector3(0, 50, 0), s1.transform.localPosition);
        Assert.Equal(Vector3.zero, s2.transform.parent.localScale);
        Image blink = s1.transform.GetChild(0).GetComponent<Image>();
        // The blink alpha is 1 at 3.5 s after placement and 0 by 4 s.
        Engine.Run(3.5f);
        Assert.Equal(1f, blink.color.a);
        Engine.Run(0.5f);
        Assert.Equal(0f, blink.color.a);
        // The strip is dragged off twice; the first drag alone is not checked.
        for (int i = 0; i < 2; i++) { s1.OnBeginDrag(At(512, 384)); s1.OnDrag(At(600, 600)); s1.OnEndDrag(At(600, 600)); }
        // One frame later the category is over, perfume is requested next, the strip's holder is
        // hidden and the blink is reset to white.
        Engine.Step();
        Assert.Equal(new[] { "Spa_NoseStrip" }, over);
        Assert.Equal("Spa_Perfume", next[0]);
        Assert.Equal(Vector3.zero, s1.transform.parent.localScale);
        Assert.Equal(Color.white, blink.color);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void DesignedLook_DressMorphTintTextureAndNoCharacter()
    {
        Kit.Boot();
        GameData gd = Kit.Get<GameData>();
        // Built without Scene, so no cameras exist here; only the character and the signals are
        // involved.
        var ch = Kit.Get<GamePlayerDressController>().CreateNewCharaterTrans("Designed", DressPersonType.coco, 0);
        // Holds the command binder's retained list so the dress command can be seen pending and
        // then released.
        var retained = Kit.Root.context.commandBinder.retainedCommands;
        // Renderer names are sorted, so the part sets are compared regardless of order.
        Func<string[]> parts = () => ch.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.name).OrderBy(n => n).ToArray();
        Func<string, Material> mat = n => ch.transform.Find(n).GetComponent<SkinnedMeshRenderer>().material;

        Kit.Get<GameDesignDressSignal>().Dispatch(GameCharacterTypes.Girl1, ch, false);
        // The dress command stays retained until the next frame and is released once the parts
        // have been swapped.
        Assert.Single(retained);
        Engine.Step();
        Assert.Empty(retained);
        Assert.Equal(gd.GameDesignDressInfos(GameCharacterTypes.Girl1).OrderBy(n => n), parts());

        Kit.Get<GameDesignFaceliftSignal>().Dispatch(GameCharacterTypes.Girl1, ch);
        // The facelift sets morph channel 1 on the head and on the body to different percents.
        Assert.Equal(0.6f, ch.transform.Find("model_basic_001_head_001").GetComponent<MegaMorph>().GetPercent(1));
        Assert.Equal(0.1f, ch.transform.Find("model_basic_001_body_001").GetComponent<MegaMorph>().GetPercent(1));

        Kit.Get<GameDesignSkinColorByColorSignal>().Dispatch(GameCharacterTypes.Girl1, ch);
        Color skin = gd.GameDesignSkinColorByColor(GameCharacterTypes.Girl1);
        // The skin colour reaches only the head and body materials, and the dress material stays
        // white.
        Assert.Equal(skin, mat("model_basic_001_head_001").color);
        Assert.Equal(skin, mat("model_basic_001_body_001").color);
        Assert.Equal(Color.white, mat("dressup_dress_item_001").color);

        Texture2D head = new Texture2D(4, 4), body = new Texture2D(4, 4);
        // Textures registered under Skin/ for girl1; Assert.Same checks that these exact instances
        // become each material's _MainTex.
        Engine.AddResource("Skin/girl1_head", head); Engine.AddResource("Skin/girl1_body", body);
        int finished = 0; Kit.Get<GameDesignCharacterFinishedSignal>().AddListener(() => finished++);
        Kit.Get<GameDesignSkinColorByTextureSignal>().Dispatch(GameCharacterTypes.Girl1, ch);
        Assert.Same(head, mat("model_basic_001_head_001").GetTexture("_MainTex"));
        Assert.Same(body, mat("model_basic_001_body_001").GetTexture("_MainTex"));
        // The finished signal, subscribed just before the texture step, fires once for it.
        Assert.Equal(1, finished);

        var record = Kit.Get<GameRecordStateModel>().GetCharacterRecordData;
        record.characterType = GameCharacterTypes.Girl2;
        record.clothesList = new List<string> { "model_basic_001_head_002", "dressup_top_item_002" };
        var boyRecord = Kit.Get<GameRecordStateModel>().GetBoyCharacterRecordData;   // a saved boy does not dress the girl
        boyRecord.characterType = GameCharacterTypes.Boy1;
        boyRecord.clothesList = new List<string> { "dressup_top_item_003" };
        // With the flag true, the saved girl record drives the dress: its clothes become the parts
        // and curRole becomes its character type, even though Girl1 is passed in.
        Kit.Get<GameDesignDressSignal>().Dispatch(GameCharacterTypes.Girl1, ch, true);
        Engine.Step();
        Assert.Equal(record.clothesList.OrderBy(n => n), parts());
        Assert.Equal(GameCharacterTypes.Girl2, gd.curRole);

        // A controller with no character: each of the three commands logs an error instead of
        // acting, and finished is not raised again.
        var bare = Kit.Make<GameCharacterController>("Bare");
        // The log is cleared first, so the count covers only these three dispatches.
        Engine.Logs.Clear();
        Kit.Get<GameDesignFaceliftSignal>().Dispatch(GameCharacterTypes.Girl1, bare);
        Kit.Get<GameDesignSkinColorByColorSignal>().Dispatch(GameCharacterTypes.Girl1, bare);
        Kit.Get<GameDesignSkinColorByTextureSignal>().Dispatch(GameCharacterTypes.Girl1, bare);
        Assert.Equal(3, Engine.Logs.Count(l => l == "Error: character is null"));
        Assert.Equal(1, finished);
    }
}
