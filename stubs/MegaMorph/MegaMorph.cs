// Stand-in for MegaFiers' MegaMorph: keeps each channel's percent (the mesh deformation is the renderer's, not rebuilt).
using System.Collections.Generic;
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
    // One percent per channel, kept in a list so a copy made by Instantiate has its own.
    private List<float> mPercents = new List<float>();

    public void SetPercent(int i, float percent)
    {
        while (mPercents.Count <= i)
        {
            mPercents.Add(0f);
        }
        mPercents[i] = percent;
    }

    public float GetPercent(int i)
    {
        return i < mPercents.Count ? mPercents[i] : 0f;
    }
}
