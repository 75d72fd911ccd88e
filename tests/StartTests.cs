/*
 * Runs the game's boot and scene flow through EngineHost, then checks the results in the scene
 * state, PlayerPrefs, the application log and the screen. The constructor gives each test a fresh
 * PlayerSaveData. The online tests call GoOnline so the boot's network requests get answers, build
 * a StartSceneManager, and step frames until the velcro scene is active. The helpers build the
 * LoadingManager's screens and read private fields by reflection, so the tests depend on the names
 * m_LoadingScreens and m_LoadFill.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TALDAVIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The boot scene, the scene flow between levels and menus, the loading screens and the debug overlays.</summary>
public class StartTests : GameTest
{
    /// <summary>
    /// Booted compares this path with the active scene's path, so the boot counts as finished only
    /// once this exact scene is active.
    /// </summary>
    const string VELCRO = "Scenes/velcroScene";

    public StartTests()
    {
        // The cached save is static: each test starts from a new player.
        Player.SetPlayerData(new PlayerSaveData());
    }

    /// <summary>
    /// Marks the network reachable and starts the game server, country lookup and endpoint handlers
    /// before any boot. The country code chosen here decides whether the GDPR gate appears, as the
    /// DE test shows.
    /// </summary>
    static void GoOnline(string country)
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The game server and the endpoint handler get the same ServerManager.SERVER address, so
        // the endpoint file the boot receives names the server this test started.
        GameServerStandIn.Start(ServerManager.SERVER);
        GeoLookupStandIn.Start(country);
        EndpointStandIn.Start(ServerManager.SERVER);
    }

    static bool Booted()
    {
        return SceneManager.GetActiveScene().path == VELCRO;
    }

    static bool Loaded(string scene)
    {
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

    /// <summary>The loading screens that the scene holds under its LoadingManager, in the designer's list.</summary>
    static LoadingItem[] BuildLoadingScreens(params string[] names)
    {
        LoadingManager manager = EngineHost.Build<LoadingManager>("LoadingManager");
        // Each screen's m_ScreenName is set to its own name, which is the name SetLoadActive picks
        // screens by.
        List<LoadingItem> screens = names.Select(n => EngineHost.Build<LoadingItem>(n, item => item.m_ScreenName = n, "m_InAnim", "m_OutAnim")).ToList();
        screens.ForEach(s => s.transform.SetParent(manager.transform, false));
        // The list is written straight into the manager's private field in the order of the names
        // given. The index-based checks in LoadingScreens rely on that order.
        typeof(LoadingManager).GetField("m_LoadingScreens", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, screens);
        return screens.ToArray();
    }

    static Image Fill(LoadingItem screen)
    {
        // Reads the private m_LoadFill image so a test can watch the bar's fillAmount from
        // outside.
        return (Image)typeof(LoadingItem).GetField("m_LoadFill", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
    }

    [Fact]
    public void Boot_RunsToTheVelcroSceneWithAccountAnalyticsAndPurchases()
    {
        GoOnline("CA");
        // Building the StartSceneManager is what starts the boot; everything after it is driven by
        // stepping.
        EngineHost.Build<StartSceneManager>("StartSceneManager");

        // RunUntil gives the boot at most 600 steps to reach the velcro scene; it returns false if
        // it runs out.
        Assert.True(EngineHost.RunUntil(Booted, 600));
        Assert.True(AccountManager.Instance.AccountFound());
        // The account is checked on both sides: its user name is stored in PlayerPrefs under
        // busername and is registered with the game server.
        Assert.Equal(AccountManager.Instance.UserName, PlayerPrefs.GetString("busername"));
        Assert.True(GameServerStandIn.Users.ContainsKey(AccountManager.Instance.UserName));
        Assert.NotNull(Object.FindObjectOfType<I2.Loc.LanguageSource>());
        Assert.Equal("WMC", NotificationManager.Instance.ChannelId);

        // Analytics starts a few frames on: the install is recorded with the lifetime stats.
        Assert.True(EngineHost.RunUntil(() => PlayerPrefs.HasKey("ANALYTICS"), 60));

        // The product list reached billing: a paid product of the list can be bought.
        string receipt = null;
        // MarkPaid lets this product's purchase succeed. Without it, an IAP gives nothing, as
        // Job78 in the store tests shows.
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        IAPPurchaseManager.Instance.PurchaseProduct("com.example.coffee.noads", r => receipt = r, null);
        // receipt stays null unless the purchase callback runs, so this passes only if the
        // purchase really went through.
        Assert.True(IAPPurchaseManager.Issued(receipt));
    }

    [Fact]
    public void Boot_AsksTheServerClockSoADueDailyResetNeedsNoFocus()
    {
        GoOnline("CA");
        // Claiming the login reward before boot leaves a count that only a daily reset run during
        // the boot can bring back to 0.
        Player.UserWallet.ClaimDailyAction("DailyLoginReward");
        EngineHost.Build<StartSceneManager>("StartSceneManager");

        Assert.True(EngineHost.RunUntil(() => Player.UserWallet.GetDailyActionCount("DailyLoginReward") == 0, 600));
        // A positive time until the next reset shows that a new reset was scheduled after the one
        // that ran.
        Assert.True(DailyResetManager.Instance.TimeUntilReset() > System.TimeSpan.Zero);
    }

    [Fact]
    public void EndpointCheck_FetchesThisBuildsEndpointFile()
    {
        GoOnline("CA");
        EngineHost.Build<StartSceneManager>("StartSceneManager");

        Assert.True(EngineHost.RunUntil(Booted, 600));
        // These log checks are exact strings. A change to the boot's log wording, or to the
        // build's endpoint path, breaks them.
        Assert.Contains("Log: full url: http://cdn-endpoints.example/coffee/v1/dev_debug/endpoint.json", Application.Log);
        Assert.Contains(Application.Log, l => l.StartsWith("Log: Received: {\"server\":\"" + ServerManager.SERVER));
        // The received file did not demand a newer build, so the boot went on to the velcro scene.
        Assert.Contains("Log: update required: False", Application.Log);
    }

    [Fact]
    public void EndpointCheck_AMissingEndpointFileDoesNotStopTheBoot()
    {
        GoOnline("CA");
        // Every request to the endpoint host gets a 404 with an HTML body, so there is no JSON to
        // parse. The boot must still finish and must log no exception.
        UnityEngine.Networking.UnityWebRequest.Handlers["cdn-endpoints.example"] = request => (404, "<html>Not Found</html>");
        EngineHost.Build<StartSceneManager>("StartSceneManager");

        Assert.True(EngineHost.RunUntil(Booted, 600));
        Assert.DoesNotContain(Application.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void GDPRGate_InAGDPRCountryTheBootWaitsForAcceptance()
    {
        GoOnline("DE");
        // The GDPR menu is built before the boot so the boot has a menu to open.
        GDPRMenu gdpr = EngineHost.Build<GDPRMenu>("GDPR", null, "m_Animation");
        EngineHost.Build<StartSceneManager>("StartSceneManager");

        Assert.True(EngineHost.RunUntil(() => gdpr.MenuState == GameMenu.MenuStateEnum.Open, 600));
        // Two more seconds with the menu open show the boot is waiting, not just slow. The scene
        // has not changed, no acceptance is stored and no account exists on the server.
        EngineHost.RunFor(2f);
        Assert.False(Booted());
        Assert.False(PlayerPrefs.HasKey("acceptedGDPR"));
        Assert.Empty(GameServerStandIn.Users);

        gdpr.ButtonAccept();
        // One step lets the close take effect; this menu was built without an animation, so it
        // closes at once.
        EngineHost.Step();
        Assert.Equal(GameMenu.MenuStateEnum.Closed, gdpr.MenuState);
        Assert.True(EngineHost.RunUntil(Booted, 600));
        Assert.Equal("TRUE", PlayerPrefs.GetString("acceptedGDPR"));
    }

    [Fact]
    public void Quality_PicksFromThePixelCountAndCapsTheResolution()
    {
        // A 1440x2960 screen rates Medium. Both sides are scaled by 0.75 to give 1080x2220, and
        // the frame rate is capped at 30.
        Screen.SetResolution(1440, 2960, true);
        QualityManager.Apply();
        Assert.Equal(QualityManager.QualitySetting.Medium, QualityManager.Setting);
        Assert.Equal((1080, 2220), (Screen.width, Screen.height));
        Assert.Equal(30, Application.targetFrameRate);

        // A 720x1280 screen rates Low, quality level 1, and its resolution is left unscaled.
        Screen.SetResolution(720, 1280, true);
        QualityManager.Apply();
        Assert.Equal(QualityManager.QualitySetting.Low, QualityManager.Setting);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
    }

    [Fact]
    public void SceneFlow_ChangeLevelLoadsTheLevelBehindTheLoadingBar()
    {
        LoadingItem screen = BuildLoadingScreens("Default")[0];
        GameStateManager game = GameStateManager.Instance;
        // The stars from these two levels, 4 in all, are the progress that both ChangeLevel calls
        // are judged against.
        Player.CurrentUser.MarkLevelComplete(1, new LevelResults { m_Stars = 3 });
        Player.CurrentUser.MarkLevelComplete(2, new LevelResults { m_Stars = 1 });

        game.ChangeLevel(3);
        // Samples the fill on every step until the screen turns off, so bar holds the whole course
        // of the load.
        List<float> bar = new List<float>();
        Assert.True(EngineHost.RunUntil(() =>
        {
            bar.Add(Fill(screen).fillAmount);
            return !screen.gameObject.activeSelf;
        }, 100));
        // Three scenes are loaded side by side, with Scenes/Empty staying the active one while
        // LevelUI and Level_3 load next to it.
        Assert.True(Loaded("Scenes/Empty") && Loaded("LevelUI") && Loaded("Level_3"));
        Assert.Equal(SceneManager.GetSceneByName("Scenes/Empty"), SceneManager.GetActiveScene());
        // The samples include exactly 0.3 and end at 1, so the bar passes an intermediate step and
        // is full before the screen hides.
        Assert.Contains(0.3f, bar);
        Assert.Equal(1f, bar.Last());
        Assert.Equal(3, game.CurrentLevelData.LevelIndex);
        Assert.Equal(2, game.GetLowestLevel());

        // Level_7 needs more stars than the player has: back to the title.
        game.ChangeLevel(7);
        // A refused level loads the main menu and its MenuUI instead, and Level_7 itself is never
        // loaded.
        Assert.True(EngineHost.RunUntil(() => Loaded("Scenes/MainMenu"), 100));
        Assert.True(Loaded("MenuUI"));
        Assert.False(Loaded("Level_7"));
    }

    [Fact]
    public void LoadingScreens_TheNamedScreenShowsAndTheOthersTurnOff()
    {
        // Index 0 is Default, 1 is Reload and 2 is Splash; the assertions below index by this
        // order.
        LoadingItem[] screens = BuildLoadingScreens("Default", "Reload", "Splash");
        LoadingManager loading = LoadingManager.Instance;

        loading.SetLoadActive(true, "Reload");
        loading.SetLoadPercent(0.4f);
        Assert.Equal(new[] { false, true, false }, screens.Select(s => s.gameObject.activeSelf));
        Assert.Equal(0.4f, Fill(screens[1]).fillAmount);
        // Loading() reports true while a screen is being shown.
        Assert.True(loading.Loading());

        // Hiding ignores the name and hides the screen that is on.
        loading.SetLoadActive(false, "Default");
        Assert.False(screens[1].gameObject.activeSelf);
        Assert.False(loading.LoadOpen());

        // Shown again while its out animation still plays, a screen stays on.
        UI.UIBaseAnimationHandler fade = new GameObject("Fade").AddComponent<UI.UIBaseAnimationHandler>();
        fade.transform.SetParent(screens[2].transform, false);
        Set(screens[2], "m_OutAnim", fade);
        // The second show lands while the hide's out animation is still playing. Half a second
        // later the screen must still be active, so the pending hide must not switch it off.
        loading.SetLoadActive(true, "Splash");
        loading.SetLoadActive(false, "Splash");
        loading.SetLoadActive(true, "Splash");
        EngineHost.RunFor(0.5f);
        Assert.True(screens[2].gameObject.activeSelf);
    }

    [Fact]
    public void MainMenuEntry_OpensMenuMainFromTheUISceneMenus()
    {
        // Online with the daily-reward level played, the daily login is due.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Completes the level named by DailyRewardMinLevel, so the daily reward's level
        // requirement is met.
        Player.CurrentUser.MarkLevelComplete((int)FloatPropertyDB.GetFloat("DailyRewardMinLevel"), new LevelResults { m_Stars = 1 });
        MenuMain main = null;
        MenuDailyLogin daily = null;
        // MenuMain and MenuDailyLogin are built as children of the MenuUI loader, the way the UI
        // scene holds them.
        EngineHost.Build<MenuLoader>("MenuUI", loader =>
        {
            main = EngineHost.Build<MenuMain>("MenuMain", null, "m_Animation");
            main.transform.SetParent(loader.transform, false);
            daily = EngineHost.Build<MenuDailyLogin>("MenuDailyLogin", null, "m_Animation");
            daily.transform.SetParent(loader.transform, false);
        });
        EngineHost.Build<MainMenu>("MainMenu");

        // Both steps are needed before the two menu states below hold.
        EngineHost.Step();
        EngineHost.Step();
        // The title opened, then the daily login popup over it.
        Assert.Equal(GameMenu.MenuStateEnum.Background, main.MenuState);
        Assert.Equal(GameMenu.MenuStateEnum.Open, daily.MenuState);
    }

    [Fact]
    public void DebugOverlays_ShowTheFirstErrorAndTheFrameRate()
    {
        DebugLogPopup popup = EngineHost.Build<DebugLogPopup>("DebugLogPopup");
        FPSCounter fps = EngineHost.Build<FPSCounter>("FPSCounter");
        // One second of steps gives the FPS counter frames to measure; the error window starts
        // hidden.
        EngineHost.RunFor(1f);
        GameObject window = popup.transform.Find("m_Window").gameObject;
        Assert.False(window.activeSelf);

        // Two errors are logged, but the title keeps the first, so a later error does not replace
        // the one on show.
        Debug.LogError("first fault");
        Debug.LogError("second fault");
        Assert.True(window.activeSelf);
        Assert.Equal("first fault", popup.transform.Find("m_Title").GetComponent<Text>().text);

        // Escape closes the error window on the next step.
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(window.activeSelf);

        // At 60 frames per second the text reads 60 FPS, with 60,60 in parentheses, in green. The
        // second text holds the screen size, then the quality setting and a flag.
        Assert.Equal("60 FPS (60,60)", fps.m_FPSText.text);
        Assert.Equal(Color.green, fps.m_FPSText.color);
        Assert.Equal("1080x1920\nMedium True", fps.m_OtherText.text);
    }
}
