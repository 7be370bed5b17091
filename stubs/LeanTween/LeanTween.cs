// Stand-in for LeanTween: tweens position, scale and z rotation over the engine's frames, eased.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five ease types exist in this stub, unlike LeanTween, whose LeanTweenType also has many
/// others such as easeInQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeInBack, easeOutBack, easeOutElastic }

// The component on the hidden "~LeanTween" object; its Update advances every tween.
public class LeanTween : MonoBehaviour
{
    private static LeanTween sInstance;
    private List<LTDescr> mTweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform lTrans = gameObject.transform;
        return Add(gameObject, time, Line(lTrans.position, to), v => lTrans.position = v);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform lTrans = gameObject.transform;
        return Add(gameObject, time, Line(lTrans.localPosition, to), v => lTrans.localPosition = v);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        Transform lTrans = gameObject.transform;
        return Add(gameObject, time, Line(lTrans.position.x, to), v =>
        {
            Vector3 lPos = lTrans.position;
            lPos.x = v.x;
            lTrans.position = lPos;
        });
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform lTrans = gameObject.transform;
        return Add(gameObject, time, Line(lTrans.localPosition.x, to), v =>
        {
            Vector3 lPos = lTrans.localPosition;
            lPos.x = v.x;
            lTrans.localPosition = lPos;
        });
    }

    // The path runs through to[1] .. to[n-2]; the first and last points only shape its ends.
    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
    {
        Transform lTrans = gameObject.transform;
        return Add(gameObject, time, r => Spline(to, r), v => lTrans.localPosition = v);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform lTrans = gameObject.transform;
        return Add(gameObject, time, Line(lTrans.localScale, to), v => lTrans.localScale = v);
    }

    // Turns the short way round, as LeanTween does.
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform lTrans = gameObject.transform;
        float lFrom = lTrans.eulerAngles.z;
        float lTo = lFrom + ((to - lFrom) % 360f + 540f) % 360f - 180f;
        return Add(gameObject, time, Line(lFrom, lTo), v =>
        {
            Vector3 lAngles = lTrans.eulerAngles;
            lAngles.z = v.x;
            lTrans.eulerAngles = lAngles;
        });
    }

    // Stops the object's tweens where they are; their onComplete does not run.
    public static void cancel(GameObject gameObject)
    {
        if (sInstance != null)
        {
            sInstance.mTweens.RemoveAll(t => t.gameObject == gameObject);
        }
    }

    private static LTDescr Add(GameObject gameObject, float time, Func<float, Vector3> path, Action<Vector3> apply)
    {
        if (sInstance == null)
        {
            GameObject lObj = new GameObject("~LeanTween");
            DontDestroyOnLoad(lObj);
            sInstance = lObj.AddComponent<LeanTween>();
        }
        LTDescr lTween = new LTDescr(gameObject, time, path, apply);
        sInstance.mTweens.Add(lTween);
        return lTween;
    }

    private static Func<float, Vector3> Line(Vector3 pFrom, Vector3 pTo)
    {
        return r => pFrom + (pTo - pFrom) * r;
    }

    private static Func<float, Vector3> Line(float pFrom, float pTo)
    {
        return Line(new Vector3(pFrom, 0f, 0f), new Vector3(pTo, 0f, 0f));
    }

    // Catmull-Rom, the segments sharing the ratio evenly.
    private static Vector3 Spline(Vector3[] p, float r)
    {
        int lSegments = p.Length - 3;
        int i = Math.Max(0, Math.Min((int)(r * lSegments), lSegments - 1));
        float t = r * lSegments - i;
        return (p[i + 1] * 2f + (p[i + 2] - p[i]) * t
            + (p[i] * 2f - p[i + 1] * 5f + p[i + 2] * 4f - p[i + 3]) * (t * t)
            + (p[i + 1] * 3f - p[i] - p[i + 2] * 3f + p[i + 3]) * (t * t * t)) * 0.5f;
    }

    void Update()
    {
        // Tweens added or cancelled by an onComplete take effect from here on.
        foreach (LTDescr lTween in mTweens.ToArray())
        {
            if (mTweens.Contains(lTween) && lTween.Advance(Time.deltaTime))
            {
                mTweens.Remove(lTween);
            }
        }
    }
}

public class LTDescr
{
    internal GameObject gameObject;
    private float mTime;
    private float mPassed;
    private Func<float, Vector3> mPath;
    private Action<Vector3> mApply;
    private LeanTweenType mEase = LeanTweenType.linear;
    private Action mOnComplete;
    private bool mPingPong;

    internal LTDescr(GameObject pObject, float pTime, Func<float, Vector3> pPath, Action<Vector3> pApply)
    {
        gameObject = pObject;
        mTime = pTime;
        mPath = pPath;
        mApply = pApply;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        mEase = easeType;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        mOnComplete = onComplete;
        return this;
    }

    // Back and forth for ever; onComplete never runs.
    public LTDescr setLoopPingPong()
    {
        mPingPong = true;
        return this;
    }

    // There is no time scale here: every tween runs on Time.deltaTime.
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        return this;
    }

    // True once the tween is over (finished, or its object destroyed).
    internal bool Advance(float pDelta)
    {
        if (gameObject == null)
        {
            return true;
        }
        mPassed += pDelta;
        // A sum of frame times may fall a hair short of the whole time.
        float lRatio = mPassed + 0.0001f >= mTime ? 1f : mPassed / mTime;
        if (mPingPong)
        {
            float lCycle = mPassed / mTime % 2f;
            lRatio = lCycle <= 1f ? lCycle : 2f - lCycle;
        }
        mApply(mPath(Ease(lRatio)));
        if (mPingPong || lRatio < 1f)
        {
            return false;
        }
        if (mOnComplete != null)
        {
            mOnComplete();
        }
        return true;
    }

    private float Ease(float t)
    {
        const float s = 1.70158f;
        switch (mEase)
        {
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeOutElastic:
                return t >= 1f ? 1f : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * 2 * Math.PI / 0.3f)) + 1f;
            default:
                return t;
        }
    }
}
