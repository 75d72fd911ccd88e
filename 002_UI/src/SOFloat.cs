/*
 * Float field that reads an SOFloatValue asset or its own default.
 */
using System;
using UnityEngine;

[Serializable]
public class SOFloat : SOValueRef<SOFloatValue, float>
{
    public SOFloat(float defaultValue) : base(defaultValue)
    {
    }
}
