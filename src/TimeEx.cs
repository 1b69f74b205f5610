/*
 * Sets Unity's global timeScale to the smallest value any caller has requested, with one entry per
 * caller key.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeEx : Time
{
    /// <summary>
    /// A seeded entry of 1, under a key no caller holds, keeps MinValue defined and caps the scale
    /// at 1.
    /// </summary>
    public static MultiNumberValue values = new MultiNumberValue(5) { { new object(), 1 } };
    public static void SetTimeScale(object from, float v)
    {
        values.Add(from, v);
        timeScale = values.MinValue;
    }
    public static void RemoveTimeScale(object from)
    {
        values.Remove(from);
        timeScale = values.MinValue;
    }
}
