/*
 * Serializable inset values for each screen edge, plus a notch flag.
 */
using System;
using UnityEngine;

[Serializable]
public class SafeZone
{
    public int left;
    public int right;
    public int top;
    public int bottom;
    public bool notch;
}
