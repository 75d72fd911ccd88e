/*
 * Serializable per-level counters, a first-time flag, and two strings that start as the text of an
 * empty JSON array.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAnalyics
{
    public int m_Duration;
    public int m_playCount;
    public int m_UsedInkPow;
    public int m_UsedFluidPow;
    public int m_usedHintPow;
    public int m_ConsecutiveFails;
    public bool m_FirstTime;
    public string m_Coffee = "[]";
    public string m_Milk = "[]";
}
