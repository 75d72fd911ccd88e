using System;
using UnityEngine;

[Serializable]
public class ColorDataEntry
{
    public string m_ID;
    public Color m_ColorVal;
}

/// <summary>
/// The colour palette asset, loaded from Resources "Data/ColorData" by ColorManager.
/// </summary>
public class ColorData : ScriptableObject
{
    public ColorDataEntry[] m_Colors;
}
