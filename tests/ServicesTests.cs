/*
 * xUnit tests for the game's service layer: account creation and social restore, the one-at-a-time
 * server request queue, offline queueing of level results, the daily clock, background
 * notifications, interstitial ads, cash and real-money purchases with receipt checks, and
 * attribution data. The constructor clears the player, sets the network as reachable and starts
 * GameServerStandIn at the server address, so each test begins online with a fresh server. Tests
 * go offline by setting internetReachability or by removing the server handler. Ask posts form
 * fields straight to the server handler without going through the game, and SavedUser uses it to
 * prepare accounts. EngineHost steps frames and raises focus and pause, so coroutines and
 * lifecycle callbacks run in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Core;
using DarkTonic.MasterAudio;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using TALDAVIO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 5-8, 10, 11, 14, 19, 20 on the server, billing, sign-in, ad, notification and attribution stand-ins.</summary>
public class ServicesTests : GameTest
{
    public ServicesTests()
    {
        // Null player data means no earlier player carries into the test.
        Player.SetPlayerData(null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameServerStandIn.Start(ServerManager.SERVER);
    }

    static JToken Ask(params string[] fields)
    {
        WebRequestInfo info = new WebRequestInfo { Method = "POST", Url = ServerManager.SERVER };
        // Fields come as name/value pairs and need an even count: Ask("cmd", "x", "u", "y") sets
        // Form["cmd"] to x and Form["u"] to y.
        for (int i = 0; i < fields.Length; i += 2)
            info.Form[fields[i]] = fields[i + 1];
        // The handler's reply text is JSON, and only its payload object is returned.
        return JObject.Parse(UnityWebRequest.Handlers[ServerManager.SERVER](info).text)["payload"];
    }

    /// <summary>A user made on another device, with level 3 saved at 2 stars.</summary>
    static string SavedUser(string socialId)
    {
        // Creates a GP user with the given social id; the payload holds the new user id and
        // password.
        JToken user = Ask("cmd", "user.create", "social_platform", "GP", "social_id", socialId, "social_username", "Ann");
        string id = (string)user["userid"], pass = (string)user["pass"];
        // The save is signed with the lowercase hex MD5 of the id followed by the password; for id
        // "u" and pass "p", the hashed text is "up".
        string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(id + pass))).ToLowerInvariant();
        Ask("cmd", "user.save", "u", id, "h", hash, "data", "{\"levels\":{\"lvl3\":{\"level\":3,\"stars\":2,\"ink_pct\":40,\"bonus\":0}}}");
        // The credentials go under the same PlayerPrefs keys that the account test reads back
        // after creation.
        PlayerPrefs.SetString("busername", id);
        PlayerPrefs.SetString("bpassword", pass);
        return id;
    }

    /// <summary>A menu as the UI scene holds it; without an animation it opens and closes at once.</summary>
    static T BuildMenu<T>() where T : GameMenu
    {
        return EngineHost.Build<T>(typeof(T).Name, null, "m_Animation");
    }

    [Fact]
    public void AccountIsCreatedOnTheServerAndKept()
    {
        // Online, Initialize completes over later frames. Once it does, the stored password must
        // match the server's record for the stored user name.
        AccountManager.Instance.Initialize();
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.IsInitialized()));
        Assert.True(AccountManager.Instance.AccountFound());
        Assert.Equal(GameServerStandIn.Users[PlayerPrefs.GetString("busername")].m_Password, PlayerPrefs.GetString("bpassword"));
    }

    [Fact]
    public void LinkedSocialAccountRestoresItsSave()
    {
        string id = SavedUser("g1");
        // Local prefs are wiped after the save, so only the linked social account can lead back to
        // it. The restored user name and the 2 stars on level 3 show that the save came back.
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
        // Offline, Initialize finishes at once without an account. Reachability returning together
        // with a focus gain is what starts account creation.
        Application.internetReachability = NetworkReachability.NotReachable;
        AccountManager.Instance.Initialize();
        Assert.True(AccountManager.Instance.IsInitialized());
        Assert.False(AccountManager.Instance.AccountFound());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineHost.Focus(true);
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.AccountFound()));
    }

    [Fact]
    public void FacebookButtonLinksTheAccountByUserIdAndPaysTheFirstLinkReward()
    {
        MenuFacebook menu = BuildMenu<MenuFacebook>();
        MenuManager.Instance.OpenMenu<MenuFacebook, NullMenuData>(new NullMenuData());
        // The login id set here is what the Facebook login reports. The menu closes at once and
        // pays 500 cash for the first link, and the account created afterwards carries 10001 as
        // its social id.
        FB.LoginUserId = "10001";
        menu.ButtonFacebook();
        Assert.Equal(GameMenu.MenuStateEnum.Closed, menu.MenuState);
        Assert.Equal(500, Player.UserWallet.GetCashAmount());
        Assert.True(EngineHost.RunUntil(() => AccountManager.Instance.AccountFound()));
        Assert.Equal("10001", GameServerStandIn.Users[AccountManager.Instance.UserName].m_SocialId);
    }

    [Fact]
    public void CancelledFacebookLoginShowsTheErrorAndAPaidWalletIsNotPaidAgain()
    {
        MenuFacebook menu = BuildMenu<MenuFacebook>();
        MenuOkayPopup popup = BuildMenu<MenuOkayPopup>();
        // The first-time key is set beforehand, so this wallet counts as already rewarded.
        Player.UserWallet.AddKey(MenuFacebook.s_FirstTimeProperty);
        MenuManager.Instance.OpenMenu<MenuFacebook, NullMenuData>(new NullMenuData());
        // No login id is set, so the login is cancelled: the popup opens with the generic error
        // header and no server user is created.
        menu.ButtonFacebook();
        Assert.Equal("GenErrorHeader", popup.MenuData.m_Header);
        EngineHost.RunFor(0.5f);
        Assert.Empty(GameServerStandIn.Users);

        // A later successful link pays nothing, because the key is already set.
        FB.LoginUserId = "10001";
        menu.ButtonFacebook();
        Assert.Equal(0, Player.UserWallet.GetCashAmount());
    }

    [Fact]
    public void RequestsRunOneAtATimeInOrderAndAFailureCallsBackNull()
    {
        List<(string cmd, int frame, bool ok)> seen = new List<(string, int, bool)>();
        // Each callback records its command, the frame it ran on, and whether a payload came back.
        ServerManager.Instance.Send<ServerDatePayload>(new ServerMessage("clock.get_utc_time"), p => seen.Add(("clock", Time.frameCount, p != null)));
        // An unknown command fails, so its callback receives null.
        ServerManager.Instance.Send(new ServerMessage("no.such.command"), p => seen.Add(("bad", Time.frameCount, p != null)));
        ServerManager.Instance.Send<ServerUserDataPayload>(new ServerMessage("user.create"), p => seen.Add(("create", Time.frameCount, p != null)));
        Assert.True(EngineHost.RunUntil(() => seen.Count == 3));
        Assert.Equal(new[] { "clock", "bad", "create" }, seen.ConvertAll(s => s.cmd));
        Assert.Equal(new[] { true, false, true }, seen.ConvertAll(s => s.ok));
        // Strictly increasing frames show that each request waits for the one before it to finish.
        Assert.True(seen[0].frame < seen[1].frame && seen[1].frame < seen[2].frame);
    }

    [Fact]
    public void LevelResultsWaitInTheQueueFileWhileTheServerIsDownThenReachIt()
    {
        string id = SavedUser("g2");
        AccountManager.Instance.Initialize();
        var server = UnityWebRequest.Handlers[ServerManager.SERVER];
        // With the handler removed, server requests fail, so the level 1 result is kept in
        // main.dat.
        UnityWebRequest.Handlers.Remove(ServerManager.SERVER);
        ServerData.Instance.LevelComplete(new ServerDataLevel(1, 3, 40, 1));
        EngineHost.RunFor(0.5f);
        Assert.Contains("lvl1", File.ReadAllText(Application.persistentDataPath + "/main.dat"));

        // With the handler back, the game is paused and then level 2 is completed, which writes to
        // backup.dat. Once the server has lvl2, lvl1 also arrives with its 3 stars, and main.dat
        // no longer names any level.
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
    public void WalletChangeReachesTheServerWhenTheGameGoesToTheBackground()
    {
        string id = SavedUser("g3");
        AccountManager.Instance.Initialize();
        // The game saves, and so queues the wallet, when it goes to the background.
        GameStateManager game = GameStateManager.Instance;
        EngineHost.RunFor(0.5f);
        Player.UserWallet.AddItemToInventory(PlayerWallet.CASHITEMID, 250);
        // Pausing is the background event; afterwards the server wallet shows 250 under
        // items.Cash.
        EngineHost.Pause(true);
        Assert.True(EngineHost.RunUntil(() => GameServerStandIn.Users[id].m_Wallet != null));
        Assert.Equal(250, (int)GameServerStandIn.Users[id].m_Wallet["items"]["Cash"]);
    }

    [Fact]
    public void ServerTimeArrivalResetsTheDailiesOncePerDay()
    {
        // A claim is made before the focus gain. The first clock answer resets the count to 0 and
        // sets the next reset to the start of the following local day, stored as ticks.
        Player.UserWallet.ClaimDailyAction("DailyLoginReward");
        DailyResetManager reset = DailyResetManager.Instance;
        EngineHost.Focus(true);
        Assert.True(EngineHost.RunUntil(() => Player.UserWallet.GetDailyActionCount("DailyLoginReward") == 0));
        Assert.InRange((reset.CurrentServerTimeInLocal() - DateTime.Now).TotalSeconds, -5, 5);
        Assert.Equal(reset.CurrentServerTimeInLocal().Date.AddDays(1).Ticks, Player.UserWallet.NextResetTime);

        // Before the next midnight, the next arrival leaves today's claims.
        Player.UserWallet.ClaimDailyAction("DailyLoginReward");
        // This second clock answer comes before the stored reset time, so today's claim stays at
        // 1.
        EngineHost.Focus(true);
        EngineHost.RunFor(0.5f);
        Assert.Equal(1, Player.UserWallet.GetDailyActionCount("DailyLoginReward"));
    }

    [Fact]
    public void OfflineTheClockRequestFailsQuietlyAndKeepsTheDailies()
    {
        // Offline, the clock request fails: the claim stays, TimeUntilReset reports zero, and no
        // exception line is logged.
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
    public void GoingToTheBackgroundQueuesTheAwayDailyAndTimeChestNotificationsOnce()
    {
        NotificationManager.Instance.Init(new Color32(107, 203, 255, 255), 22, 8, 0, "WMC", "WMC Notifications", new CoffeeScheduler());
        DailyResetManager reset = DailyResetManager.Instance;
        EngineHost.Focus(true);
        // Waits for the clock answer, shown by TimeUntilReset rising above zero, before the rest
        // of the test runs.
        Assert.True(EngineHost.RunUntil(() => reset.TimeUntilReset() > TimeSpan.Zero));
        // Completing the daily reward's minimum level and adding a time chest give the daily and
        // chest reminders something to remind about.
        Player.CurrentUser.MarkLevelComplete((int)FloatPropertyDB.GetFloat("DailyRewardMinLevel"), new LevelResults { m_Stars = 1 });
        Player.UserWallet.AddChest(ChestDataDB.Get("TimeChest"));
        EngineHost.Pause(true);
        // A second pause still leaves exactly three queued notifications, so a repeated background
        // event adds no duplicates.
        EngineHost.Pause(true);
        Assert.Equal(3, NotificationManager.Instance.Queued.Count);
        Notification away = NotificationManager.Instance.Queued[0], daily = NotificationManager.Instance.Queued[1], chest = NotificationManager.Instance.Queued[2];
        Assert.Equal(new[] { "Away", "Daily", "CityCrate" }, new[] { away.m_Id, daily.m_Id, chest.m_Id });
        // The away reminder's delay is the number of seconds until 18:00 tomorrow, local time,
        // allowing a minute either way.
        double tomorrowAt18 = (DateTime.Now.Date.AddDays(1).AddHours(18) - DateTime.Now).TotalSeconds;
        Assert.InRange(away.m_Delay, tomorrowAt18 - 60, tomorrowAt18 + 60);
        // The chest reminder comes when its 4 hours are up, not at once.
        Assert.InRange(chest.m_Delay, 4 * 3600 - 60, 4 * 3600);
        // The chest reminder's header names the chest type.
        Assert.Equal("Your Time chest is ready!", chest.m_Header);
    }

    [Fact]
    public void InterstitialPlaysMutedAfterAdPlayCountTriggersTheAudioComesBackAndNoneWithNoAds()
    {
        AdManager ads = AdManager.Instance;
        // As StartSceneManager.SetupAds sets it.
        ads.m_AdEndCallback = () =>
        {
            // Restores music and effects from the player's settings, which brings the mixer
            // volumes back to 0.
            AudioManager.Instance.SetMusicEnabled(Player.CurrentUser.Settings.m_MusicOn);
            AudioManager.Instance.SetSFXEnabled(Player.CurrentUser.Settings.m_FXOn);
        };
        AudioManager audio = AudioManager.Instance;
        // Volumes are read from the audio mixer behind the first MasterAudio bus.
        UnityEngine.Audio.AudioMixer mixer = MasterAudio.GroupBuses[0].mixerChannel.audioMixer;
        // With no ad loaded, triggers build up (from whatever an earlier test left) and nothing plays.
        for (int i = 0; i < 3; i++)
            CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(0, ads.InterstitialsShown);

        // Once an interstitial is loaded, the next call plays it and music drops to -100 while it
        // shows.
        ads.InitInterstitial();
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(1, ads.InterstitialsShown);
        Assert.True(mixer.GetFloat("MusicVolume", out float music) && music == -100);
        // The next two calls play nothing. After one frame step, music and effects are both back
        // at 0.
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        EngineHost.Step();
        Assert.Equal(1, ads.InterstitialsShown);
        Assert.True(mixer.GetFloat("MusicVolume", out music) && music == 0);
        Assert.True(mixer.GetFloat("SfxVolume", out float sfx) && sfx == 0);
        // Here, plays come on the first and fourth calls after loading.
        CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(2, ads.InterstitialsShown);
        EngineHost.Step();

        // With the no-ads item, three more calls play nothing and the loaded ad stays unused.
        Player.UserWallet.AddItemToInventory(PlayerWallet.NOADSID, 1);
        for (int i = 0; i < 3; i++)
            CoffeeAdManager.WatchInterstitialAd("World_Cafe");
        Assert.Equal(2, ads.InterstitialsShown);
        Assert.True(ads.HasInterstitial());
    }

    [Fact]
    public void CashPurchaseRunsItsCallbackOnlyOnceTheConfirmationIsPressed()
    {
        MenuPurchaseConfirmation menu = BuildMenu<MenuPurchaseConfirmation>();
        // The prefab's cost text carries a Shadow.
        foreach (Text text in menu.GetComponentsInChildren<Text>(true))
            text.gameObject.AddComponent<Shadow>();
        // 300 cash covers Hint_3. With the flag false, PurchaseItem opens the confirmation and
        // holds the callback until ClickBuy is pressed, which also closes the menu.
        Player.UserWallet.AddItemToInventory(PlayerWallet.CASHITEMID, 300);
        int done = 0;
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("Hint_3"), () => done++, false, "store");
        Assert.Equal(GameMenu.MenuStateEnum.Open, menu.MenuState);
        Assert.Equal(0, done);
        menu.ClickBuy();
        Assert.Equal(1, done);
        Assert.Equal(GameMenu.MenuStateEnum.Closed, menu.MenuState);
    }

    [Fact]
    public void PaidIAPPassesTheReceiptCheckAndAnUnpaidOneFailsAndUnlocks()
    {
        // Not yet marked paid: after half a second of frames, the callback has not run.
        IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());
        int done = 0;
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        EngineHost.RunFor(0.5f);
        Assert.Equal(0, done);

        // Once marked paid, the second purchase passes the receipt check, runs the callback once
        // and leaves the user unflagged.
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        Assert.True(EngineHost.RunUntil(() => done == 1));
        Assert.False(Player.UserWallet.m_BannedUser);
    }

    [Fact]
    public void RefusedReceiptFlagsTheUserAndShowsThePopupAndAFailedCheckDoesNot()
    {
        MenuOkayPopup popup = BuildMenu<MenuOkayPopup>();
        IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());
        int done = 0;
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        // Paid but offline: the receipt check cannot reach the server, so the user is not flagged
        // and no popup opens.
        Application.internetReachability = NetworkReachability.NotReachable;
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        EngineHost.RunFor(0.5f);
        Assert.False(Player.UserWallet.m_BannedUser);
        Assert.Equal(GameMenu.MenuStateEnum.Closed, popup.MenuState);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        var server = UnityWebRequest.Handlers[ServerManager.SERVER];
        // The wrapped handler overwrites the receipt field before passing the request on, so the
        // server refuses it. The user is flagged, the levelShifted key is set, the PurchaseError
        // popup opens, and the callback has not run.
        UnityWebRequest.Handlers[ServerManager.SERVER] = r => { r.Form["receipt"] = "{\"Store\":\"forged\"}"; return server(r); };
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        PurchaseManager.Instance.PurchaseItem(StoreDataDB.ByID("NoAds"), () => done++, true, "store");
        Assert.True(EngineHost.RunUntil(() => Player.UserWallet.m_BannedUser));
        Assert.True(Player.UserWallet.HasKey("levelShifted"));
        Assert.Equal("PurchaseError", popup.MenuData.m_Header);
        Assert.Equal(GameMenu.MenuStateEnum.Open, popup.MenuState);
        Assert.Equal(0, done);
    }

    [Fact]
    public void AttributionKeepsTheConversionData()
    {
        // Conversion data is set as JSON before the manager instance is read, and its media_source
        // and campaign fields end up in conversionData.
        AppsFlyer.ConversionData = "{\"af_status\":\"Non-organic\",\"media_source\":\"ads_net\",\"campaign\":\"spring\"}";
        AppsFlyerManager manager = AppsFlyerManager.Instance;
        Assert.Equal("ads_net", manager.conversionData.media_source);
        Assert.Equal("spring", manager.conversionData.campaign);
    }

    [Fact]
    public void UnreadableConversionDataLeavesNone()
    {
        // Text that is not JSON leaves conversionData null, and reading the instance throws
        // nothing.
        AppsFlyer.ConversionData = "not json";
        Assert.Null(AppsFlyerManager.Instance.conversionData);
    }
}
