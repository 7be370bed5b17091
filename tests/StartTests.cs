/*
 * Covers startup and shared jobs: scene loading through a retained command, views registering with
 * the context, the parents' link on each platform, and purchase clearing by the Test component. It
 * also covers the more-apps button and the SQLite setup done by Test1. Each test boots the context
 * first and moves time forward with Engine. Rows reads the database file directly to check what
 * Test1 left behind.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadLevelCommandGetsSceneIdAndStaysRetainedUntilLoaded()
    {
        var root = Kit.Boot();
        Kit.Prefab("UI Scene Transition");
        int finished = 0;
        Kit.Get<GameLoadLevelFinishedSignal>().AddListener(() => finished++);
        // The command binder holds a command here while it waits for an asynchronous finish.
        var retained = root.context.commandBinder.retainedCommands;
        Kit.Get<GameLoadLevelSignal>().Dispatch(GameSceneId.Dress);
        // The dispatch creates exactly one GameLoadLevelButtonCommand, carrying the requested
        // scene.
        var cmd = Assert.IsType<GameLoadLevelButtonCommand>(Assert.Single(retained));
        Assert.Equal(GameSceneId.Dress, cmd.targetSceneId);
        Engine.Run(0.5f);
        // At 0.5 s the Dressup scene is active, but the transition is still showing and the
        // command is still held.
        Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("UI Scene Transition(Clone)"));
        Assert.Single(retained);
        // By 2 s the transition is gone, the command is released, the finish signal has been sent
        // once and the current scene is recorded.
        Engine.Run(1.5f);
        Assert.Empty(retained);
        Assert.Equal(1, finished);
        Assert.Null(GameObject.Find("UI Scene Transition(Clone)"));
        Assert.Equal(GameSceneId.Dress, Kit.Get<GameData>().currentSceneId);
        Assert.True(Kit.Get<GameMainController>().SceneTranstionFinished);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void ViewRegistersOnAwakeAndUnregistersOnDestroy()
    {
        Kit.Boot();
        var steps = new List<DanceStep>();
        Kit.Get<ProcessDanceStepSignal>().AddListener(steps.Add);
        // This view hides Start with its own; registration must not depend on it.
        var view = Kit.Make<ShowControlReplayView>("replay");
        Assert.Same(Kit.Get<GameData>(), view.gameData);
        Kit.Get<GiftGoldMoveFinishSignal>().Dispatch();
        // A gift finish makes the replay view request the ShowReplayPopup step.
        Assert.Equal(new[] { DanceStep.ShowReplayPopup }, steps);
        Object.Destroy(view.gameObject);
        // Destroy takes effect at the end of the frame, so a step runs before the signal is
        // checked again.
        Engine.Step();
        Kit.Get<GiftGoldMoveFinishSignal>().Dispatch();
        Assert.Single(steps);
    }

    [Fact]
    public void ForParentOpensPrivacyPolicy()
    {
        Kit.Boot();
        Kit.Get<GameForParentSignal>().Dispatch();
        Assert.Contains("OpenURL: http://www.privacy-policy.example/PrivacyPolicy.html", Engine.Logs);
        // On Android the same signal uses the web view instead of opening the link, so OpenURL is
        // logged only once.
        Engine.Platform = RuntimePlatform.Android;
        Kit.Get<GameForParentSignal>().Dispatch();
        Assert.Contains("showWebView: http://www.privacy-policy.example/PrivacyPolicy.html", Engine.Logs);
        Assert.Single(Engine.Logs, l => l.StartsWith("OpenURL"));
    }

    [Fact]
    public void TestClearsStoredPurchasesAtStart()
    {
        Kit.Boot();
        Unibiller.RecordPurchase("com.game.noads");
        var inventory = Kit.Get<InventoryStateModel>();
        Assert.True(inventory.HasItem("com.game.noads"));
        // The Test component's start clears stored purchases from the inventory.
        Kit.Make<Test>("test");
        Engine.Step();
        Assert.False(inventory.HasItem("com.game.noads"));
    }

    [Fact]
    public void MoreAppsSlidesInWhenReadyOutOnHideAndRequestsShelf()
    {
        Kit.Boot();
        // The click sound is registered as a resource so that OnClick can play it.
        Engine.AddResource("Sounds/" + CustomSoundMapping.Map.CommonButtonClick[0], new AudioClip { length = 1f });
        int shelf = 0;
        Kit.Get<RequestAppShelfSignal>().AddListener(() => shelf++);
        var view = Kit.Make<GameMoreAppsControllerView>("moreApps");
        Engine.Run(1.5f);
        // The button stays hidden until the more-apps location is ready, and once ready it slides
        // in within 1.6 s.
        Assert.Equal(view.hidePosVec, view.transform.localPosition);
        ((LocationManager)Kit.Get<ILocationManager>()).SetReady(ApplicationLocation.MoreApps, true);
        Engine.Run(1.6f);
        Assert.Equal(view.showPosVec, view.transform.localPosition);
        // The signal slides the button out, or back in, within 0.6 s.
        Kit.Get<ShowOrHideMoreAppsSignal>().Dispatch(false);
        Engine.Run(0.6f);
        Assert.Equal(view.hidePosVec, view.transform.localPosition);
        Kit.Get<ShowOrHideMoreAppsSignal>().Dispatch(true);
        Engine.Run(0.6f);
        Assert.Equal(view.showPosVec, view.transform.localPosition);
        view.OnClick();
        Assert.Equal(1, shelf);
        Assert.Contains(Kit.Get<SoundManager>().GetComponentsInChildren<AudioSource>(), a => a.isPlaying);
        // Pressing scales the button to 1.1, and releasing restores it to 1.
        view.OnPointerDown(null);
        Assert.Equal(Vector3.one * 1.1f, view.transform.localScale);
        view.OnPointerUp(null);
        Assert.Equal(Vector3.one, view.transform.localScale);
        Assert.Empty(Kit.Errors());
    }

    static string Rows()
    {
        // Pooling is off, so disposing the connection closes the file and the next test can delete
        // it.
        using var c = new SqliteConnection("Data Source=" + Application.streamingAssetsPath + "/DB/game.db;Pooling=False");
        c.Open();
        var cmd = c.CreateCommand();
        cmd.CommandText = "SELECT test_config_id, test_config_data FROM testTable ORDER BY rowid";
        var rows = new List<string>();
        // Each row is written as id/data, and the rows are joined by commas in rowid order.
        using (var r = cmd.ExecuteReader()) while (r.Read()) rows.Add(r.GetString(0) + "/" + r.GetString(1));
        return string.Join(",", rows);
    }

    [Fact]
    public void Test1CreatesThenRenamesThenLeavesTable()
    {
        Kit.Boot();
        File.Delete(Application.streamingAssetsPath + "/DB/game.db");
        // A fresh run creates the table with two rows. The second run renames the first row's id
        // and data with an _001 suffix, and the third leaves them as they are.
        string[] expected = { "001/111111,002/222222", "001_001/111111_001,002/222222", "001_001/111111_001,002/222222" };
        foreach (string rows in expected)
        {
            Kit.Make<Test1>("db");
            Engine.Step();
            Assert.Equal(rows, Rows());
        }
        Assert.Empty(Kit.Errors());
    }
}
