using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Core;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using TALDAVIO;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>Jobs 5-8, 10, 11, 19, 20 on the server, billing, sign-in, ad and notification stand-ins.</summary>
public class ServicesWaitingTests : GameTest
{
    public ServicesWaitingTests()
    {
        Player.SetPlayerData(null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameServerStandIn.Start(ServerManager.SERVER);
    }

    static JToken Ask(params string[] fields)
    {
        WebRequestInfo info = new WebRequestInfo { Method = "POST", Url = ServerManager.SERVER };
        for (int i = 0; i < fields.Length; i += 2)
            info.Form[fields[i]] = fields[i + 1];
        return JObject.Parse(UnityWebRequest.Handlers[ServerManager.SERVER](info).text)["payload"];
    }

    /// <summary>A user made on another device, with level 3 saved at 2 stars.</summary>
    static string SavedUser(string socialId)
    {
        JToken user = Ask("cmd", "user.create", "social_platform", "GP", "social_id", socialId, "social_username", "Ann");
        string id = (string)user["userid"], pass = (string)user["pass"];
        string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(id + pass))).ToLowerInvariant();
        Ask("cmd", "user.save", "u", id, "h", hash, "data", "{\"levels\":{\"lvl3\":{\"level\":3,\"stars\":2,\"ink_pct\":40,\"bonus\":0}}}");
        PlayerPrefs.SetString("busername", id);
        PlayerPrefs.SetString("bpassword", pass);
        return id;
    }

    [Fact]
    public void AccountIsCreatedOnTheServerAndKept()
    {
        AccountManager.Instance.Initialize();
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.IsInitialized()));
        Assert.True(AccountManager.Instance.AccountFound());
        Assert.Equal(GameServerStandIn.Users[PlayerPrefs.GetString("busername")].m_Password, PlayerPrefs.GetString("bpassword"));
    }

    [Fact]
    public void LinkedSocialAccountRestoresItsSave()
    {
        string id = SavedUser("g1");
        PlayerPrefs.DeleteAll();
        SocialLinkManager.LinkedAccount = new SocialLinkedAccount { m_PlatformString = "GP", m_PlatformID = "g1", m_UserName = "Ann" };
        AccountManager.Instance.Initialize();
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.IsInitialized()));
        Assert.Equal(id, AccountManager.Instance.UserName);
        Assert.Equal(2, Player.CurrentUser.GetStarsForLevel(3));
    }

    [Fact]
    public void OfflineStartCreatesTheAccountWhenFocusReturnsOnline()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        AccountManager.Instance.Initialize();
        Assert.True(AccountManager.Instance.IsInitialized());
        Assert.False(AccountManager.Instance.AccountFound());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineHost.Focus(true);
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.AccountFound()));
    }

    [Fact]
    public void FacebookLoginLinksTheAccountByUserId()
    {
        FB.LoginUserId = "10001";
        bool? loggedIn = null;
        FBManager.Instance.Login(ok => loggedIn = ok);
        Assert.True(loggedIn);
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.AccountFound()));
        Assert.Equal("10001", GameServerStandIn.Users[AccountManager.Instance.UserName].m_SocialId);
    }

    [Fact]
    public void CancelledFacebookLoginLinksNothing()
    {
        bool? loggedIn = null;
        FBManager.Instance.Login(ok => loggedIn = ok);
        Assert.False(loggedIn);
        EngineHost.RunFor(0.5f);
        Assert.Empty(GameServerStandIn.Users);
    }

    [Fact]
    public void RequestsRunOneAtATimeInOrderAndAFailureCallsBackNull()
    {
        List<(string cmd, int frame, bool ok)> seen = new List<(string, int, bool)>();
        ServerManager.Instance.Send<ServerDatePayload>(new ServerMessage("clock.get_utc_time"), p => seen.Add(("clock", Time.frameCount, p != null)));
        ServerManager.Instance.Send(new ServerMessage("no.such.command"), p => seen.Add(("bad", Time.frameCount, p != null)));
        ServerManager.Instance.Send<ServerUserDataPayload>(new ServerMessage("user.create"), p => seen.Add(("create", Time.frameCount, p != null)));
        Assert.True(EngineHost.RunUntil(() => seen.Count == 3));
        Assert.Equal(new[] { "clock", "bad", "create" }, seen.ConvertAll(s => s.cmd));
        Assert.Equal(new[] { true, false, true }, seen.ConvertAll(s => s.ok));
        Assert.True(seen[0].frame < seen[1].frame && seen[1].frame < seen[2].frame);
    }

    [Fact]
    public void LevelResultsWaitInTheQueueFileWhileTheServerIsDownThenReachIt()
    {
        string id = SavedUser("g2");
        AccountManager.Instance.Initialize();
        var server = UnityWebRequest.Handlers[ServerManager.SERVER];
        UnityWebRequest.Handlers.Remove(ServerManager.SERVER);
        ServerData.Instance.LevelComplete(new ServerDataLevel(1, 3, 40, 1));
        EngineHost.RunFor(0.5f);
        Assert.Contains("lvl1", File.ReadAllText(Application.persistentDataPath + "/main.dat"));

        UnityWebRequest.Handlers[ServerManager.SERVER] = server;
        EngineHost.Pause(true);
        ServerData.Instance.LevelComplete(new ServerDataLevel(2, 1, 80, 0));
        Assert.Contains("lvl2", File.ReadAllText(Application.persistentDataPath + "/backup.dat"));
        Assert.True(EngineHost.RunUntil(() => GameServerStandIn.Users[id].m_Levels.ContainsKey("lvl2")));
        EngineHost.RunFor(0.5f);
        Assert.Equal(3, (int)GameServerStandIn.Users[id].m_Levels["lvl1"]["stars"]);
        Assert.DoesNotContain("lvl", File.ReadAllText(Application.persistentDataPath + "/main.dat"));
    }

    [Fact]
    public void ServerTimeArrivalResetsTheDailies()
    {
        Player.UserWallet.ClaimDailyAction("DailyLoginReward");
        DailyResetManager reset = DailyResetManager.Instance;
        EngineHost.Focus(true);
        Assert.True(EngineHost.RunUntil(() => Player.UserWallet.GetDailyActionCount("DailyLoginReward") == 0));
        Assert.InRange((reset.CurrentServerTimeInLocal() - DateTime.Now).TotalSeconds, -5, 5);
        Assert.Equal(reset.CurrentServerTimeInLocal().Date.AddDays(1).Ticks, Player.UserWallet.NextResetTime);
    }

    [Fact]
    public void OfflineTheClockRequestFailsQuietlyAndKeepsTheDailies()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Player.UserWallet.ClaimDailyAction("DailyLoginReward");
        DailyResetManager reset = DailyResetManager.Instance;
        EngineHost.Focus(true);
        EngineHost.RunFor(0.5f);
        Assert.Equal(1, Player.UserWallet.GetDailyActionCount("DailyLoginReward"));
        Assert.Equal(TimeSpan.Zero, reset.TimeUntilReset());
        Assert.DoesNotContain(Application.Log, line => line.StartsWith("Exception"));
    }

    [Fact]
    public void GoingToTheBackgroundQueuesTheAwayNotificationOnce()
    {
        NotificationManager.Instance.Init(new Color32(107, 203, 255, 255), 22, 8, 0, "WMC", "WMC Notifications", new CoffeeScheduler());
        EngineHost.Pause(true);
        EngineHost.Pause(true);
        Notification away = Assert.Single(NotificationManager.Instance.Queued);
        Assert.Equal("Away", away.m_Id);
        double tomorrowAt18 = (DateTime.Now.Date.AddDays(1).AddHours(18) - DateTime.Now).TotalSeconds;
        Assert.InRange(away.m_Delay, tomorrowAt18 - 60, tomorrowAt18 + 60);
    }

    [Fact]
    public void InterstitialPlaysAfterAdPlayCountTriggersAndTheAudioComesBack()
    {
        AdManager ads = AdManager.Instance;
        // As StartSceneManager.SetupAds sets it.
        ads.m_AdEndCallback = () =>
        {
            AudioManager.Instance.SetMusicEnabled(Player.CurrentUser.Settings.m_MusicOn);
            AudioManager.Instance.SetSFXEnabled(Player.CurrentUser.Settings.m_FXOn);
        };
        for (int i = 0; i < 3; i++)
            CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(0, ads.InterstitialsShown);

        ads.InitInterstitial();
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(1, ads.InterstitialsShown);
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        EngineHost.Step();
        Assert.Equal(1, ads.InterstitialsShown);
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(2, ads.InterstitialsShown);
        EngineHost.Step();
        Assert.True(ads.HasInterstitial());
    }

    [Fact]
    public void PaidIAPPassesTheReceiptCheckAndAnUnpaidOneFailsAndUnlocks()
    {
        IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());
        int done = 0;
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        EngineHost.RunFor(0.5f);
        Assert.Equal(0, done);

        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        Assert.True(EngineHost.RunUntil(() => done == 1));
        Assert.False(Player.UserWallet.m_BannedUser);
    }

    [Fact]
    public void RefusedReceiptFlagsTheUserAndAFailedCheckDoesNot()
    {
        IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());
        int done = 0;
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        Application.internetReachability = NetworkReachability.NotReachable;
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        EngineHost.RunFor(0.5f);
        Assert.False(Player.UserWallet.m_BannedUser);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        var server = UnityWebRequest.Handlers[ServerManager.SERVER];
        UnityWebRequest.Handlers[ServerManager.SERVER] = r => { r.Form["receipt"] = "{\"Store\":\"forged\"}"; return server(r); };
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        Assert.True(EngineHost.RunUntil(() => Player.UserWallet.m_BannedUser));
        Assert.True(Player.UserWallet.HasKey("levelShifted"));
        Assert.Equal(0, done);
    }
}
