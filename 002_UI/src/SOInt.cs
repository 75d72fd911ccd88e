/*
 * Int field that reads an SOIntValue asset or its own default.
 */
using System;
using UnityEngine;

[Serializable]
public class SOInt : SOValueRef<SOIntValue, int>
{
    public SOInt(int defaultValue) : base(defaultValue)
    {
    }
}
