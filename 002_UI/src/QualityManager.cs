/*
 * Chooses a quality tier from the screen's pixel count and applies it. Low sets quality level 1
 * and caps the resolution at 720x1280; Medium keeps the current quality level and caps it at
 * 1080x1920. Both set 30 fps. When the native screen has more pixels than the cap, the resolution
 * is lowered to the cap and stretched to match the screen's aspect.
 */
using UnityEngine;

using Core;

public class QualityManager
{
	public enum QualitySetting
	{
		Low,
		Medium
	}

	public static readonly int LOW_QUALITY_THRESHOLD = 923601;

	private static QualitySetting s_Setting = QualitySetting.Medium;

	public static QualitySetting Setting 
	{
		get
		{
			return s_Setting;
		}
	}

	public static void Apply()
	{
		int pixels = Screen.width * Screen.height;

		// For example, 720x1280 is 921600 pixels, below the threshold, so Low; 1080x1920 is
		// 2073600 pixels, so Medium.
		if (pixels < LOW_QUALITY_THRESHOLD)
		{
			SetQuality(QualitySetting.Low);
		}
		else
		{
            SetQuality(QualitySetting.Medium);
		}
	}

	private static void SetQuality(QualitySetting setting)
	{
		s_Setting = setting;

		int resWidthMax = 1080;
		int resHeightMax = 1920;
		if (s_Setting == QualitySetting.Low)
		{
			// Max resolution 1280x720.
			resWidthMax = 720;
			resHeightMax = 1280;

			// Low Quality
			QualitySettings.SetQualityLevel(1);
		}

		// Cap to 30
		Application.targetFrameRate = 30;

		// If our resolution is higher than the max for the desired quality
		// select the closest resolution.
		int resWidth = resWidthMax;
		int resHeight = resHeightMax;

		// Capping the resolution
		if (Screen.width * Screen.height > resWidthMax * resHeightMax)
		{
			// Wider screens keep the capped height and scale the width by aspect / ASPECT_9_16.
			// Taller screens keep the capped width and scale the height by the inverse. Both
			// results are rounded up.
			float aspect = (float)Screen.width / (float)Screen.height;

			// The phones aspect is smaller, lower it.
			if (!Mathf.Approximately(aspect, Core.Util.ASPECT_9_16))
			{
				if (aspect > Core.Util.ASPECT_9_16)
				{
					//4:3
					aspect = aspect / Core.Util.ASPECT_9_16;
					resWidth = Mathf.CeilToInt(aspect * resWidthMax);
					Debug.Log("QualityManager: Stretching horizontally");
				}
				else 
				{
					//16:10
					aspect = aspect / Core.Util.ASPECT_9_16;
					resHeight = Mathf.CeilToInt((1 / aspect) * resHeightMax);
					Debug.Log("QualityManager: Stretching vertically");
				}
			}

			Debug.Log("QualityManager: Setting resolution to " + resWidth + "x" + resHeight + ", native " + Screen.width + "x" + Screen.height);
			// The third argument requests fullscreen.
			Screen.SetResolution(resWidth, resHeight, true);
		}

	}

	public static void DebugSetQuality(QualitySetting setting)
	{
		SetQuality(setting);
	}
}
