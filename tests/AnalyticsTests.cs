/*
 * Checks the analytics pipeline end to end against the Firehose, GameAnalytics and geo lookup test
 * doubles: session start and end across pauses, relaunches and quits; level, purchase and currency
 * events with the totals they save; batching that waits on the geo lookup; and reports raised from
 * low memory and error logs. Events are read back from three places: lines written to the Firehose
 * folder, the main queue file, and a second queue file. Merged together, these give every event
 * raised so far. Saved analytics data is read from and written to PlayerPrefs, so a relaunch
 * replays that data into a fresh engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Amazon.KinesisFirehose;
using ca.melvario.analytics;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TALDAVIO;
using UnityEngine;
using Xunit;

/// <summary>Jobs 12, 13 and 26 on the AWS Firehose, GameAnalytics and geo lookup stand-ins.</summary>
public class AnalyticsTests : GameTest
{
    public AnalyticsTests()
    {
        // Clears before each test as well as after, so a test starts without a wrapper left over
        // from an earlier class.
        ClearStatics();
    }

    public override void Dispose()
    {
        // The engine reset runs first and the statics are cleared after it, because the wrapper
        // and its event survive the reset.
        base.Dispose();
        ClearStatics();
    }

    /// <summary>The Analytics wrapper and its event outlive a reset, still holding the last run's manager.</summary>
    static void ClearStatics()
    {
        Player.SetPlayerData(null);
        // Sets the private statics through reflection; if either field is renamed, GetField
        // returns null and the SetValue call throws.
        foreach (string name in new[] { "s_Instance", "OnUpdateCommonData" })
            typeof(Analytics).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Each queue file holds a JSON array of strings, and each string is itself a JSON event
    /// object. A missing file reads as an empty queue, not an error.
    /// </summary>
    static List<JObject> Queue(string file = "/taldavio_analytics.data")
    {
        string path = Application.persistentDataPath + file;
        return File.Exists(path) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path)).Select(JObject.Parse).ToList() : new List<JObject>();
    }

    static List<JObject> Delivered()
    {
        // Every file in this folder is a delivered batch with one JSON record per line. Files are
        // read in name order and blank lines are skipped.
        string folder = Path.Combine(Application.persistentDataPath, "firehose", "wmc-analytics");
        if (!Directory.Exists(folder))
            return new List<JObject>();
        return Directory.GetFiles(folder).OrderBy(f => f).SelectMany(File.ReadAllLines).Where(l => l.Length > 0).Select(JObject.Parse).ToList();
    }

    /// <summary>Every event the game has raised: delivered, queued, or queued behind a batch in flight.</summary>
    static List<JObject> Events()
    {
        return Delivered().Concat(Queue()).Concat(Queue("/taldavio_analytics_2.data")).ToList();
    }

    static string[] Types(List<JObject> events)
    {
        return events.Select(e => (string)e["event_type"]).ToArray();
    }

    static AnalyticsData Saved
    {
        // The game keeps its analytics state as JSON under the ANALYTICS PlayerPrefs key.
        get { return JsonConvert.DeserializeObject<AnalyticsData>(PlayerPrefs.GetString("ANALYTICS")); }
    }

    static void StartAnalytics()
    {
        AnalyticsManager.Instance.Initialize();
        // Waits until session_start shows up anywhere, whether delivered or still queued, so
        // callers know initialization has finished.
        Assert.True(EngineHost.RunUntil(() => Types(Events()).Contains("session_start")));
    }

    /// <summary>A new launch of the game that finds the analytics data the last one saved.</summary>
    static void Relaunch(AnalyticsData saved)
    {
        // The engine is reset and the statics cleared before the saved data is written, so
        // Initialize reads the edited data and not state left in memory.
        EngineHost.Reset();
        ClearStatics();
        PlayerPrefs.SetString("ANALYTICS", JsonConvert.SerializeObject(saved));
        StartAnalytics();
    }

    [Fact]
    public void FirstRunInstallsAndOnlyALongBreakEndsTheSession()
    {
        StartAnalytics();
        // A first launch with no saved data raises install and then session_start, and records an
        // install date.
        Assert.Equal(new[] { "install", "session_start" }, Types(Events()));
        Assert.NotEqual(0, Saved.InstallDate);

        // A pause followed straight away by a resume counts as a short break, so the event count
        // stays at two.
        EngineHost.Pause(true);
        EngineHost.Pause(false);
        Assert.Equal(2, Events().Count);

        // Paused, then killed in the background; relaunched ten minutes later.
        EngineHost.Pause(true);
        AnalyticsData data = Saved;
        // Start moves back 30 minutes and end back 10, so the saved session lasted 30 − 10 = 20
        // minutes, which is 1200 seconds; the range allows one second of drift on either side.
        data.SessionStartTime -= TimeSpan.FromMinutes(30).Ticks;
        data.SessionEndTimestamp -= TimeSpan.FromMinutes(10).Ticks;
        Relaunch(data);
        // A ten-minute gap since the last end closes the old session on launch before it opens a
        // new one.
        Assert.Equal(new[] { "session_end", "session_start" }, Types(Events()));
        Assert.InRange((double)Events()[0]["session_duration"], 1199, 1201);
        Assert.Equal(2, Saved.SessionCount);

        EngineHost.Quit();
        Assert.Equal("session_end", Types(Events()).Last());

        // Relaunched ten minutes after the quit, the session that the quit ended is not ended again.
        data = Saved;
        // The end timestamp is shifted only when the quit stored one.
        if (data.SessionEndTimestamp != 0)
            data.SessionEndTimestamp -= TimeSpan.FromMinutes(10).Ticks;
        Relaunch(data);
        Assert.Equal(new[] { "session_start" }, Types(Events()));
    }

    [Fact]
    public void LevelEndAndPurchasesAreReportedAndCounted()
    {
        // The purchase paths need a reachable network and the game server running.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameServerStandIn.Start(ServerManager.SERVER);
        StartAnalytics();

        LevelResults results = new LevelResults { m_Stars = 3, m_playCount = 2, m_Bonus = true };
        AnalyticsManager.Instance.SendLevelEndEvent("Victory", LevelDataDB.ByLevelIndex(2), results);
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("Hint_3"), () => { }, true, "Store");
        IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());
        // Marks the NoAds product as paid, so the IAP purchase completes; the test then waits for
        // its callback.
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        bool paid = false;
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => paid = true, true, "Store");
        Assert.True(EngineHost.RunUntil(() => paid));
        AnalyticsManager.Instance.SendCurrencyUpdatedEvent("Store", 0, 300, "Powerup_Hint", 3);
        new StarChest(ChestDataDB.Get("StarChest")).DeductPoints(3);
        Player.UserWallet.AddItemToInventory("Cup_Blue", 1);
        CustomizationManager.Instance.TryEquip(CustomizationDataDb.Get("Cup_Blue"));
        // One step lets the events raised by the equip and the chest reach the queue.
        EngineHost.Step();

        List<JObject> events = Events();
        JObject level = events.Single(e => (string)e["event_type"] == "level_end");
        Assert.Equal("Level_2", (string)level["level_index"]);
        Assert.Equal(3, (int)level["result_stars_ink"]);
        // Three stars become result_stars_ink, and the bonus flag becomes one result_stars_sugar.
        Assert.Equal(1, (int)level["result_stars_sugar"]);
        Assert.Equal(" Powerup_Hint", (string)events.Single(e => (string)e["event_type"] == "Purchase_Success")["items_given"]);
        Assert.Equal(" NoAds", (string)events.Single(e => (string)e["event_type"] == "IAP_Purchase_Success_Analytics")["items_given"]);
        Assert.Contains("currency_updated", Types(events));
        Assert.Equal(3, (int)events.Single(e => (string)e["event_type"] == "star_chest_progress")["stars_added"]);
        Assert.Equal("Cup_Blue", (string)events.Single(e => (string)e["event_type"] == "customization_updated")["new_item"]);
        // The business event's 299 is the 2.99 USD price in cents, the same price that shows up in
        // TotalUSDSpent.
        Assert.Equal(new[] { "progression(Complete, 2)", "business(USD, 299, Featured, NoAds, Store)", "resource(Sink, Cash, 300, , Powerup_Hint)" },
            GameAnalytics.Events.Select(e => e.ToString()));

        AnalyticsData saved = Saved;
        Assert.Equal(2, saved.HighestLevel);
        // The saved play count is 1 even though the results said 2.
        Assert.Equal(1, saved.LevelPlayCount);
        Assert.Equal(300f, saved.TotalCashSpent);
        Assert.Equal(2.99f, saved.TotalUSDSpent);
    }

    [Fact]
    public void EventsWaitForTheGeoLookupThenTheSentBatchLeavesTheQueue()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The lookup answers CA, but it holds its reply until Held is cleared.
        GeoLookupStandIn.Start("CA");
        GeoLookupStandIn.Held = true;
        AnalyticsManager.Instance.Initialize();
        // For four seconds with the lookup held, nothing is queued or delivered.
        EngineHost.RunFor(4f);
        Assert.Empty(Events());

        GeoLookupStandIn.Held = false;
        Assert.True(EngineHost.RunUntil(() => Queue().Count > 0));
        Assert.Equal(new[] { "install", "session_start" }, Types(Queue()));
        // Raised while the batch is in flight, so it must outlast the batch's removal.
        AnalyticsManager.Instance.SendLevelStartEvent(4);
        Assert.True(EngineHost.RunUntil(() => Delivered().Count > 0));
        Assert.Equal(new[] { "install", "session_start" }, Types(Delivered()));
        // Every delivered event carries the country that the lookup returned.
        Assert.All(Delivered(), e => Assert.Equal("CA", (string)e["country_code"]));
        Assert.Equal(new[] { "level_start" }, Types(Queue()));
    }

    [Fact]
    public void ABatchTakesAtMost500EventsAndTheRecordsTheStreamRefusesStayQueuedInOrder()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GeoLookupStandIn.Start("CA");
        // The stream accepts only 100 records per batch and refuses the rest.
        AmazonKinesisFirehoseClient.Throughput = 100;
        StartAnalytics();
        for (int i = 0; i < 501; i++)
            AnalyticsManager.Instance.SendLevelStartEvent(i);

        Assert.True(EngineHost.RunUntil(() => Delivered().Count > 0));
        // install and session_start plus 501 level starts make 503 events. A batch takes the first
        // 500 and the stream accepts 100 of them, so 503 − 100 = 403 stay queued.
        Assert.Equal(100, Delivered().Count);
        Assert.Equal(403, Queue().Count);
        AmazonKinesisFirehoseClient.Throughput = int.MaxValue;
        Assert.True(EngineHost.RunUntil(() => Delivered().Count == 503));
        Assert.Empty(Queue());
        // After the refused records are resent, level indices 0 to 500 arrive in order after the
        // two session events.
        Assert.Equal(Enumerable.Range(0, 501), Delivered().Skip(2).Select(e => (int)e["level_index"]));
    }

    [Fact]
    public void EventsGoWithoutLocationWhenTheGeoLookupNeverAnswers()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GeoLookupStandIn.Start("CA");
        GeoLookupStandIn.Held = true;
        AnalyticsManager.Instance.Initialize();
        // Ten seconds with no answer and still nothing is sent. The events then go out with N/A as
        // their country.
        EngineHost.RunFor(10f);
        Assert.Empty(Events());
        Assert.True(EngineHost.RunUntil(() => Delivered().Count > 0));
        Assert.All(Delivered(), e => Assert.Equal("N/A", (string)e["country_code"]));
    }

    [Fact]
    public void LowMemoryReportsTheLargestTexturesOnce()
    {
        EngineHost.Build<MemoryWarningManager>();
        Texture2D background = Resources.Load<Texture2D>("Art/Background");
        // The background is given the larger size, so it heads the list of largest textures.
        background.width = 2048;
        background.height = 1024;
        Resources.Load<Texture2D>("Art/Icon");
        StartAnalytics();

        EngineHost.LowMemory();
        // A second warning adds no second report.
        EngineHost.LowMemory();
        JObject report = Assert.Single(Events(), e => (string)e["custom_string_2"] == "Low_Memory_Warning");
        Assert.Equal("MemoryWarningManager.OnLowMemory: LOW MEMORY WARNING!", (string)report["log_string"]);
        Assert.Contains("1. name \"Background\", width 2048, height 1024, approximate size 8mb 388kb", (string)report["custom_string_1"]);
    }

    [Fact]
    public void ErrorsInTheLogAreReported()
    {
        StartAnalytics();
        Debug.Log("level loaded");
        Debug.LogError("Missing sprite");
        // An ordinary log line raises no report; only the error raises one.
        JObject report = Assert.Single(Events(), e => (string)e["event_type"] == "exception_occured");
        Assert.Equal("Missing sprite", (string)report["log_string"]);
        Assert.Equal("Error", (string)report["custom_string_2"]);
    }
}
