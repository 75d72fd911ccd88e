/*
 * Decides when interstitial, banner and rewarded ads are shown, through the AdManager singleton. A
 * shared static counter counts ad triggers. An interstitial is shown once the counter reaches the
 * world's AdPlayCount, as long as no-ads was not bought and an ad is loaded. The counter resets
 * only when an ad actually shows. Music and effects are muted through AudioManager before
 * full-screen ads.
 */
using System;

public class CoffeeAdManager
{
    static int m_AdTriggerCount = 0;

	public static void IncrementAdTriggers()
	{
		m_AdTriggerCount++;
	}

	public static void WatchInterstitialAd(string worldID)
	{
		WorldData data = WorldDataDB.Get(worldID);

	 	// Watching ads increases the ad count.
		IncrementAdTriggers();

		if (data != null)
		{
			// For example, with AdPlayCount 3, the third trigger since the last shown ad shows
			// one. A missing world never shows an ad but still increments the counter.
			if (data.AdPlayCount <= m_AdTriggerCount)
			{
				if (Player.CurrentUser.Wallet.PurchasedNoAds == false)
				{
					if (AdManager.Instance.HasInterstitial())
					{
						AudioManager.Instance.SetMusicEnabled(false);
						AudioManager.Instance.SetSFXEnabled(false);
						AdManager.Instance.ShowInterstitial();
						AnalyticsManager.Instance.SawInterstitial();
						m_AdTriggerCount = 0;
					}
				}
			}
		}
	}

	public static void SetBannerAdState(bool state)
	{
		if (state == true && Player.CurrentUser.Wallet.PurchasedNoAds == false)
		{
			AdManager.Instance.ShowBanner();
		}
		else
		{
			AdManager.Instance.HideBanner();
		}
	}

	public static void SetSquareBannerAdState(bool state)
	{
		if (state == true && Player.CurrentUser.Wallet.PurchasedNoAds == false)
		{
			AdManager.Instance.ShowSquareBanner();
		}
		else
		{
			AdManager.Instance.HideSquareBanner();
		}
	}

	public static void ShowRewardedVideo(Action<bool> action)
	{
		// If no rewarded video is loaded, nothing is shown and the action is never invoked.
		if (AdManager.Instance.HasRewardedVideoLoaded())
		{
			AudioManager.Instance.SetMusicEnabled(false);
			AudioManager.Instance.SetSFXEnabled(false);
			AdManager.Instance.ShowRewardedVideo(action);
		}
	}
}
