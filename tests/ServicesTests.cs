using UnityEngine;
using Xunit;

/// <summary>Job 14 on the AppsFlyer stand-in.</summary>
public class ServicesTests : GameTest
{
    [Fact]
    public void AttributionKeepsTheConversionData()
    {
        AppsFlyer.ConversionData = "{\"af_status\":\"Non-organic\",\"media_source\":\"ads_net\",\"campaign\":\"spring\"}";
        AppsFlyerManager manager = AppsFlyerManager.Instance;
        Assert.Equal("ads_net", manager.conversionData.media_source);
        Assert.Equal("spring", manager.conversionData.campaign);
    }

    [Fact]
    public void UnreadableConversionDataLeavesNone()
    {
        AppsFlyer.ConversionData = "not json";
        Assert.Null(AppsFlyerManager.Instance.conversionData);
    }
}
