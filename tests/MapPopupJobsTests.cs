/*
 * Drives the map's popups and rewards through the game's signals and views, then checks what each
 * leaves behind: texts, sizes, counts, analytics events and errors. Helpers build each popup as a
 * Resources prefab (OpenPhone, GiftPrefab, ShowGiftView) and attach listeners that count or record
 * signal payloads before a test dispatches or clicks. Every test starts with Kit.Boot and moves
 * time forward with Engine.Step or Engine.Run. The asserted timings therefore mark windows in
 * which an animation or timeout must have started or finished. Private view fields are filled by
 * reflection through Set.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using Xunit;

// Map popups and rewards: phone message, map stars, daily timer, gift, gift request, store analytics.
public class MapPopupJobsTests
{
    /// <summary>
    /// Sets an instance field by name, public or private. GetField returns null for an unknown
    /// name, so a misspelt field fails with a NullReferenceException rather than passing silently.
    /// </summary>
    static void Set(object o, string f, object v)
    {
        o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v);
    }

    /// <summary>
    /// A sprite over the whole w×h texture with its pivot at the bottom-left corner. Tests read the
    /// sprite's size back from the images it is placed in.
    /// </summary>
    static Sprite Spr(int w, int h) { return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.zero); }

    /// <summary>
    /// Creates a named child under parent and returns the component added to it, so one call builds
    /// each UI part a view expects.
    /// </summary>
    static T Ui<T>(Transform parent, string name) where T : Component { return Kit.Child(parent, name).AddComponent<T>(); }

    // The phone popup for pType with one message (one button label) whose Go leads to pScene, opened as the map
    // does: the controller, its message list and its layouts are a Resources prefab that is instantiated.
    static GamePhoneMessageAutoCountoller OpenPhone(PhoneMsgType pType, GameSceneId pScene)
    {
        Kit.Get<GameData>().curMsg = pType;
        // The popup is built on the registered prefab. Everything set up below is copied when the
        // clone is instantiated, and the prefab itself is left as set here.
        var p = Kit.Prefab("PhoneMessage/MobileMessagePopup").AddComponent<GamePhoneMessageAutoCountoller>();
        p.messageParent = Kit.Child(p.transform, "Msg");
        Transform a = Kit.Child(p.messageParent.transform, "LayoutA").transform;
        Ui<Text>(a, "classcontenttext");
        Ui<Text>(Kit.Child(Kit.Child(a, "Btn1").transform, "L").transform, "classbtntext");
        Ui<Text>(Kit.Child(Kit.Child(a, "Btn2").transform, "L").transform, "classbtntext");
        // LayoutA holds the one content text and two buttons. LayoutB is a second layout, which
        // the first test expects to be gone from the clone.
        p.contentTransform = new[] { a, Kit.Child(p.messageParent.transform, "LayoutB").transform };
        // One content item with a single button label, so only the first of the two buttons should
        // end up shown.
        var item = new PhoneContentItem { contentLocalization = "1.1", btnLocalization = new[] { "go" }, btnSceneId = pScene };
        p.content = new[] { new PhoneMsgContent { type = pType, trans = a, content = new[] { item } } };
        Set(p, "m_head", new[] { Ui<Image>(p.transform, "Head") });
        Set(p, "SenderSprite", new[] { new PhoneSenderSpriteMap { name = PhoneSenderName.Name5, sprite = Spr(64, 48) } });
        Set(p, "BuildSprites", new[] { new MapBulidSpriteMap { id = GameSceneId.Show, sprite = Spr(9, 9) } });
        Set(p, "m_BuildSprite", Ui<Image>(p.transform, "Build"));
        // Returns the clone, not the built object, so the first test can check the clone's written
        // texts against the untouched prefab.
        var clone = Object.Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup", typeof(GameObject))) as GameObject;
        return clone.GetComponent<GamePhoneMessageAutoCountoller>();
    }

    static List<string> Record(GamePhoneMessageDestorySignal s)
    {
        var sent = new List<string>();
        // Each destroy dispatch is stored as "scene type", for example "None DailyInviation" when
        // the popup closes without a target scene.
        s.AddListener((id, type) => sent.Add(id + " " + type));
        return sent;
    }

    [Fact]
    public void PhonePopupShowsMessageThenCloseReportsNoneAndFreesDragging()
    {
        Kit.Boot();
        var main = Kit.Get<GameMainController>();
        var sent = Record(Kit.Get<GamePhoneMessageDestorySignal>());
        int closes = 0;
        Kit.Get<GamePhoneMessageCloseSignal>().AddListener(s => closes++);
        var p = OpenPhone(PhoneMsgType.DailyInviation, GameSceneId.Show);
        // The Close button is a child of the popup clone, so it is destroyed together with it.
        var close = Kit.Make<GamePhoneMessageButtonView>("Close", b => b.btnStatus = PhoneMessageCloseStatus.Close, p.transform);
        // Gives the popup 0.6 s to write its texts and grow in, since messageParent is expected to
        // be at full scale afterwards.
        Engine.Run(0.6f);

        Assert.True(p.contentTransform[1] == null);
        Text[] texts = p.contentTransform[0].GetComponentsInChildren<Text>(true);
        Assert.Equal(GameLocalization.Get("txt_message_1.1"), texts[0].text);
        Assert.Equal(GameLocalization.Get("invitation_txt_go"), texts[1].text);
        // texts[1] and texts[2] are the two button labels, and their grandparents are Btn1 and
        // Btn2. Only the first button, the one given a label, is expected to be active.
        Assert.True(texts[1].transform.parent.parent.gameObject.activeSelf);
        Assert.False(texts[2].transform.parent.parent.gameObject.activeSelf);
        // The prefab keeps both layouts and its texts stay unwritten.
        var prefab = ((GameObject)Resources.Load("PhoneMessage/MobileMessagePopup", typeof(GameObject))).GetComponent<GamePhoneMessageAutoCountoller>();
        Assert.True(prefab.contentTransform[0] != null && prefab.contentTransform[1] != null);
        Assert.All(prefab.GetComponentsInChildren<Text>(true), t => Assert.True(string.IsNullOrEmpty(t.text)));
        // DailyInviation comes from the player's boy (Nerd): Name5's portrait at its own size.
        Image head = p.transform.Find("Head").GetComponent<Image>();
        Assert.Equal(new Vector2(64, 48), ((RectTransform)head.transform).sizeDelta);
        Image build = p.transform.Find("Build").GetComponent<Image>();
        Assert.Equal(9f, build.sprite.rect.width);
        // The building image gets the sprite mapped to Show, the message's target scene, but a
        // fixed 250×165 size rather than the sprite's 9×9.
        Assert.Equal(new Vector2(250, 165), ((RectTransform)build.transform).sizeDelta);
        Assert.True(Vector3.Distance(Vector3.one, p.messageParent.transform.localScale) < 0.01f);
        // While the popup is open the map cannot be dragged, and GameData records that a phone
        // message is showing.
        Assert.False(main.isCanDrag);
        Assert.True(Kit.Get<GameData>().isHasPhone);

        close.OnPointerClick(null);
        // A second click must not close the popup again, so closes stays at 1.
        close.OnPointerClick(null);
        Assert.Equal(1, closes);
        // A Go dispatched after the close changes nothing, because the destroy signal was already
        // sent once with scene None.
        Kit.Get<GamePhoneMessageCloseSignal>().Dispatch(PhoneMessageCloseStatus.Go);
        Assert.Equal(new[] { "None DailyInviation" }, sent);
        Assert.True(main.isCanDrag);
        // 0.1 s after closing, the popup still exists and is shrinking. By 0.25 s it is destroyed
        // and the phone flag is cleared.
        Engine.Run(0.1f);
        Assert.True(p != null && p.messageParent.transform.localScale.x < 0.9f);
        Engine.Run(0.15f);
        // Unity's overloaded == reports destroyed objects as null, so this checks that the popup
        // was destroyed, not that a reference was dropped.
        Assert.True(p == null);
        Assert.False(Kit.Get<GameData>().isHasPhone);
        Assert.Contains("end PhoneMessagePopUp_duration_unlocked", AnalyticsSink.Events);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void PhonePopupGoReportsSceneAndFirstPlayKeepsDraggingLocked()
    {
        Kit.Boot();
        var main = Kit.Get<GameMainController>();
        var sent = Record(Kit.Get<GamePhoneMessageDestorySignal>());
        // Go reports the message's btnSceneId (Show) in the destroy signal instead of None.
        var go = Kit.Make<GamePhoneMessageButtonView>("Go", b => b.btnStatus = PhoneMessageCloseStatus.Go, OpenPhone(PhoneMsgType.DailyInviation, GameSceneId.Show).transform);
        Engine.Step();
        go.OnPointerClick(null);
        Engine.Run(0.3f);
        // Dragging stays locked after Go, and it also stays locked after closing a FirstPlay
        // message.
        Assert.False(main.isCanDrag);

        var close = Kit.Make<GamePhoneMessageButtonView>("Close", b => b.btnStatus = PhoneMessageCloseStatus.Close, OpenPhone(PhoneMsgType.FirstPlay, GameSceneId.None).transform);
        Engine.Step();
        close.OnPointerClick(null);
        Engine.Run(0.3f);
        Assert.False(main.isCanDrag);
        // Each popup sends exactly one destroy, in order. The FirstPlay message was opened with no
        // target scene.
        Assert.Equal(new[] { "Show DailyInviation", "None FirstPlay" }, sent);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void MapStarBarShowsCappedCountAndStarFliesIn()
    {
        Kit.Boot();
        var record = Kit.Get<GameRecordStateModel>();
        var data = Kit.Get<GameData>();
        // With showTimes 2 the maximum is expected to be 3. The current count of 5 is therefore
        // cut down to 3, and the bar shows full.
        record.showTimes = 2;
        record.currentStar = 5;
        data.sceneIdList.Add(GameSceneId.Spa);
        int finished = 0;
        Kit.Get<MapStarFlyFinishSignal>().AddListener(() => finished++);
        Transform target = Kit.Child(null, "MapButton").transform;
        target.position = new Vector3(3, 4, 0);
        GameObject starPrefab = Engine.CreatePrefab("MapStar");
        starPrefab.AddComponent<GameMapStarMove>().targetPos = target;
        // The star prefab gets a GameMapStarMove whose target is MapButton at (3, 4, 0), and the
        // view spawns it under createPos.
        var view = Kit.Make<GameMapStarView>("StarBar", v =>
        {
            v.starProcessImage = Ui<Image>(v.transform, "Bar");
            v.starText = Ui<Text>(v.transform, "Count");
            v.mapStar = starPrefab;
            v.createPos = Kit.Child(v.transform, "Create").transform;
            v.createPos.position = new Vector3(1, 1, 0);
        });
        Engine.Step();

        Assert.Equal(3, record.maxStar);
        Assert.Equal(3, record.currentStar);
        Assert.Equal(1f, view.starProcessImage.fillAmount);
        Assert.Equal("3 / 3", view.starText.text);
        // The spawned star is the first child of createPos.
        Transform star = view.createPos.GetChild(0);
        Vector3 landed = Vector3.zero;
        // This listener is added after the counter, so it reads the star's position at the moment
        // the finish signal fires. That position should equal the target's.
        Kit.Get<MapStarFlyFinishSignal>().AddListener(() => landed = star.position);
        // The flight ends between 0.9 and 1.1 s: lastStarCount changes from 0 to 1 only in that
        // window, and the star is destroyed afterwards.
        Engine.Run(0.9f);
        Assert.Equal(0, data.lastStarCount);
        Engine.Run(0.2f);
        Assert.Equal(1, data.lastStarCount);
        Assert.Equal(1, finished);
        Assert.Equal(target.position, landed);
        Assert.True(star == null);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void MapStarMaxFollowsShowTimes()
    {
        Kit.Boot();
        var record = Kit.Get<GameRecordStateModel>();
        // Pairs of showTimes and the expected maximum: 1→1, 3→7, 4→10, alongside 2→3 in the test
        // above.
        foreach (var (times, max) in new[] { (1, 1), (3, 7), (4, 10) })
        {
            record.showTimes = times;
            record.currentStar = 1;
            var view = Kit.Make<GameMapStarView>("StarBar", v =>
            {
                v.starProcessImage = Ui<Image>(v.transform, "Bar");
                v.starText = Ui<Text>(v.transform, "Count");
            });
            Engine.Step();
            Assert.Equal("1 / " + max, view.starText.text);
            // fillAmount is current / max, compared to four decimal places; for example, 1 / 7 ≈
            // 0.1429.
            Assert.Equal(1f / max, view.starProcessImage.fillAmount, 4);
        }
    }

    [Fact]
    public void DailyTimerCountsDownEachSecondThenHidesMarkers()
    {
        Kit.Boot();
        var main = Kit.Get<GameMainController>();
        // The day's wait ends 3.5 s into the run, and Restaurant stays locked until then.
        main.dailyEndTime = 3.5f;
        var timer = Kit.Make<MapDailyTimer>("Timer", t =>
        {
            t.text = t.gameObject.AddComponent<TextMesh>();
            t.trans = new[] { Kit.Child(t.transform, "Lock").transform, Kit.Child(t.transform, "Clock").transform };
        });
        Engine.Step();
        Assert.True(main.GetSceneIsLocked(GameSceneId.Restaurant));
        // The display drops the fraction: 3.5 s left shows as 00:00:03, and one second later as
        // 00:00:02.
        Assert.Equal("00:00:03", timer.text.text);
        Engine.Run(1f);
        Assert.Equal("00:00:02", timer.text.text);
        Assert.True(timer.trans[0].gameObject.activeSelf);
        // Once the end time has passed, the text stops at zero, Restaurant unlocks, and both the
        // lock and clock markers are hidden.
        Engine.Run(3f);
        Assert.Equal("00:00:00", timer.text.text);
        Assert.False(main.GetSceneIsLocked(GameSceneId.Restaurant));
        Assert.False(timer.trans[0].gameObject.activeSelf);
        Assert.False(timer.trans[1].gameObject.activeSelf);
    }
    // The map gift modal: GameGiftView on its root with the parts it finds and one star mover.
    static void GiftPrefab()
    {
        // Registers the gift prefab under the path that OpenGift asks the modality manager for.
        // The children are the named parts the view looks up.
        GameObject g = Kit.Prefab("UIPrefabs/Common/Gift");
        Transform t = g.transform;
        foreach (string n in new[] { "Gift_Top", "Gift_Bg", "GiftLighting" }) Kit.Child(t, n);
        // Only the second lighting object carries a rotator.
        Kit.Child(t, "GiftLighting (1)").AddComponent<UIAutoRotate>();
        g.AddComponent<Animation>();
        var v = g.AddComponent<GameGiftView>();
        v.LVPower = Ui<Image>(t, "LV");
        v.LVText = Ui<Text>(t, "LVText");
        v.playerIcon = Ui<Image>(t, "Icon");
        v.starPar = Kit.Child(t, "StarPar");
        v.starPar.SetActive(false);
        // The map star and the one entry in star both fly to the level bar image. The map star is
        // marked isStar and starts hidden.
        v.mapStar = Mover(t, v.LVPower.gameObject);
        v.mapStar.GetComponent<GameGoldMoveView>().isStar = true;
        v.mapStar.SetActive(false);
        v.star = new[] { Mover(t, v.LVPower.gameObject) };
    }

    static GameObject Mover(Transform parent, GameObject target)
    {
        GameObject s = Kit.Child(parent, "Star");
        var m = s.AddComponent<GameGoldMoveView>();
        // A short flight, so the gift's timing is set mostly by the view itself.
        m.flyTime = 0.1f;
        m.targetObject = target;
        m.particle = s.AddComponent<ParticleSystem>();
        m.IconAnimation = s.AddComponent<Animation>();
        return s;
    }

    // Opens the gift as GameShowGift does; counts [level ups, plain finishes].
    static int[] OpenGift(int pFans, int pScore)
    {
        // pFans is the fans value before opening, and pScore is the scene score the gift adds to
        // it.
        Kit.Get<GameRecordStateModel>().fansValue = pFans;
        Kit.Get<GameData>().CurSceneScore = pScore;
        int[] sent = new int[2];
        // Listeners are attached before the modal opens, so no dispatch is missed.
        Kit.Get<LevelUpSignal>().AddListener(() => sent[0]++);
        Kit.Get<GiftGoldMoveFinishSignal>().AddListener(() => sent[1]++);
        GiftPrefab();
        // Opened as a non-masked modal. The instance is found afterwards by the name
        // "Gift(Clone)".
        Kit.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/Common/Gift", IModalMaskType.NonMasked), true);
        return sent;
    }

    [Fact]
    public void GiftOpensOnBackKeyAddsFansRaisesLevelAndCloses()
    {
        Kit.Boot();
        var record = Kit.Get<GameRecordStateModel>();
        int[] sent = OpenGift(300, 1000);
        GameGiftView gift = GameObject.Find("Gift(Clone)").GetComponent<GameGiftView>();
        GameGoldMoveView star = gift.star[0].GetComponent<GameGoldMoveView>();
        Engine.Run(0.5f);
        // A click at 0.5 s does not start the star. The back key at 0.8 s does, once a frame has
        // run.
        gift.OnPointerClick(null);
        Assert.False(star.enabled);
        Engine.Run(0.3f);
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(star.enabled);
        Engine.Run(1.1f);
        // In both gift tests, fans rise by a fifth of the score: 300 + 1000 / 5 = 500 here, and 0
        // + 100 / 5 = 20 in the next test.
        Assert.Equal(500, record.fansValue);
        // 500 fans pass the end of the first band (380), so the level becomes 2, with a band
        // running from 380 to 2400.
        Assert.Equal(2, record.levelValue);
        Assert.Equal(380, record.lastLevelPoint);
        Assert.Equal(2400, record.currentLevelPoint);
        // The bar shows progress within the current band: (500 − 380) / (2400 − 380) = 120 / 2020.
        Assert.Equal(120f / 2020f, gift.LVPower.fillAmount, 4);
        Assert.Equal("LV.2", gift.LVText.text);
        Assert.True(GameObject.Find("Gift(Clone)") != null);
        // The gift closes between 1.9 s and 8.1 s after opening. A level up sends LevelUpSignal
        // instead of the plain finish.
        Engine.Run(6.2f);
        Assert.True(GameObject.Find("Gift(Clone)") == null);
        Assert.Equal(new[] { 1, 0 }, sent);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void GiftOpensByItselfAndWithoutLevelUpSendsFinish()
    {
        Kit.Boot();
        int[] sent = OpenGift(0, 100);
        GameGoldMoveView star = GameObject.Find("Gift(Clone)").GetComponent<GameGiftView>().star[0].GetComponent<GameGoldMoveView>();
        // Left unopened, the gift opens itself between 3.6 and 3.8 s, which enables the star.
        Engine.Run(3.6f);
        Assert.False(star.enabled);
        Engine.Run(0.2f);
        Assert.True(star.enabled);
        Engine.Run(8f);
        Assert.Equal(20, Kit.Get<GameRecordStateModel>().fansValue);
        Assert.Equal(1, Kit.Get<GameRecordStateModel>().levelValue);
        // 20 fans stay under 380, so the level stays 1 and only the finish signal is sent.
        Assert.Equal(new[] { 0, 1 }, sent);
    }

    static GameShowGift ShowGiftView()
    {
        // Both gift prefabs carry a Gift/Gift child, where the request places the star. The two
        // level popups are registered so that LevelUpSignal can open either one.
        Kit.Child(Kit.Child(Kit.Prefab("UIPrefabs/Common/Gift").transform, "Gift").transform, "Gift");
        Kit.Child(Kit.Child(Kit.Prefab("UIPrefabs/Common/GiftDance").transform, "Gift").transform, "Gift");
        Kit.Prefab("UIPrefabs/Common/LevelPopupWithReward");
        Kit.Prefab("UIPrefabs/Common/LevelPopup");
        return Kit.Make<GameShowGift>("ShowGift", s =>
        {
            s.StarPrefab = Kit.Child(s.transform, "Star");
            // The z of 5 is expected to be dropped on the placed gift, so (12, 34, 5) becomes (12,
            // 34, 0).
            s.StarPrefab.transform.localPosition = new Vector3(12, 34, 5);
        });
    }

    [Fact]
    public void GiftRequestPlacesGiftScoresSceneAndLevelUpOpensRewardPopup()
    {
        Kit.Boot();
        var data = Kit.Get<GameData>();
        ShowGiftView();
        Kit.Get<GameRequestGiftSignal>().Dispatch(GameSceneId.Spa);
        Assert.Equal(new Vector3(12, 34, 0), GameObject.Find("Gift(Clone)").transform.Find("Gift/Gift").localPosition);
        // Spa scores a fixed 600, is added to sceneIdList and adds one map star.
        Assert.Equal(600, data.CurSceneScore);
        Assert.Equal(new[] { GameSceneId.Spa }, data.sceneIdList);
        Assert.Equal(1, Kit.Get<GameRecordStateModel>().currentStar);
        Kit.Get<GameRecordStateModel>().levelValue = 2;
        // At level 2 the reward popup opens and the plain popup does not.
        Kit.Get<LevelUpSignal>().Dispatch();
        Assert.NotNull(GameObject.Find("LevelPopupWithReward(Clone)"));
        Assert.Null(GameObject.Find("LevelPopup(Clone)"));
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void GiftRequestScoresEachSceneAndPicksPlainLevelPopup()
    {
        Kit.Boot();
        var data = Kit.Get<GameData>();
        var record = Kit.Get<GameRecordStateModel>();
        ShowGiftView();
        var request = Kit.Get<GameRequestGiftSignal>();
        // The Dress request runs with a main character present. After flowStatus is set to
        // GotSocialML, the same request scores 0.
        Kit.Child(null, "MainCharacter").AddComponent<GameCharacterController>();
        request.Dispatch(GameSceneId.Dress);
        Assert.Equal(160, data.CurSceneScore);
        record.flowStatus = FlowStatus.GotSocialML;
        request.Dispatch(GameSceneId.Dress);
        Assert.Equal(0, data.CurSceneScore);
        // These scenes score whatever SetSceneValue stored, checked with a different value for
        // each scene.
        GameSceneId[] fromData = { GameSceneId.MakeUp, GameSceneId.Nail, GameSceneId.School };
        for (int i = 0; i < 3; i++)
        {
            data.SetSceneValue(fromData[i], 100 + i);
            request.Dispatch(fromData[i]);
            Assert.Equal(100 + i, data.CurSceneScore);
        }
        // HairSalon scores 600, like Spa, while Show takes EffectsScore.
        request.Dispatch(GameSceneId.HairSalon);
        Assert.Equal(600, data.CurSceneScore);
        data.EffectsScore = 70;
        // Show opens the GiftDance prefab and is not added to sceneIdList.
        request.Dispatch(GameSceneId.Show);
        Assert.Equal(70, data.CurSceneScore);
        Assert.NotNull(GameObject.Find("GiftDance(Clone)"));
        // After these seven requests the star count is expected to be 6.
        Assert.Equal(6, record.currentStar);
        Assert.DoesNotContain(GameSceneId.Show, data.sceneIdList);

        record.levelValue = 3;
        Kit.Get<LevelUpSignal>().Dispatch();
        // The level 3 popup is closed so that a later level up can open another.
        GameObject.Find("LevelPopup(Clone)").GetComponent<AppModalView>().Close();
        Engine.Step();
        // Even with UltimateDance bought, level 4 still opens the plain popup.
        Unibiller.RecordPurchase(data.GetProductBundleIdentifier(GameProductId.UltimateDance));
        record.levelValue = 4;
        Kit.Get<LevelUpSignal>().Dispatch();
        Assert.NotNull(GameObject.Find("LevelPopup(Clone)"));
        Assert.Null(GameObject.Find("LevelPopupWithReward(Clone)"));
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void StoreCloseClickRecordsButtonEvent()
    {
        Kit.Boot();
        var v = Kit.Make<GameStoreCloseFlurryView>("CloseStore", f =>
        {
            f.eventName = "Store_Close";
            f.parameterNams = new[] { "From", "Item" };
            f.parameterValues = new[] { "Map", "NoAds" };
            // needSceneId appends Scene= with the current scene, which is CoverPage right after
            // boot. The name/value pairs are written in order as key=value.
            f.needSceneId = true;
        });
        v.OnPointerClick(null);
        Assert.Equal(new[] { "Store_Close From=Map Item=NoAds Scene=CoverPage" }, AnalyticsSink.Events);
    }

    [Fact]
    public void StoreCloseWithUnpairedParametersLogsErrorAndRecordsNothing()
    {
        Kit.Boot();
        var v = Kit.Make<GameStoreCloseFlurryView>("CloseStore", f =>
        {
            f.eventName = "Store_Close";
            f.parameterNams = new[] { "From", "Item" };
            // Two names are paired with only one value.
            f.parameterValues = new[] { "Map" };
        });
        v.OnPointerClick(null);
        // The error names the view's object, and no analytics event is recorded.
        Assert.Equal(new[] { "Error: CloseStore Flurry Parameter Count Error !" }, Kit.Errors());
        Assert.Empty(AnalyticsSink.Events);
    }
}
