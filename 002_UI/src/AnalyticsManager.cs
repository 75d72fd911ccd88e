/*
 * Tracks player analytics by keeping persistent counters in an AnalyticsData object and sending
 * events to a custom analytics service and to GameAnalytics. Initialize starts a coroutine that
 * waits a few frames, sets up both services, sets the ready flag, and then loads the saved
 * counters from PlayerPrefs or creates them. Each event method returns early until that flag is
 * set. Game code bumps the counters through the public methods, and they are pushed as common
 * metrics whenever Analytics raises OnUpdateCommonData. Sessions are split by pause timing: a
 * pause stores an end timestamp, and a resume after too long a break ends that session and starts
 * a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
using ca.melvario.analytics;
using TALDAVIO;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Text;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// PlayerPrefs key whose value is the whole AnalyticsData serialized as JSON.
    /// </summary>
    private const string    ANALYTICSPREF = "ANALYTICS";
    /// <summary>
    /// Null until InitCorutine loads or creates it. UseHint, SawInterstitial and
    /// SessionBreakWasTooLong test for null themselves, while the other methods rely on the
    /// initialized flag instead.
    /// </summary>
    private AnalyticsData   m_Data;

    /// <summary>
    /// Checked at the start of the coroutine and at the top of every event and Unity callback, so
    /// calls made before setup finishes are dropped.
    /// </summary>
    private bool            initialized = false;

    /// <summary>
    /// Returns at once; the setup runs over the following frames, so events sent right after this
    /// call are still ignored.
    /// </summary>
    public void Initialize()
    {
        StartCoroutine(InitCorutine());
    }

    IEnumerator InitCorutine()
    {
        if( !initialized )
        {
            //Wait for a few frames so that the rest of the game can load
            yield return null;
            yield return null;
            yield return null;
            yield return null;

            //Load for game analytics stuff
            BuildSettings buildSettings = Resources.Load<BuildSettings>("build_settings");

            //Setup our custom analytics stuff
            Analytics_TALDAVIO.Instance.init("YOUR_IDENTITY_POOL_ID", "us-west-2", "wmc-analytics", buildSettings.svn_num.ToString());
            GameAnalytics.Initialize();

            //Common Attributes that don't need to be checked in the update tick
            Analytics.Instance.UpdateCommonAttribute("environment", buildSettings.build_env);
            Analytics.Instance.UpdateCommonAttribute("buildnum", buildSettings.build_num);
            Analytics.Instance.UpdateCommonAttribute("livemode", buildSettings.build_type);

            yield return null;
            yield return null;

            // Set with no yield before m_Data is assigned, so no event or pause finds it null.
            initialized = true;

            Analytics.OnUpdateCommonData += OnUpdateCommonData;

            // An absent key returns the empty-string default, which is what marks a first session.
            string analyticsString = PlayerPrefs.GetString(ANALYTICSPREF, string.Empty);
            if (string.IsNullOrEmpty(analyticsString))
            {
                //No previous data! This is the first session
                SetDefaultData();
                // Works only because initialized was already set above, since SendInstallEvent
                // returns early otherwise. The save after it stores the InstallDate it just wrote.
                SendInstallEvent();
                SaveAnalyticsData();
            }
            else
            {
                m_Data = JsonConvert.DeserializeObject<AnalyticsData>(analyticsString);

                // Json.NET yields null for the literal text "null", which SaveAnalyticsData writes
                // when m_Data is null. On this path the data is rebuilt and saved, but no install
                // event is sent.
                if( m_Data == null )
                {
                    SetDefaultData();
                }
            }

            // From here on, every Error or Exception log is also sent as an exception_occured
            // event.
            Application.logMessageReceived += HandleLog;

            // On launch, the stored SessionEndTimestamp comes from the last run. If that run
            // paused longer than the threshold and never sent its end, the start event below first
            // closes it with a session_end.
            SendSessionStartEvent("New Session");
        }
    }

    /// <summary>
    /// Replaces m_Data with a fresh object and saves it at once. The explicit zeros match the type
    /// defaults; only userId changes, from "Unassigned" to the account's user name.
    /// </summary>
    private void SetDefaultData()
    {
        m_Data = new AnalyticsData();
        m_Data.HighestLevel         = 0;
        m_Data.InstallDate          = 0;
        m_Data.InterstitialCount    = 0;
        m_Data.LevelPlayCount       = 0;
        m_Data.LifeTimeHints        = 0;
        m_Data.PlaySessionID        = 0;
        m_Data.RewardedCount        = 0;
        m_Data.SessionCount         = 0;
        m_Data.SessionStartTime     = 0;
        m_Data.TotalCashSpent       = 0;
        m_Data.TotalUSDSpent        = 0;
        m_Data.userId               = Singleton<AccountManager>.Instance.UserName;
        m_Data.SessionEndTimestamp = 0;

        SaveAnalyticsData();
    }

    /// <summary>
    /// Handler for Analytics.OnUpdateCommonData. It pushes the saved counters together with live
    /// wallet and account values as common metrics and attributes, then saves, so counters bumped
    /// since the last save are persisted here too.
    /// </summary>
    void OnUpdateCommonData()
    {
        if (!initialized )
        {
            return;
        }

        Analytics analytics = Analytics.Instance;
        PlayerSaveData playerData = Player.CurrentUser;
        PlayerWallet wallet = Player.UserWallet;

        analytics.UpdateCommonMetric("user_id", m_Data.userId);

        //A/B testing
        analytics.UpdateCommonAttribute("ab_test", "NOT_ASSIGNED");

        //Wallet stuff
        analytics.UpdateCommonMetric("cash_balance", wallet.GetCashAmount());
        // Running totals that grow only through SendIAPPurchaseSuccessEvent (USD) and
        // SendPurchaseSuccessEvent (cash).
        analytics.UpdateCommonMetric("total_cash_spent", m_Data.TotalCashSpent);
        analytics.UpdateCommonMetric("total_usd_spent", m_Data.TotalUSDSpent);

        //Days since install
        analytics.UpdateCommonMetric("days_since_install", GetTotalDaysSinceInstall());

        //Max level completed
        analytics.UpdateCommonMetric("max_level_completed", m_Data.HighestLevel);

        //Stars total
        analytics.UpdateCommonMetric("star_total", wallet.GetStarCount());

        //AppsFlyer stuff
        if (Singleton<AppsFlyerManager>.Instance.conversionData != null)
        {
            analytics.UpdateCommonAttribute("appsflyer_campaign", Singleton<AppsFlyerManager>.Instance.conversionData.campaign);
            analytics.UpdateCommonAttribute("appsflyer_media_source", Singleton<AppsFlyerManager>.Instance.conversionData.media_source);
        }

        //TALDAVIO Account
        analytics.UpdateCommonAttribute("social_platform_id", GetPlatformId());
        analytics.UpdateCommonMetric("num_sessions", m_Data.SessionCount);

        //Misc values
        analytics.UpdateCommonAttribute("no_ads_enabled", wallet.PurchasedNoAds);
        analytics.UpdateCommonMetric("interstitial_ads_watched", m_Data.InterstitialCount);
        analytics.UpdateCommonMetric("rewarded_ads_watched", m_Data.RewardedCount);
        analytics.UpdateCommonMetric("level_play_count", m_Data.LevelPlayCount);
        analytics.UpdateCommonMetric("hint_token_balance", wallet.GetItemCount("Powerup_Hint"));
        analytics.UpdateCommonMetric("total_hints_used", m_Data.LifeTimeHints);
        analytics.UpdateCommonAttribute("language", playerData.Settings.m_Language);

        // Ticks become a DateTime with no time zone, and format "u" adds a Z without converting.
        // An InstallDate of 0 gives "0001-01-01 00:00:00Z".
        analytics.UpdateCommonAttribute("install_time", new DateTime(m_Data.InstallDate).ToString("u", CultureInfo.CreateSpecificCulture("en-US")));
        // A per-session id made from the user and counter: userId "abc" with PlaySessionID 7 gives
        // "abc_7".
        analytics.UpdateCommonAttribute("play_session_id", m_Data.userId + "_"  + m_Data.PlaySessionID);

        // The same two wallet checks decide whether SendIAPPurchaseSuccessEvent reports a
        // GameAnalytics business event.
        analytics.UpdateCommonAttribute("is_banned", (wallet.m_BannedUser || wallet.HasKey("levelShifted")));

        SaveAnalyticsData();
    }

    /// <summary>
    /// Unity passes true on pause and false on resume. A pause stores the end time and saves it, so
    /// that a process killed while in the background still leaves it for the next launch. On resume
    /// with a 60 s threshold, a 45 s break clears the timestamp and continues the session. A 120 s
    /// break instead sends session_end and then a new session_start with context "App Focus".
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if( !initialized )
        {
            return;
        }

        if( pause )
        {
            m_Data.SessionEndTimestamp = DateTime.UtcNow.Ticks;
            SaveAnalyticsData();
        }
        else if (SessionBreakWasTooLong())
        {
            SendSessionStartEvent("App Focus");
        }
        else
        {
            // The session goes on, so its pause time is no longer its end.
            m_Data.SessionEndTimestamp = 0;
        }
    }

    /// <summary>
    /// If the app was paused earlier in this session, the end event uses that stored pause time
    /// rather than the quit time.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!initialized )
        {
            return;
        }

        SendSessionEndEvent();
    }

    /// <summary>
    /// Adds to the lifetime count without saving; the value is stored at the next SaveAnalyticsData
    /// call. Hints used before m_Data exists are not counted.
    /// </summary>
    public void UseHint(int amount)
    {
        if (m_Data != null)
        {
            m_Data.LifeTimeHints += amount;
        }
    }

    #region HelperFunctions

    /// <summary>
    /// Returns the linked account's platform id, "NULL_ACCOUNT" when linking finished without an
    /// account, or "NOT_LINKED" otherwise.
    /// </summary>
    private string GetPlatformId()
    {
        if( SocialLinkManager.Instance.IsComplete() )
        {
            if( SocialLinkManager.Instance.GetAccount() != null )
            {
                return SocialLinkManager.Instance.GetAccount().m_PlatformID;
            }
            else
            {
                return "NULL_ACCOUNT";
            }
        }
        else
        {
            return "NOT_LINKED";
        }
    }

    /// <summary>
    /// The int cast drops partial days: 36 hours since install gives 1.
    /// </summary>
    private int GetTotalDaysSinceInstall()
    {
        return (int)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - m_Data.InstallDate).TotalDays;
    }

    /// <summary>
    /// Whole seconds since InstallDate, with any fraction dropped by the cast.
    /// </summary>
    private int GetTotalSecondsSinceInstall()
    {
        return (int)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - m_Data.InstallDate).TotalSeconds;
    }

    /// <summary>
    /// Public so other code can force a write. It serializes the whole m_Data; a null m_Data is
    /// written as "null", which the loader turns back into defaults.
    /// </summary>
    public void SaveAnalyticsData()
    {
        string analyticsString = JsonConvert.SerializeObject(m_Data);
        PlayerPrefs.SetString(ANALYTICSPREF, analyticsString);
    }

    /// <summary>
    /// Only Error and Exception logs are forwarded; warnings, asserts and plain logs are ignored.
    /// The stack trace and the log type name fill the two custom strings.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if( type == LogType.Exception || type == LogType.Error)
        {
            SendExceptionEvent(logString, stackTrace, type.ToString());
        }
    }

    /// <summary>
    /// True only when a pause timestamp exists (non-zero) and more than MinTimeBetweenSessions
    /// seconds have passed since it. With a 60 s threshold, a 45 s break gives false and a 120 s
    /// break gives true. A null m_Data is logged, rebuilt and treated as a long break.
    /// </summary>
    private bool SessionBreakWasTooLong()
    {
        if (m_Data != null)
        {
            float minTimeBetweenSessions = FloatPropertyDB.GetFloat("MinTimeBetweenSessions");
            // One tick is 100 ns, so 1,200,000,000 ticks come to 120 seconds.
            var breakTime = new TimeSpan(DateTime.UtcNow.Ticks - m_Data.SessionEndTimestamp).TotalSeconds;
            return (breakTime > minTimeBetweenSessions && m_Data.SessionEndTimestamp > 0);
        }
        else
        {
            Debug.LogError("how is m_Data Null?");
            SetDefaultData();
            return true;
        }
    }
   

#endregion

    #region GeneralCallbacks

    /// <summary>
    /// Checks only m_Data, not initialized, so views are counted once data exists even if setup has
    /// not finished.
    /// </summary>
    public void SawInterstitial()
    {
        if (m_Data != null)
        {
            m_Data.InterstitialCount++;
        }
    }

#endregion

    #region Events
    /// <summary>
    /// Each call overwrites InstallDate with the current time, which days_since_install and
    /// seconds_since_install are measured from.
    /// </summary>
    public void SendInstallEvent()
    {
        if (!initialized )
        {
            return;
        }

        m_Data.InstallDate = DateTime.UtcNow.Ticks;

        Analytics.Instance.sendEvent("install", new Dictionary<string, object>());
    }

    /// <summary>
    /// Ends the previous session first when the last pause ran too long, then advances both
    /// counters together and stamps a new start time. These changes are saved by the next
    /// SaveAnalyticsData call, not here.
    /// </summary>
    public void SendSessionStartEvent(string context)
    {
        if (!initialized )
        {
            return;
        }

        if (SessionBreakWasTooLong())
        {
            SendSessionEndEvent();
        }

        m_Data.PlaySessionID++;
        m_Data.SessionCount++;
        m_Data.SessionStartTime = DateTime.UtcNow.Ticks;

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("session_context", context);

        Analytics.Instance.sendEvent("session_start", eventDict);
    }

    /// <summary>
    /// Duration is measured from SessionStartTime to the stored pause time, or to now if no pause
    /// is stored: a gap of 6,000,000,000 ticks reports 600 seconds.
    /// </summary>
    public void SendSessionEndEvent()
    {
        if (!initialized )
        {
            return;
        }

        // 0 means the session is still live, so the end time is taken from now.
        if( m_Data.SessionEndTimestamp == 0 )
        {
            m_Data.SessionEndTimestamp = DateTime.UtcNow.Ticks;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("session_duration", TimeSpan.FromTicks(m_Data.SessionEndTimestamp - m_Data.SessionStartTime).TotalSeconds);

        Analytics.Instance.sendEvent("session_end", eventDict);
        // Cleared and saved so that SessionBreakWasTooLong stays false until the next pause, on
        // the next launch too.
        m_Data.SessionEndTimestamp = 0;
        SaveAnalyticsData();
    }

    public void SendLevelStartEvent(int levelIndex)
    {
        if (!initialized )
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("level_index", levelIndex);

        Analytics.Instance.sendEvent("level_start", eventDict);
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, levelIndex.ToString());
    }

    /// <summary>
    /// Returns before any counting when level is null. Only the exact string "Victory" raises
    /// HighestLevel and reports Complete; any other result reports Fail.
    /// </summary>
    public void SendLevelEndEvent(string result, LevelData level, LevelResults results)
    {
        if (!initialized )
        {
            return;
        }

        if (level == null )
        {
            return;
        }

        // Counted for wins and losses alike.
        m_Data.LevelPlayCount++;

        if( (result == "Victory") && level.LevelIndex > m_Data.HighestLevel )
        {
            m_Data.HighestLevel = level.LevelIndex;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("level_result", result);
        eventDict.Add("level_index"     ,level.ID);
        eventDict.Add("level_world"     ,level.WorldID);
        eventDict.Add("level_plays"     ,results.m_playCount);
        eventDict.Add("result_stars_ink"        ,results.m_Stars);
        // Booleans are sent as 1 or 0 so they can be summed.
        eventDict.Add("result_stars_sugar"      ,(results.m_Bonus ? 1 : 0));
        eventDict.Add("power_extrafluid_used"   ,(results.m_UsedFluidPow ? 1 : 0));
        eventDict.Add("power_extraink_used"     ,(results.m_UsedInkPow ? 1 : 0));
        eventDict.Add("power_hint_used"         ,results.m_usedHintPow);
        eventDict.Add("playcount"               ,results.m_playCount);
        eventDict.Add("result_ink_used"         ,results.m_InkUsed);
        eventDict.Add("extra_ink_balance"       ,Player.UserWallet.GetItemCount("Powerup_Ink"));
        eventDict.Add("extra_fluid_balance"     ,Player.UserWallet.GetItemCount("Powerup_ExtraFluid"));

        Analytics.Instance.sendEvent("level_end", eventDict);
        GameAnalytics.NewProgressionEvent((result == "Victory") ? GAProgressionStatus.Complete : GAProgressionStatus.Fail, level.LevelIndex.ToString());
    }

    //Rewarded Video Tracking
    public void SendRewardedVideoWatchedEvent(string source, string itemID, bool adResult)
    {
        if (!initialized )
        {
            return;
        }

        // Only successful views raise RewardedCount, but the event is sent for failures as well.
        if( adResult )
        {
            m_Data.RewardedCount++;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("ad_source",          source);
        eventDict.Add("ads_shown_today",    Player.UserWallet.GetDailyActionCount(itemID));
        eventDict.Add("ad_result",          (adResult ? "Success" : "Fail"));
        eventDict.Add("ad_level",           LevelManager.m_CurrentLevel);

        Analytics.Instance.sendEvent("rewarded_video", eventDict);
    }

    public void SendStarChest(string name, int total, int added, int totalReq)
    {
        if (!initialized)
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("chest_name", name);
        // These counts are sent as strings, unlike the numeric values in the other events.
        eventDict.Add("chest_stars", total.ToString());
        eventDict.Add("stars_added", added.ToString());
        eventDict.Add("total_needed", totalReq.ToString());

        Analytics.Instance.sendEvent("star_chest_progress", eventDict);

    }

    public void SendCustomizationUpdatedEvent(string itemType, string oldItem, string newItem)
    {
        if (!initialized )
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("custom_type", itemType);
        eventDict.Add("old_item", oldItem);
        eventDict.Add("new_item", newItem);
        eventDict.Add("item_duration_remaining", 0);//No Temporary customization items atm

        Analytics.Instance.sendEvent("customization_updated", eventDict);
    }

    //This should be sent before opening the IAP popups to buy items!
    public void SendIAPPurchaseSuccessEvent(string source, StoreData item)
    {
        // Raises TotalUSDSpent and reports the sale both as a payment event and, unless the user
        // is flagged, as a GameAnalytics business event.
        if (!initialized )
        {
            return;
        }

        PlayerWallet wallet = Player.UserWallet;

        Dictionary<string, object> eventDict = new Dictionary<string, object>();

        eventDict.Add("purchase_source", source);
        eventDict.Add("price_usd", item.CostUSD); //USD amount to buy item
        eventDict.Add("price", Singleton<IAPPurchaseManager>.Instance.GetProductCostNumber(item.IAPID));  //Cost in IAPID currency
        eventDict.Add("currency", Singleton<IAPPurchaseManager>.Instance.GetCurrencyCode(item.IAPID));
        eventDict.Add("store_item_id", item.ID);
        eventDict.Add("store_tab", item.Tab.ToString());


        StringBuilder itemsGiven = new StringBuilder();
        // Each item is prefixed by a space: items "Gem" and "Ink" give " Gem Ink".
        foreach (string i in item.GiveItems)
        {
            itemsGiven.AppendFormat(" {0}", i);
        }
        eventDict.Add("items_given"     ,itemsGiven.ToString());
        eventDict.Add("item_name"       ,item.Name);

        m_Data.TotalUSDSpent += item.CostUSD;

        // Reuses the currency and tab strings already placed in eventDict, and passes the number
        // of give amounts as the quantity.
        Analytics.Instance.sendPaymentEvent(item.Name, item.IAPID, item.GiveAmounts.Count, Singleton<IAPPurchaseManager>.Instance.GetProductCostNumber(item.IAPID), eventDict["currency"].ToString(), "unknown", eventDict["store_tab"].ToString(), "IAP_Purchase_Success_Analytics", item.CostUSD, eventDict, 0);

        if (!wallet.m_BannedUser && !wallet.HasKey("levelShifted"))
        {
            // GameAnalytics takes whole cents, so the int cast turns a cost of 2.5 into 250 and
            // drops any fraction.
            GameAnalytics.NewBusinessEvent("USD", (int)(item.CostUSD * 100), item.Tab.ToString(), item.ID, source);
        }
    }

    public void SendIAPPurchaseAttemptEvent(string source, StoreData item)
    {
        // Reports only that a purchase was attempted; no counter changes and nothing is saved.
        if (!initialized )
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();

        eventDict.Add("purchase_source", source);
        eventDict.Add("cash_cost", item.CostCash);
        eventDict.Add("price_usd", item.CostUSD); //USD amount to buy item
        eventDict.Add("price", Singleton<IAPPurchaseManager>.Instance.GetProductCostNumber(item.IAPID));  //Cost in IAPID currency
        eventDict.Add("currency", Singleton<IAPPurchaseManager>.Instance.GetCurrencyCode(item.IAPID));
        eventDict.Add("store_item_id", item.ID);
        eventDict.Add("store_tab", item.Tab.ToString());

        Analytics.Instance.sendEvent("IAP_Purchase_Attempt", eventDict);
    }

    //Any external source - Offer Wall, or even that one time Combo Bonus we gave folks
    public void SendPurchaseSuccessEvent(string source, StoreData item)
    {
        // A cash-priced item reports its cash cost with currency "Cash" (CostCash 200 gives price
        // 200, "Cash"); otherwise the store's IAP price and currency code are used. Only CostCash
        // is added to TotalCashSpent, so an IAP-priced item adds 0 when its CostCash is 0.
        if (!initialized )
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();

        eventDict.Add("purchase_source",    source);
        eventDict.Add("cash_cost",          item.CostCash);
        eventDict.Add("price_usd",          item.CostUSD);
        eventDict.Add("price",              (item.CostCash > 0 ? item.CostCash : Singleton<IAPPurchaseManager>.Instance.GetProductCostNumber(item.IAPID)));
        eventDict.Add("currency",           (item.CostCash > 0 ? "Cash" : Singleton<IAPPurchaseManager>.Instance.GetCurrencyCode(item.IAPID)));
        eventDict.Add("store_item_id",      item.ID);
        eventDict.Add("store_tab",          item.Tab.ToString());
        

        StringBuilder itemsGiven = new StringBuilder();
        foreach (string i in item.GiveItems)
        {
            itemsGiven.AppendFormat(" {0}", i);
        }
        eventDict.Add("items_given",        itemsGiven.ToString());
        eventDict.Add("item_name",          item.Name);

        m_Data.TotalCashSpent += item.CostCash;

        Analytics.Instance.sendEvent("Purchase_Success", eventDict);
    }

    //At a minimum this event should be sent on the following events
    //     End of level
    //     Loot Crate Opening
    //     IAP Purchases
    //     Use of IAP free currencies (ink, fluid..etc)
    //     Ad SDK provided rewards – loot crates, offer walls, video pops, etc
    //     Anything that involves a player receiving soft or premium currency or using one of those currencies
    public void SendCurrencyUpdatedEvent(string source, int cashEarned, int cashSpent, string itemEarned, int itemAmount)
    {
        if (!initialized )
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();

        eventDict.Add("source", source);
        eventDict.Add("cash_earned", cashEarned);
        eventDict.Add("cash_spent", cashSpent);
        eventDict.Add("item_earned", itemEarned);
        eventDict.Add("quantity_earned", itemAmount);
        eventDict.Add("currency_change_id", "todo");

        Analytics.Instance.sendEvent("currency_updated", eventDict);

        // Spending only when more cash left than came in. Earned 0 and spent 100 reports a Sink of
        // 100; earned 50 and spent 0 reports a Source of 50; a tie of 20 and 20 reports a Source
        // of 20.
        bool spending = cashEarned < cashSpent;

        GAResourceFlowType GA_flow = (spending ? GAResourceFlowType.Sink : GAResourceFlowType.Source);
        GameAnalytics.NewResourceEvent(GA_flow, "Cash", (spending ? cashSpent : cashEarned), string.Empty, itemEarned);
    }

    public void SendTutorialEvent(string action, int step)
    {
        if( !initialized )
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("action", action);
        eventDict.Add("tutorial_step", step);
        // Measured from InstallDate, so it depends on SendInstallEvent having run in the first
        // session.
        eventDict.Add("seconds_since_install", GetTotalSecondsSinceInstall());

        Analytics.Instance.sendEvent("tutorial", eventDict);

    }

    /// <summary>
    /// Also reached from HandleLog, so every Error or Exception log after setup becomes one of
    /// these events.
    /// </summary>
    public void SendExceptionEvent(string log, string custom1, string custom2)
    {
        if (!initialized)
        {
            return;
        }

        Dictionary<string, object> eventDict = new Dictionary<string, object>();
        eventDict.Add("log_string", log);
        eventDict.Add("custom_string_1", custom1);
        eventDict.Add("custom_string_2", custom2);
        Analytics.Instance.sendEvent("exception_occured", eventDict);
    }

    #endregion
}
