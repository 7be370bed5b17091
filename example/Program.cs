/*
 * Resets the engine, creates the game's root object, registers the resources and the dress-up
 * scene the game will ask for, then builds the map screen and steps one frame so the map starts.
 * It runs frames, taps the Dress venue button and runs more frames. Then it prints the clips on
 * two sound layers, the active scene, GameData's current scene id, the recorded analytics events
 * and any logged errors. GameContext adds SoundManager to the root object, so Clip finds each
 * layer's source as a child of root.transform.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;

// The host's part: boots the game on the stand-in engine, builds the map screen as its scene would,
// runs some frames, taps a venue button and prints what the game did.
public static class Program
{
    public static void Main()
    {
        Engine.Reset();
        // Created first: its Awake builds GameContext, which adds SoundManager and the other
        // services to this object and binds the GameData that later lines read.
        GameRoot root = new GameObject("GameRoot").AddComponent<GameRoot>();

        // What the game loads: the transition screen and the clips of its sounds (blank placeholders).
        Engine.AddResource("UI Scene Transition", Engine.CreatePrefab("UI Scene Transition"));
        // Each key becomes the path Sounds/<key> that SoundManager.PlaySound loads; a key not
        // registered here gets its warning and plays nothing.
        foreach (string key in new[] { "MapBgMusic", "BuildingButtonClick", "CommonButtonClick" })
            Engine.AddResource("Sounds/" + key, new AudioClip { length = 2f });
        // This handler sits on the engine event beside the one GameSceneManager hooks, so each
        // finished load is printed.
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
        // The dress-up scene is not written: its builder makes a blank scene.
        Engine.AddScene("Dressup", () => new GameObject("Dressup"));

        GameLoadLevelMapButtonView button = BuildMap();
        Engine.Run(3f);
        Console.WriteLine("Map music: " + Clip(root, SoundLayer.Music));

        Console.WriteLine("Tapping the Dress venue button");
        button.OnPointerClick(new PointerEventData());
        // More frames, so any asynchronous scene load begun by the tap can finish before the
        // results are read.
        Engine.Run(3f);

        // Main is PlaySound's default layer, where button clicks land unless a caller names
        // another.
        Console.WriteLine("Click sound: " + Clip(root, SoundLayer.Main));
        Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("Current scene id: " + GameData.Instance.currentSceneId);
        Console.WriteLine("Analytics events:");
        foreach (string e in AnalyticsSink.Events) Console.WriteLine("  " + e);
        // Only log lines that start with "Error:" are shown; warnings such as a missing clip are
        // skipped.
        foreach (string l in Engine.Logs.Where(l => l.StartsWith("Error:"))) Console.WriteLine(l);
    }

    static string Clip(GameRoot root, SoundLayer layer)
    {
        // SoundManager creates a layer's child on its first play, so a layer that never played has
        // no child and prints "none".
        Transform t = root.transform.Find("SoundLayer_" + layer);
        AudioSource source = t == null ? null : t.GetComponent<AudioSource>();
        return source == null || source.clip == null ? "none" : source.clip.name;
    }

    static GameObject Add(Transform parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    // The objects GameImageMapSceneManager reads, with one venue button under its button parent.
    static GameLoadLevelMapButtonView BuildMap()
    {
        Transform ui = new GameObject("UI").transform;
        Camera camera = Add(ui, "UICamera").AddComponent<Camera>();
        Add(camera.transform, "Canvas - UI").AddComponent<RectTransform>().sizeDelta = new Vector2(1024, 768);
        GameObject buttons = Add(ui, "Buttons");

        // Created inactive so the view's Awake and OnEnable run only after targetSceneId and
        // AudioType are set, when it is activated below.
        GameObject buttonObject = Add(buttons.transform, "Dress", false);
        GameLoadLevelMapButtonView button = buttonObject.AddComponent<GameLoadLevelMapButtonView>();
        button.targetSceneId = GameSceneId.Dress;
        button.AudioType = "BuildingButtonClick";
        buttonObject.SetActive(true);

        // Same reason: every field the manager reads is assigned before the object is activated.
        GameObject mapObject = Add(ui, "Map", false);
        GameImageMapSceneManager map = mapObject.AddComponent<GameImageMapSceneManager>();
        map.uiCamera = camera;
        map.buttonParent = buttons.transform;
        map.phone = Add(ui, "Phone");
        map.phone.AddComponent<Image>();
        map.starProcessImage = Add(ui, "StarBar").AddComponent<Image>();
        map.starText = Add(ui, "StarText").AddComponent<Text>();
        map.fansText = Add(ui, "Fans").AddComponent<Text>();
        map.rankText = Add(ui, "Rank").AddComponent<Text>();
        map.moveParent = Add(ui, "MoveParent");
        map.topLeft = Add(ui, "TopLeft");
        map.imageTopLeft = Add(ui, "ImageTopLeft");
        map.imageTopLeft.transform.position = new Vector3(5, 0, 0);
        map.UIMapMiddleTrans = Add(ui, "MapMiddle").transform;
        map.mFingerGestureTrans = Add(ui, "Finger").transform;
        map.archor = Add(ui, "Anchor").transform;
        map.mapStar = Enumerable.Range(0, 7).Select(i => Add(ui, "MapStar" + i, false)).ToArray();
        map.starAnima = Add(ui, "StarAnimation").AddComponent<Animation>();
        map.starEnoughPar = Add(ui, "StarEnough", false);
        mapObject.SetActive(true);

        // One frame so the map's start-up code fills its texts before they are printed.
        Engine.Step();
        Console.WriteLine("Map: fans " + map.fansText.text + ", rank " + map.rankText.text + ", stars " + map.starText.text);
        return button;
    }
}
