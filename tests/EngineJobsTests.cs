/*
 * Checks small standalone behaviours. These include key-driven clip switching, a default clip
 * played on start, a list label, two scrolling UV animations, self-removing particle items,
 * frame-stepping sprite views, a position follower, and LeanTween's easing, completion and cancel.
 * Each fact boots a fresh game, builds components with Kit.Make, moves simulated time with
 * Engine.Step or Engine.Run and reads back component state. Nothing is shared between facts except
 * the Spr and Clip builders.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale.Zenmenia;
using Xunit;

public class EngineJobsTests
{
    /// <summary>
    /// Square sprite of side w; the side lets the size assertion tell frames apart.
    /// </summary>
    static Sprite Spr(int w) { return Sprite.Create(new Texture2D(w, w), new Rect(0, 0, w, w), Vector2.zero); }
    /// <summary>
    /// Empty clip with only its length set.
    /// </summary>
    static AnimationClip Clip(float len) { return new AnimationClip { length = len }; }

    [Fact]
    public void AnimationTestPlaysClipPerKey()
    {
        Kit.Boot();
        var anim = Kit.Make<Animation>("dress");
        string[] names = { "clothes_01", "clothes_04", "clothes_05" };
        foreach (string n in names) anim.AddClip(Clip(2f), n);
        anim.gameObject.AddComponent<AnimationTest>();
        KeyCode[] keys = { KeyCode.Q, KeyCode.W, KeyCode.E };
        // Q, W and E each switch the Animation to the matching clip and play it on the next frame.
        for (int i = 0; i < 3; i++)
        {
            Engine.PressKey(keys[i]);
            Engine.Step();
            Assert.Same(anim.GetClip(names[i]), anim.clip);
            Assert.True(anim.IsPlaying(names[i]));
        }
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void TestAnimPlaysDefaultClipAtStart()
    {
        Kit.Boot();
        var anim = Kit.Make<Animation>("a", a => a.clip = Clip(1f));
        anim.gameObject.AddComponent<TestAnim>();
        // Playback starts on the first frame, not when the component is added.
        Assert.False(anim.isPlaying);
        Engine.Step();
        Assert.True(anim.isPlaying);
    }

    [Fact]
    public void ListTestShowsFirstEntryOrNull()
    {
        Kit.Boot();
        var list = Kit.Make<ListTest>("list", l => { l.text = Kit.Make<Text>("label"); l.testList = new() { "old" }; });
        Engine.Step();
        // The label shows null although the list was seeded with "old", so by the end of the first
        // frame the list no longer holds it. AddList then puts 123 first, and ClearList empties
        // the list again.
        list.ShowFirst();
        Assert.Equal("null", list.text.text);
        list.AddList();
        list.ShowFirst();
        Assert.Equal("123", list.text.text);
        list.ClearList();
        list.ShowFirst();
        Assert.Equal("null", list.text.text);
    }

    [Fact]
    public void UVAnimationsScrollAndWrap()
    {
        Kit.Boot();
        var haute = Kit.Make<MapHauteUVAnimation>("haute", h => { h.MeshFirst = Kit.Make<MeshRenderer>("m1"); h.MeshSecond = Kit.Make<MeshRenderer>("m2"); });
        var spa = Kit.Make<MapSpaUVAnimation>("spa", s => s.spaMeshRenderer = Kit.Make<MeshRenderer>("m3"));
        System.Func<MeshRenderer, Vector2> Off = m => m.material.mainTextureOffset;
        // Spa starts at 1 and falls by 0.2 per second: 1 − 0.2 × 1.5 = 0.7, and 1 − 0.2 × 3.5 =
        // 0.3.
        Engine.Step();
        Assert.Equal(1f, Off(spa.spaMeshRenderer).x);
        Engine.Run(1.5f);
        // Haute's first mesh climbs by 1/3 per second while the second waits at 0. After 3 s the
        // first holds near 1 and the second climbs: 0.5 s × 1/3 ≈ 0.17.
        Assert.InRange(Off(haute.MeshFirst).y, 0.48f, 0.52f);
        Assert.Equal(0f, Off(haute.MeshSecond).y);
        Assert.InRange(Off(spa.spaMeshRenderer).x, 0.68f, 0.72f);
        Engine.Run(2f); // 3.5 s: haute wrapped at 3 s, spa at 5 s
        Assert.InRange(Off(haute.MeshFirst).y, 0.98f, 1.001f);
        Assert.InRange(Off(haute.MeshSecond).y, 0.14f, 0.18f);
        Assert.InRange(Off(spa.spaMeshRenderer).x, 0.28f, 0.32f);
        Engine.Run(1.6f);
        // Past 5 s spa has wrapped back near 1.
        Assert.InRange(Off(spa.spaMeshRenderer).x, 0.95f, 1f);
    }

    [Fact]
    public void ParticleItemDestroyedWhenSystemDies()
    {
        Kit.Boot();
        // With a 0.5 s duration, the item survives 0.4 s and is gone by 0.7 s; an item without a
        // ParticleSystem is kept.
        var withPs = Kit.Make<GameParticleItemView>("fx", v => v.gameObject.AddComponent<ParticleSystem>().duration = 0.5f);
        var without = Kit.Make<GameParticleItemView>("plain");
        GameObject fx = withPs.gameObject;
        Engine.Run(0.4f);
        Assert.True(fx != null);
        Engine.Run(0.3f);
        Assert.True(fx == null);
        Engine.Run(1f);
        Assert.True(without != null);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void SpriteViewsStepThroughFrames()
    {
        Kit.Boot();
        Sprite[] frames = { Spr(10), Spr(20), Spr(30) };
        var view = Kit.Make<GameSpriteChangeView>("spr", v => { v.gameObject.AddComponent<Image>(); v.allSpr = frames; v.framesPerSecond = 7; });
        for (int i = 1; i <= 3; i++) Engine.AddResource("Map/star" + i, Spr(i));
        var ani = Kit.Make<Animation>("ani", a => a.clip = Clip(0.2f));
        var map = Kit.Make<GameMapSpriteChangeView>("map", v =>
        {
            v.gameObject.AddComponent<Image>();
            v.mPrefix = "Map/star"; v.initIndex = 1; v.maxIndex = 3; v.framesPerSecond = 7; v.time = 0.5f; v.ani = ani;
        });
        Image img = view.GetComponent<Image>(), mapImg = map.GetComponent<Image>();
        // The map view loads its first frame from resources before any frame runs, so the clone
        // name already reads star1.
        Assert.Equal("star1(Clone)", mapImg.sprite.name);
        // 7 fps at 30 frames a second: changes on frames 5, 9 and 13 (leftover time carries over).
        int[] at = { 5, 9, 13 };
        for (int f = 1, k = 0; f <= 13; f++)
        {
            Engine.Step();
            if (f == at[k]) k++;
            // The fallback covers an image that has no sprite yet while k is still 0.
            Assert.Same(frames[k % 3], img.sprite ?? frames[0]);
            Assert.Equal("star" + (k % 3 + 1) + "(Clone)", mapImg.sprite.name);
        }
        // After three changes k is 3, so both views are back on their first frame. The image now
        // carries that frame's 10x10 size, while the map image stays 1x1.
        Assert.Equal(new Vector2(10, 10), ((RectTransform)img.transform).sizeDelta);
        Assert.Equal(new Vector2(1, 1), ((RectTransform)mapImg.transform).sizeDelta);
        // First change at 0.167 s, so the Animation plays 0.5 s later, once.
        Engine.Run(0.2f);
        Assert.False(ani.isPlaying);
        Engine.Run(0.1f);
        Assert.True(ani.isPlaying);
        Engine.Run(1f);
        Assert.False(ani.isPlaying);
        Assert.Empty(Kit.Errors());
    }

    [Fact]
    public void StarMoveCopiesTargetXY()
    {
        Kit.Boot();
        var target = new GameObject("target").transform;
        var star = Kit.Make<GameStarMoveView>("star", s => s.targetTrans = target);
        // Only x and y are copied; z stays at 0 whatever the target's z is.
        target.localPosition = new Vector3(1, 2, 3);
        Engine.Step();
        Assert.Equal(new Vector3(1, 2, 0), star.transform.localPosition);
        target.localPosition = new Vector3(-4, 5, 6);
        Engine.Step();
        Assert.Equal(new Vector3(-4, 5, 0), star.transform.localPosition);
    }

    [Fact]
    public void TweensEndOnTargetOnceAndCancelStops()
    {
        Kit.Boot();
        var eases = System.Enum.GetValues<LeanTweenType>();
        int done = 0;
        // One half-second local move for each LeanTweenType, each counting its completion.
        var objs = eases.Select(e =>
        {
            var go = new GameObject(e.ToString());
            LeanTween.moveLocal(go, new Vector3(10, 0, 0), 0.5f).setEase(e).setOnComplete(() => done++);
            return go;
        }).ToArray();
        var scaled = new GameObject("s");
        LeanTween.scale(scaled, Vector3.one * 3f, 0.3f);
        var cancelled = new GameObject("c");
        LeanTween.moveLocalX(cancelled, 10f, 1f).setOnComplete(() => done += 100);
        Engine.Run(0.5f);
        // Cancelled halfway, the 1 s move stays near x 5. Its completion never fires, because done
        // must equal the number of eases without the added 100.
        LeanTween.cancel(cancelled);
        float x = cancelled.transform.localPosition.x;
        Assert.InRange(x, 4f, 6f);
        Engine.Run(1f);
        Assert.All(objs, o => Assert.Equal(new Vector3(10, 0, 0), o.transform.localPosition));
        Assert.Equal(Vector3.one * 3f, scaled.transform.localScale);
        Assert.Equal(eases.Length, done);
        Assert.Equal(x, cancelled.transform.localPosition.x);
    }
}
