/*
 * Looks up named colors from a ColorData asset that is loaded lazily from Resources. In play mode,
 * lookups go through a dictionary filled once. Outside play mode, the asset's array is scanned on
 * each call. An unknown id returns magenta. If the asset fails to load, both statics stay null and
 * the load is tried again on the next call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorManager
{
    static Dictionary<string, Color> s_Colors = null;
    static ColorData s_Data;

	static void FillColorsFromData(ColorData data)
	{
		for(int i =  0; i < data.m_Colors.Length; ++i)
        {
            // When an id appears more than once, the first entry is kept and each later duplicate
            // is only logged.
            if (s_Colors.ContainsKey(data.m_Colors[i].m_ID))
            {
                Debug.LogWarning(Core.Str.Build("Color data has multiple ids of ", data.m_Colors[i].m_ID));
                continue;
            }
			s_Colors.Add(data.m_Colors[i].m_ID, data.m_Colors[i].m_ColorVal);
		}
	}

	static void GetColorData()
	{
		ColorData data = Resources.Load<ColorData>("Data/ColorData");
        s_Data = data;
		if (data != null)
		{
			s_Colors = new Dictionary<string, Color>();
			
			FillColorsFromData(data);

		}
	}
    
	public static Color GetColor(string id)
	{
		if (s_Colors == null || s_Data == null)
		{
			GetColorData();
		}

        if (Application.isPlaying)
        {
            if (s_Colors != null && s_Colors.ContainsKey(id))
            {
                return s_Colors[id];
            }
        }
        else
        {
            if (s_Data != null)
            {
                // Outside play mode, the linear scan returns the first matching entry.
                for (int i = 0; i < s_Data.m_Colors.Length; ++i)
                {
                    if (s_Data.m_Colors[i].m_ID == id)
                    {
                        return s_Data.m_Colors[i].m_ColorVal;
                    }
                }
            }
        }

		return Color.magenta; // return freaky color
	}
}
