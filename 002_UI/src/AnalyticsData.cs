/*
 * Holds the player's lifetime analytics counters and timestamps, which AnalyticsManager serializes
 * to JSON and stores in PlayerPrefs under one key. Saved data is matched to members by the
 * JsonProperty names, not the member names, so changing a key drops that stored value on the next
 * load.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[System.Serializable]
public class AnalyticsData
{
    [JsonProperty("userName")]
    public string              userId = "Unassigned";
    [JsonProperty("totalCashSpent")]
    public float               TotalCashSpent { get; set; }
    [JsonProperty("totalUSDSpent")]
    public float               TotalUSDSpent { get; set; }
    [JsonProperty("instalDate")]
    public long                InstallDate { get; set; }
    [JsonProperty("highestLevel")]
    public int                 HighestLevel { get; set; }
    [JsonProperty("sessionCount")]
    public int                 SessionCount { get; set; }
    [JsonProperty("interstitialWatchCount")]
    public int                 InterstitialCount { get; set; }
    [JsonProperty("rewardedWatchCount")]
    public int                 RewardedCount { get; set; }
    [JsonProperty("levelPlayCount")]
    public int                 LevelPlayCount { get; set; }
    [JsonProperty("play_session_id")]
    public int                 PlaySessionID { get; set; }
    [JsonProperty("sessionStartTime")]
    public long                SessionStartTime { get; set; }
    [JsonProperty("lifetimeHints")]
    public int                 LifeTimeHints { get; set; }
    [JsonProperty("sessionEndTimestamp")]
    public long                SessionEndTimestamp { get; set; }
}
