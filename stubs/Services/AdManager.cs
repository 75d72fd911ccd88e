// Stand-in for the maker's ad wrapper AdManager over Google Mobile Ads (the ad network is not on this
// machine). Ads load as soon as their Init call is made; a shown ad plays for one frame, then ends:
// m_AdEndCallback runs (and a rewarded video reports that it was watched) and the next ad loads.
// The banners only keep whether they are shown.
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager : Singleton<AdManager>
{
    public Action m_AdEndCallback;

    bool m_InterstitialLoaded;
    bool m_RewardedLoaded;
    bool m_Playing;
    bool m_PlayingRewarded;
    Action<bool> m_OnRewarded;

    /// <summary>What the game set up and shows, for the host to read.</summary>
    public string AppId { get; private set; }
    public AdPosition BannerPosition { get; private set; }
    public bool BannerShown { get; private set; }
    public bool SquareBannerShown { get; private set; }
    public int InterstitialsShown { get; private set; }
    public int RewardedVideosShown { get; private set; }

    public void Init(string appId, string bannerId, string interstitialId, string rewardedId)
    {
        AppId = appId;
    }

    public void InitBanner(AdPosition position)
    {
        BannerPosition = position;
    }

    public void InitInterstitial()
    {
        m_InterstitialLoaded = true;
    }

    public void InitRewardedVideo()
    {
        m_RewardedLoaded = true;
    }

    public bool HasInterstitial()
    {
        return m_InterstitialLoaded && !m_Playing;
    }

    public void ShowInterstitial()
    {
        m_InterstitialLoaded = false;
        m_Playing = true;
        InterstitialsShown++;
    }

    public bool HasRewardedVideoLoaded()
    {
        return m_RewardedLoaded && !m_Playing;
    }

    public void ShowRewardedVideo(Action<bool> onDone)
    {
        m_RewardedLoaded = false;
        m_Playing = true;
        m_PlayingRewarded = true;
        m_OnRewarded = onDone;
        RewardedVideosShown++;
    }

    public void ShowBanner()
    {
        BannerShown = true;
    }

    public void HideBanner()
    {
        BannerShown = false;
    }

    public void ShowSquareBanner()
    {
        SquareBannerShown = true;
    }

    public void HideSquareBanner()
    {
        SquareBannerShown = false;
    }

    private void Update()
    {
        if (!m_Playing)
            return;

        // The ad that played last frame ends, and another of its kind loads.
        m_Playing = false;
        m_InterstitialLoaded |= !m_PlayingRewarded;
        m_RewardedLoaded |= m_PlayingRewarded;
        m_AdEndCallback?.Invoke();
        if (m_PlayingRewarded)
        {
            m_PlayingRewarded = false;
            Action<bool> onRewarded = m_OnRewarded;
            m_OnRewarded = null;
            onRewarded?.Invoke(true);
        }
    }
}
