/*
 * Checks rules held by the models and controllers after Kit.Boot. These cover which scenes stay
 * locked and what unlocks each, GameData's combined flags for phone messages and rate-us, and
 * saving and reading textures in persistent storage. They also cover a new player's starting
 * record, and dressing the main character with one item per category and restoring it from its
 * saved record.
 */
using System;
using System.Linq;
using UnityEngine;
using TabTale.Zenmenia;
using Xunit;

public class ModelRulesTests
{
    [Fact]
    public void ScenesStayLockedUntilTheirProductIsBought()
    {
        Kit.Boot();
        GameMainController main = Kit.Get<GameMainController>();
        GameData data = Kit.Get<GameData>();
        // Every scene listed here starts locked, while Dress is open from boot.
        GameSceneId[] locked = { GameSceneId.HairSalon, GameSceneId.Spa, GameSceneId.CoverShoot, GameSceneId.Show, GameSceneId.Restaurant };
        Assert.All(locked, id => Assert.True(main.GetSceneIsLocked(id)));
        Assert.False(main.GetSceneIsLocked(GameSceneId.Dress));
        // HairSalon unlocks with its own product, and CoverShoot unlocks with the Photo product.
        Unibiller.RecordPurchase(data.GetProductBundleIdentifier(GameProductId.HairSalon));
        Unibiller.RecordPurchase(data.GetProductBundleIdentifier(GameProductId.Photo));
        Assert.False(main.GetSceneIsLocked(GameSceneId.HairSalon));
        Assert.False(main.GetSceneIsLocked(GameSceneId.CoverShoot));
        // getCurSceneLock follows the current scene, and Spa is still locked.
        data.currentSceneId = GameSceneId.Spa;
        Assert.True(main.getCurSceneLock);
        GameRecordStateModel record = Kit.Get<GameRecordStateModel>();
        // Show unlocks once the stars reach the maximum.
        record.currentStar = record.maxStar;
        Assert.False(main.GetSceneIsLocked(GameSceneId.Show));
        main.dailyEndTime = Time.time; // the day's wait has run out
        Assert.False(main.GetSceneIsLocked(GameSceneId.Restaurant));
        // A fresh boot locks HairSalon again, and DanceAccess alone then unlocks Show.
        Kit.Boot();
        main = Kit.Get<GameMainController>();
        Assert.True(main.GetSceneIsLocked(GameSceneId.HairSalon));
        Unibiller.RecordPurchase(Kit.Get<GameData>().GetProductBundleIdentifier(GameProductId.DanceAccess));
        Assert.False(main.GetSceneIsLocked(GameSceneId.Show));
    }

    [Fact]
    public void JoinedValuesAreOneValueAndRateUsLimitClears()
    {
        Kit.Boot();
        GameData data = Kit.Get<GameData>();
        // The injected GameData is the same object as the static instance.
        Assert.Same(data, GameData.Instance);
        data.isHasPhone = true;
        data.curMsg = PhoneMsgType.EndSpa;
        data.canShowRateUs = true;
        Assert.False(Kit.Get<GameMainController>().canShowRateus); // no play area left for the map yet
        data.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.MakeUp });
        // hasMsg follows isHasPhone, and useCurMsg returns curMsg.
        Assert.True(data.hasMsg);
        Assert.Equal(PhoneMsgType.EndSpa, data.useCurMsg);
        // isCanShowRateUs needs both canShowRateUs and at least one scene in RateusSceneList.
        Assert.True(data.isCanShowRateUs);
        Assert.True(Kit.Get<GameMainController>().canShowRateus);
        // Clearing empties the list and turns the rate-us check off.
        data.ClearRateusLimitData();
        Assert.False(data.isCanShowRateUs);
        Assert.Empty(data.RateusSceneList);
    }

    [Fact]
    public void SavedTextureReadsBackAndMissingFileGivesNull()
    {
        Kit.Boot();
        GamePluginManager plugin = Kit.Get<GamePluginManager>();
        Texture2D tex = new Texture2D(2, 1);
        tex.SetPixels(new[] { new Color(1f, 0f, 0f, 1f), new Color(0f, 0.5f, 1f, 0.25f) });
        System.IO.File.Delete(plugin.GetTexturePersistentDataPath("t2_rules.tex")); // none left by an earlier run
        plugin.SaveTextureToPersistentDataPath(tex, "t2_rules.tex");
        // missing starts non-null, so the Null check proves its callback ran and received null for
        // a file that does not exist.
        Texture2D read = null, missing = tex;
        GameMainController main = Kit.Get<GameMainController>();
        main.StartCoroutine(plugin.ProcessDownloadImage(plugin.GetTexturePersistentDataPath("t2_rules.tex"), t => read = t));
        main.StartCoroutine(plugin.ProcessDownloadImage(plugin.GetTexturePersistentDataPath("t2_none.tex"), t => missing = t));
        // Both coroutines finish within one step.
        Engine.Step();
        // The pixels read back equal those written, including the partly transparent one, and the
        // 2×1 shape is kept.
        Assert.Equal(tex.GetPixels(), read.GetPixels());
        Assert.Equal(1, read.height);
        Assert.Null(missing);
    }

    [Fact]
    public void NewPlayerStartsInTheFirstBand()
    {
        Kit.Boot();
        GameRecordStateModel r = Kit.Get<GameRecordStateModel>();
        // A new player is at level 1 with the band from 0 to 380 points, which the gift tests'
        // level-up from 500 fans relies on.
        Assert.Equal(new[] { 1, 0, 380 }, new[] { r.levelValue, r.lastLevelPoint, r.currentLevelPoint });
        Assert.Equal(FlowStatus.FirstStep, r.flowStatus);
        Assert.True(r.isFirstFlow);
        Assert.False(r.getCanRateus());
        // Every scene counts as not yet entered until SetFirstEnteredScene marks it.
        Assert.All((GameSceneId[])Enum.GetValues(typeof(GameSceneId)), id => Assert.True(r.firstEnterScene(id)));
        r.SetFirstEnteredScene(GameSceneId.Spa, false);
        Assert.False(r.firstEnterScene(GameSceneId.Spa));
    }

    [Fact]
    public void CharacterWearsOneItemPerCategoryAndRoundTripsItsRecord()
    {
        Kit.Boot();
        GamePlayerDressController dress = Kit.Get<GamePlayerDressController>();
        GameCharacterController girl = dress.CreateMainCharacter(true);
        // Clothes finish loading a frame after creation, and again a frame after each new item is
        // requested.
        Assert.False(girl.IsAllClothReady);
        Engine.Step();
        Assert.True(girl.IsAllClothReady);
        int score = girl.GetDressScore();
        girl.RequestNewClothByDesign("hairsalon_hair_item_003_1", false);
        Assert.False(girl.IsAllClothReady);
        Engine.Step();
        Assert.True(girl.IsAllClothReady);
        Assert.Equal("hairsalon_hair_item_003_1", girl.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair).targetAssetId);
        ItemConfigModel items = Kit.Get<ItemConfigModel>();
        // The score changes only by swapping hair 002 for hair 003.
        Assert.Equal(score - items.GetAssetData("hairsalon_hair_item_002_1").score + items.GetAssetData("hairsalon_hair_item_003_1").score, girl.GetDressScore());
        string[] worn = girl.GetComponentsInChildren<SkinnedMeshRenderer>().Select(s => s.name).OrderBy(n => n).ToArray();
        // Only one hair mesh is worn after the swap. The renderer dictionary's keys match the
        // names of the worn meshes.
        Assert.Single(worn, n => n.StartsWith("hairsalon_hair"));
        Assert.Equal(worn, girl.GetDressupSkinedMeshRendersDic.Keys.OrderBy(n => n));

        // The record is saved before removal so that the recreated character wears the same set.
        dress.SaveMainCharacterClothRecord();
        dress.RemoveCharacterController("MainCharacter");
        Engine.Step();
        GameCharacterController again = dress.CreateMainCharacter(true);
        // A new controller instance is created, and it is the one found under the name
        // MainCharacter.
        Assert.NotSame(girl, again);
        Engine.Step();
        Assert.Equal(worn, again.GetComponentsInChildren<SkinnedMeshRenderer>().Select(s => s.name).OrderBy(n => n));
        Assert.Same(again, GameObject.Find("MainCharacter").GetComponent<GameCharacterController>());
        Assert.Empty(Kit.Errors());
    }
}
