/*
 * Tests the game's menus through MenuManager. Each test builds the menu components it needs with
 * Build or LevelSelect, opens one with Menus.OpenMenu and a data object, then calls the button
 * handlers directly. Results are read back from the placeholder children by field name through
 * Part, Text and Key. Player progress is seeded first with Won or through the wallet. Scene
 * changes are checked by polling with Loaded, and ServerClock sets the server's time for the chest
 * test.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus as the UI scene holds them (one object per menu, its references filled with
/// placeholders named after the fields), opened through MenuManager; buttons run their handlers.
/// </summary>
public class MenusTests : GameTest
{
    /// <summary>
    /// xUnit creates a new instance for every test, so this constructor runs before each one and
    /// resets the player's data.
    /// </summary>
    public MenusTests()
    {
        Player.SetPlayerData(null);
    }

    /// <summary>
    /// Shortcut to the MenuManager singleton that every test opens and closes menus through.
    /// </summary>
    internal static MenuManager Menus
    {
        get { return MenuManager.Instance; }
    }

    /// <summary>Without an animation a menu opens and closes at once.</summary>
    internal static T Build<T>(Action<T> configure = null) where T : Component
    {
        // The component is named after its type, and the field name is passed on as the third
        // argument to EngineHost.Build.
        return EngineHost.Build<T>(typeof(T).Name, configure, "m_Animation");
    }

    /// <summary>
    /// Looks up the direct child named exactly like the field. If there is no such child, Find
    /// returns null and reading gameObject throws, so a misspelt field fails the test at once.
    /// </summary>
    internal static GameObject Part(Component c, string field)
    {
        return c.transform.Find(field).gameObject;
    }

    /// <summary>
    /// Makes a new, empty child of the given name. Passing false to SetParent keeps the child's
    /// local transform at identity instead of keeping its world position.
    /// </summary>
    internal static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Assumes the placeholder carries a UI Text component.
    /// </summary>
    internal static string Text(Component c, string field)
    {
        return Part(c, field).GetComponent<Text>().text;
    }

    internal static bool Loaded(string scene)
    {
        // Polls the scene manager through RunUntil with a limit of 600 and returns RunUntil's
        // result, so a scene that never loads makes the assertion fail instead of hanging.
        return EngineHost.RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded, 600);
    }

    static void Won(int level, int stars)
    {
        // The bonus flag is set only above three stars. Won(4, 4) records a bonus and Won(1, 3)
        // does not.
        Player.CurrentUser.MarkLevelComplete(level, new LevelResults { m_Stars = stars, m_Bonus = stars > 3 });
    }

    /// <summary>The level select with its scene tile template: four star images.</summary>
    static MenuLevelSelect LevelSelect()
    {
        // The tile gets four Image children, Star0 to Star3, as its m_Stars array, and the menu
        // then uses this tile as its item prefab.
        LevelSelectMenuItem tile = EngineHost.Build<LevelSelectMenuItem>("Tile", t => Set(t, "m_Stars",
            Enumerable.Range(0, 4).Select(i => Child<Image>(t, "Star" + i)).ToArray()));
        return Build<MenuLevelSelect>(m => Set(m, "m_ItemPrefab", tile));
    }

    static LevelSelectMenuItem[] Tiles(MenuLevelSelect menu)
    {
        // GetComponentsInChildren returns the tiles in hierarchy order, which is the order the
        // assertions on "4", "5" and "6" rely on.
        return Part(menu, "m_ScrollContainer").GetComponentsInChildren<LevelSelectMenuItem>();
    }

    static string Key(Component tile, string colorer)
    {
        // Reads m_ColorKey from the SpriteColorer stored in the tile's field named by colorer.
        return Get<string>(Get<SpriteColorer>(tile, colorer), "m_ColorKey");
    }

    [Fact]
    public void Job55_LanguageButtonsShowTheSettingAndAChoiceIsStoredThenTheBootReloads()
    {
        // Each language button is parented under the menu so that opening the menu reaches it.
        MenuLanguages menu = Build<MenuLanguages>();
        LanguageMenuButton[] buttons = new[] { "En", "Fr" }.Select(l => EngineHost.Build<LanguageMenuButton>(l, b => Set(b, "m_Language", l))).ToArray();
        foreach (LanguageMenuButton button in buttons)
        {
            button.transform.SetParent(menu.transform, false);
        }
        Menus.OpenMenu<MenuLanguages, LanguagesMenuData>(new LanguagesMenuData());
        // One step lets the buttons pick up the current setting. With the default data the En
        // colorer holds ButtonYellow and the Fr colorer holds HeaderBlue.
        EngineHost.Step();
        Assert.Equal("ButtonYellow", Key(buttons[0], "m_Colorer"));
        Assert.Equal("HeaderBlue", Key(buttons[1], "m_Colorer"));

        // Clicking Fr must store the language, switch localization, so "Pause_Level" comes out as
        // "Niveau 1", and reload the boot scene.
        buttons[1].ClickButton();
        Assert.Equal("Fr", Player.CurrentUser.Settings.m_Language);
        Assert.Equal("Niveau 1", LocUtil.Localize("Pause_Level", "1"));
        Assert.True(Loaded("Scenes/velcroScene"));
    }

    [Fact]
    public void Job56_LevelSelectShowsStarsLocksAndTheOneTimeUnlockAndAnOpenTileStartsItsLevel()
    {
        // Five stars in all, 3 + 2, one short of the diner's six.
        Won(1, 3);
        Won(2, 2);
        MenuLevelSelect menu = LevelSelect();
        Menus.OpenMenu<MenuLevelSelect, LevelSelectData>(new LevelSelectData { m_WorldID = 2 });
        // The diner needs 6 stars: its header and tiles are locked and a click does nothing.
        Assert.Equal("Collect 6 stars to unlock", Text(menu, "m_LockedText"));
        // The star counter stays hidden while the world is locked.
        Assert.False(Part(menu, "m_StarContainer").activeSelf);
        LevelSelectMenuItem[] tiles = Tiles(menu);
        Assert.Equal(new[] { "4", "5", "6" }, tiles.Select(t => Text(t, "m_Lable")));
        Assert.All(tiles, t => Assert.True(Part(t, "m_LockObject").activeSelf));
        // The first star image of a locked tile is tinted LockedGrey.
        Assert.Equal(ColorManager.GetColor("LockedGrey"), Get<Image[]>(tiles[0], "m_Stars")[0].color);
        // The globe is picked as the single Globe with no parent.
        Globe globe = UnityEngine.Object.FindObjectsOfType<Globe>().Single(g => g.transform.parent == null);
        Assert.Equal(Quaternion.Euler(0f, 120f, 0f), globe.transform.localRotation);
        tiles[0].LevelSelected();
        Assert.Equal(GameMenu.MenuStateEnum.Open, menu.MenuState);

        // Four stars on level 4 take the total to 3 + 2 + 4 = 9, enough for the diner, and give
        // level 4 a star so level 5 can open.
        Won(4, 4);
        menu.PreviousWorld();
        Assert.Equal("CAFE", Text(menu, "m_LocationName"));
        // PreviousWorld and then NextWorld refresh the diner page with the new results.
        menu.NextWorld();
        Assert.True(Part(menu, "m_StarContainer").activeSelf);
        // 04 is the four stars won on level 4. The 12 matches three tiles with four star images
        // each.
        Assert.Equal("04/12", Text(menu, "m_StarCount"));
        // A four-star result gives the border colorer the 4StarGold key and lights all four star
        // images.
        Assert.Equal("4StarGold", Key(tiles[0], "m_BorderColorer"));
        Assert.Equal(4, Get<Image[]>(tiles[0], "m_Stars").Count(s => s.color == ColorManager.GetColor("StarActive")));
        // Level 5 needs a star on level 4: it unlocks once, with its effect.
        Assert.False(Part(tiles[1], "m_LockObject").activeSelf);
        // The unlock is recorded in PlayerPrefs so that it plays only once.
        Assert.Equal(1, PlayerPrefs.GetInt("Level_5_Unlocked"));
        ParticleSystem fx = Get<ParticleSystem>(tiles[1], "m_UnlockFX");
        Assert.True(fx.isPlaying);
        // Simulating one second moves the effect on, and leaving and re-entering the world must
        // not start it again because the PlayerPrefs key is already set.
        fx.Simulate(1f);
        menu.PreviousWorld();
        menu.NextWorld();
        Assert.False(fx.isPlaying);
        // The globe turns back to the diner over the next frames.
        Assert.Equal(3, Get<Animator>(globe, "m_Animator").TriggerCounts["EnterDiner"]);
        EngineHost.RunFor(1f);
        Assert.Equal(Quaternion.Euler(0f, 120f, 0f), globe.transform.localRotation);

        // Selecting an open tile closes the menu and loads that level's scene.
        tiles[1].LevelSelected();
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(Loaded("Level_5"));
    }

    [Fact]
    public void Job57_WorldListShowsEachWorldAndOpensItsLevelSelect()
    {
        // Three stars: enough for the cafe but not the diner, so only the second world item shows
        // its lock.
        Won(1, 3);
        MenuWorldSelect worlds = Build<MenuWorldSelect>();
        MenuLevelSelect levels = LevelSelect();
        Menus.OpenMenu<MenuWorldSelect, WorldSelectData>(new WorldSelectData());
        WorldSelectMenuItem[] items = Part(worlds, "m_ScrollRect").GetComponentsInChildren<WorldSelectMenuItem>();
        Assert.Equal(new[] { "CAFE", "DINER" }, items.Select(i => Text(i, "m_Name")));
        Assert.Equal(new[] { false, true }, items.Select(i => Part(i, "m_LockObject").activeSelf));

        // Choosing the diner opens the level select on that world. Going back reopens the world
        // list with its two items rebuilt, not duplicated.
        items[1].WorldSelected();
        Assert.Equal(GameMenu.MenuStateEnum.Open, levels.MenuState);
        Assert.Equal("DINER", Text(levels, "m_LocationName"));
        levels.ButtonBack();
        Assert.Equal(GameMenu.MenuStateEnum.Open, worlds.MenuState);
        Assert.Equal(2, Part(worlds, "m_ScrollRect").GetComponentsInChildren<WorldSelectMenuItem>().Length);
    }

    [Fact]
    public void Job58_WorldUnlockedPopupShowsTheWorldAndPlaysItsFirstLevel()
    {
        MenuWorldUnlock popup = Build<MenuWorldUnlock>();
        // The popup is given the diner's world data from WorldDataDB.
        Menus.OpenMenu<MenuWorldUnlock, WorldUnlockData>(new WorldUnlockData { m_World = WorldDataDB.Get("World_Diner") });
        Assert.Equal("The diner is open!", Text(popup, "m_Title"));
        Assert.NotNull(Part(popup, "m_Image").GetComponent<Image>().sprite);

        // Play loads the first diner level, Level_4.
        popup.ClickPlay();
        Assert.True(Loaded("Level_4"));
    }

    [Fact]
    public void Job59_TitleShowsTheLastLevelOpensTheAskedMenuAndItsButtonsRoute()
    {
        // Several title tests create a camera named UICamera before building MenuMain.
        new GameObject("UICamera").AddComponent<Camera>();
        MenuMain title = Build<MenuMain>();
        MenuWorldSelect worlds = Build<MenuWorldSelect>();
        MenuSettings settings = Build<MenuSettings>();
        MenuNotConnected offline = Build<MenuNotConnected>();
        Player.CurrentUser.m_LastLevel = 2;
        // A pending menu request. The title opens the world list on the next step and then clears
        // the request to null.
        Singleton<GameStateManager>.Instance.m_OpenMenu = "world";

        Menus.OpenMenu<MenuMain, MenuMainData>(new MenuMainData());
        Assert.Equal("Level 2", Text(title, "m_LevelText"));
        Assert.True(Part(title, "m_NoAdsButton").activeSelf);
        EngineHost.Step();
        Assert.Equal(GameMenu.MenuStateEnum.Open, worlds.MenuState);
        Assert.Null(Singleton<GameStateManager>.Instance.m_OpenMenu);
        worlds.CloseMenu();

        title.ButtonSettings();
        Assert.Equal(GameMenu.MenuStateEnum.Open, settings.MenuState);
        settings.CloseMenu();
        // The daily login button opens MenuNotConnected here, because the test never sets the
        // reachability.
        title.ButtonDailyLogin();
        Assert.Equal(GameMenu.MenuStateEnum.Open, offline.MenuState);
        offline.CloseMenu();

        // Play hides the title and loads the scene of the player's last level, 2.
        title.ButtonPlay();
        Assert.False(title.gameObject.activeSelf);
        Assert.True(Loaded("Level_2"));
    }

    [Fact]
    public void Job60_RewardedCashOnTheTitleGivesTheRewardWithinTheDailyLimit()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        new GameObject("UICamera").AddComponent<Camera>();
        AdManager.Instance.InitRewardedVideo();
        // Four rewarded videos are claimed before the title opens. With a daily limit of five, one
        // is left, which is the "1/5" asserted below.
        for (int i = 0; i < 4; i++)
        {
            Player.UserWallet.ClaimDailyAction("RewardedVideo");
        }
        MenuMain title = Build<MenuMain>();
        Menus.OpenMenu<MenuMain, MenuMainData>(new MenuMainData());
        Assert.Equal("1/5", Text(title, "m_AdCount"));
        // The cash button is checked as enabled only after one step.
        EngineHost.Step();
        Assert.True(Part(title, "m_Button").GetComponent<Button>().enabled);

        // Watching the last allowed video pays 50 cash, drops the counter to 0/5, disables the
        // button, and counts one shown video in AdManager.
        title.ButtonCashAd();
        EngineHost.Step();
        Assert.Equal(50, Player.UserWallet.GetCashAmount());
        Assert.Equal("0/5", Text(title, "m_AdCount"));
        Assert.False(Part(title, "m_Button").GetComponent<Button>().enabled);
        Assert.Equal(1, AdManager.Instance.RewardedVideosShown);
    }

    [Fact]
    public void Job61_TitleTimeChestIsClaimedOnceItIsReady()
    {
        DateTime now = new DateTime(2024, 3, 1, 12, 0, 0);
        // ServerClock must run before the chest is added so the chest's timer starts from the
        // given time.
        ServerClock(now);
        Player.UserWallet.AddChest(ChestDataDB.Get("TimeChest"));
        new GameObject("UICamera").AddComponent<Camera>();
        MenuMain title = Build<MenuMain>();
        MenuChestOpen opened = Build<MenuChestOpen>();
        Menus.OpenMenu<MenuMain, MenuMainData>(new MenuMainData());
        // The title shows the time chest's own progress string.
        Assert.Equal(Player.UserWallet.GetChestsOfType(ChestType.Time)[0].CurrentValueString(), Text(title, "m_ChestProgress"));
        // Claiming before the chest is ready leaves it in the wallet.
        title.ButtonChest();
        Assert.Single(Player.UserWallet.GetChestsOfType(ChestType.Time));

        // Four hours later the chest is ready. The claim removes it, hides the chest object and
        // opens MenuChestOpen.
        ServerClock(now.AddHours(4));
        title.ButtonChest();
        Assert.Empty(Player.UserWallet.GetChestsOfType(ChestType.Time));
        Assert.False(Part(title, "m_ChestObj").activeSelf);
        Assert.Equal(GameMenu.MenuStateEnum.Open, opened.MenuState);
    }

    static MenuLevelEnd LevelEnd()
    {
        // Each of the four star slots gets one object, Star0 to Star3, so the test can read which
        // stars the menu turns on.
        return Build<MenuLevelEnd>(m => Set(m, "m_Stars", Enumerable.Range(0, 4).Select(i =>
            new MenuLevelEnd.StarObjects { m_Objects = new[] { Child<RectTransform>(m, "Star" + i).gameObject } }).ToArray()));
    }

    [Fact]
    public void Job68_LevelEndShowsTheResultAdvancesTheLastLevelAndNextPlaysIt()
    {
        Singleton<GameStateManager>.Instance.LoadLevel(2);
        Assert.True(Loaded("Level_2"));
        Won(2, 2);
        MenuLevelEnd end = LevelEnd();
        // Winning level 2 with two stars on a first clear.
        Menus.OpenMenu<MenuLevelEnd, LevelEndMenuData>(new LevelEndMenuData { m_Victory = true, m_Level = 2, m_Stars = 2, m_FirstTime = true });
        Assert.Equal("Level 2", Text(end, "m_LevelText"));
        Assert.Equal("Milk run", Text(end, "m_LevelNameText"));
        Assert.Equal("Great!", Text(end, "m_ResultText"));
        // Exactly the first two of the four star objects are active, one for each star earned.
        Assert.Equal(new[] { true, true, false, false }, Get<MenuLevelEnd.StarObjects[]>(end, "m_Stars").Select(s => s.m_Objects[0].activeSelf));
        Assert.True(MasterAudio.IsSoundGroupPlaying("ui_win_cheer1"));
        // The last level moves on from 2 to 3.
        Assert.Equal(3, Player.CurrentUser.m_LastLevel);

        end.ButtonNextLevel();
        Assert.True(Loaded("Level_3"));
    }

    [Fact]
    public void Job69_StarChestTrackCountsTheLevelsStarsAndTheFullChestIsClaimed()
    {
        // Takes the wallet's next chest and adds it, then calls DeductPoints(8). The level end
        // then shows that star chest at "8/10".
        Player.UserWallet.AddChest(Player.UserWallet.GetNextChestData());
        Player.UserWallet.GetChestsOfType(ChestType.Star)[0].DeductPoints(8);
        MenuLevelEnd end = LevelEnd();
        MenuChestOpen opened = Build<MenuChestOpen>();
        Menus.OpenMenu<MenuLevelEnd, LevelEndMenuData>(new LevelEndMenuData { m_Victory = true, m_Level = 2, m_Stars = 3, m_FirstTime = true });
        // The counter starts at the chest's value before the level's stars are added.
        Assert.Equal("8/10", Text(end, "m_StarCount"));

        // Three seconds let the counter animate. Three stars on top of 8 end at "10/10" rather
        // than 11, with the fill at 1.
        EngineHost.RunFor(3f);
        Assert.Equal("10/10", Text(end, "m_StarCount"));
        Assert.Equal(1f, Part(end, "m_CrateProgressFill").GetComponent<Image>().fillAmount, 2);
        Assert.True(Part(end, "m_ChestOpenObj").activeSelf);
        // Claiming the full chest removes it from the wallet, opens MenuChestOpen and shows the
        // claimed text.
        end.ButtonClaimChest();
        Assert.Empty(Player.UserWallet.GetChestsOfType(ChestType.Star));
        Assert.Equal(GameMenu.MenuStateEnum.Open, opened.MenuState);
        Assert.True(Part(end, "m_ChestClaimedText").activeSelf);
    }

    [Fact]
    public void Job70_AFirstClearOfARateLevelAtTheDailyLevelOpensRateUsAndDailyLogin()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Level 3 is cleared first with two stars, and the level end then opens for level 3 as a
        // first clear with online reachability.
        Won(3, 2);
        Build<MenuLevelEnd>();
        MenuRateUs rate = Build<MenuRateUs>();
        MenuDailyLogin daily = Build<MenuDailyLogin>();
        Menus.OpenMenu<MenuLevelEnd, LevelEndMenuData>(new LevelEndMenuData { m_Level = 3, m_FirstTime = true });
        // The rate popup is not shown on the same frame the level end opens; it appears after one
        // step, together with the daily login.
        Assert.False(rate.gameObject.activeSelf);

        EngineHost.Step();
        Assert.True(rate.gameObject.activeSelf);
        Assert.Equal(GameMenu.MenuStateEnum.Open, daily.MenuState);
    }

    [Fact]
    public void Job71_OkPopupShowsItsTextsPausesAndItsButtonRunsTheAction()
    {
        MenuOkayPopup popup = Build<MenuOkayPopup>();
        bool ran = false;
        // The header is shown as given, and m_Desc is a localization key whose text is "Shows the
        // line that solves the level.".
        Menus.OpenMenu<MenuOkayPopup, OkayPopupData>(new OkayPopupData { m_Header = "Hints", m_Desc = "Hints_Desc", m_Image = "Ico_Hint", m_CloseAction = () => ran = true });
        Assert.Equal("Hints", Text(popup, "m_Header"));
        Assert.Equal("Shows the line that solves the level.", Text(popup, "m_Desc"));
        Assert.True(Part(popup, "m_Icon").activeSelf);
        Assert.True(Part(popup, "m_Button").activeSelf);
        // The popup stops time while it is open.
        Assert.Equal(0f, Time.timeScale);

        // The button runs the close action, closes the popup and sets the time scale to
        // LevelManager.s_MaxTimeScale.
        popup.ButtonClicked();
        Assert.True(ran);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(LevelManager.s_MaxTimeScale, Time.timeScale);
    }

    [Fact]
    public void Job72_RateUsMarksThePlayerRatedAndOpensTheStorePage()
    {
        MenuRateUs rate = Build<MenuRateUs>();
        Menus.OpenMenu<MenuRateUs, NullMenuData>(new NullMenuData());
        // Rating stores RATEKEY in the wallet, opens the store page built from
        // Application.identifier exactly once, and closes the popup.
        rate.ButtonRate();
        Assert.True(Player.UserWallet.HasKey(MenuRateUs.RATEKEY));
        Assert.Equal("market://details?id=" + Application.identifier, Application.OpenedUrls.Single());
        Assert.False(rate.gameObject.activeSelf);
    }

    [Fact]
    public void Job73_ForcedUpdateSendsThePlayerToTheStoreOnClickAndOnClose()
    {
        MenuForceUpdate update = Build<MenuForceUpdate>();
        Menus.OpenMenu<MenuForceUpdate, NullMenuData>(new NullMenuData());
        // Both the click and closing through MenuManager open the store page, which gives the two
        // URLs counted below.
        update.Click();
        Menus.CloseMenu(typeof(MenuForceUpdate));
        Assert.Equal(2, Application.OpenedUrls.Count(u => u.StartsWith("https://play.google.com/store/apps/details?id=")));
        Assert.False(update.gameObject.activeSelf);
    }

    [Fact]
    public void Job74_AccountConflictShowsTheCloudLevelAndRunsTheChosenSide()
    {
        MenuAccountConflict conflict = Build<MenuAccountConflict>();
        string cloud = null;
        bool local = false;
        // The cloud action receives the account id and the local action takes no argument.
        AccountConflictData data = new AccountConflictData { m_Id = "u42", m_Level = 12, m_TakeCloudAction = id => cloud = id, m_TakeLocalAction = () => local = true };
        Menus.OpenMenu<MenuAccountConflict, AccountConflictData>(data);
        Assert.Equal("Level 12", Text(conflict, "m_CloudID"));
        EngineHost.Step();
        // Escape does not close the conflict popup; the player has to choose a side.
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal(GameMenu.MenuStateEnum.Open, conflict.MenuState);

        // Choosing the cloud passes "u42" to the cloud action only and closes the popup.
        conflict.CloudClicked();
        Assert.Equal("u42", cloud);
        Assert.False(local);
        Assert.False(conflict.gameObject.activeSelf);
        // The same data is reopened to check the local side as well.
        Menus.OpenMenu<MenuAccountConflict, AccountConflictData>(data);
        conflict.LocalClicked();
        Assert.True(local);
    }

    [Fact]
    public void Job76_TestPanelTogglesAndOpensLevelEndLevelSelectAndTitle()
    {
        new GameObject("UICamera").AddComponent<Camera>();
        // The test panel is built without a field list, unlike the menus built through Build.
        MenuTest panel = EngineHost.Build<MenuTest>();
        MenuLevelEnd end = LevelEnd();
        MenuLevelSelect levels = LevelSelect();
        MenuMain title = Build<MenuMain>();
        // Each toggle flips the button text, first to "-" and then back to "X".
        panel.ChangeBottomVisiblilty();
        Assert.Equal("-", Text(panel, "m_ButtonText"));
        panel.ChangeBottomVisiblilty();
        Assert.Equal("X", Text(panel, "m_ButtonText"));

        // With false, the level end shows level 50 and hides the star container.
        panel.OpenLevelEnd(false);
        Assert.Equal("Level 50", Text(end, "m_LevelText"));
        Assert.False(Part(end, "m_StarContainer").activeSelf);
        panel.OpenLevelSelect();
        Assert.Equal("CAFE", Text(levels, "m_LocationName"));
        panel.OpenTitle();
        Assert.Equal(GameMenu.MenuStateEnum.Open, title.MenuState);
    }

    [Fact]
    public void ATileWhosePrerequisiteLevelHasNoStarsStaysShutInAnOpenWorld()
    {
        // Six stars open the diner, but level 4 has none, so the level 5 tile stays locked.
        Won(1, 3);
        Won(2, 3);
        MenuLevelSelect menu = LevelSelect();
        Menus.OpenMenu<MenuLevelSelect, LevelSelectData>(new LevelSelectData { m_WorldID = 2 });
        LevelSelectMenuItem[] tiles = Tiles(menu);
        Assert.False(Part(tiles[0], "m_LockObject").activeSelf);
        Assert.True(Part(tiles[1], "m_LockObject").activeSelf);
        // Without a star on level 4 no one-time unlock is recorded, and selecting the locked tile
        // keeps the menu open.
        Assert.Equal(0, PlayerPrefs.GetInt("Level_5_Unlocked"));
        tiles[1].LevelSelected();
        Assert.Equal(GameMenu.MenuStateEnum.Open, menu.MenuState);
    }

    [Fact]
    public void AfterTheLastLevelTheNextOneIsTheLowestStarredLevelBeforeIt()
    {
        // Levels 1 to 5 get these stars. Level 2 holds the lowest count, one star, which is the
        // last level expected below.
        int[] stars = { 3, 1, 2, 3, 3 };
        for (int i = 0; i < stars.Length; i++)
        {
            Won(i + 1, stars[i]);
        }
        LevelData last = LevelDataDB.GetValues().Last();
        Singleton<GameStateManager>.Instance.LoadLevel(last.LevelIndex);
        Assert.True(Loaded(last.SceneName));
        LevelEnd();
        // After winning the final level in LevelDataDB, the next level falls back to 2 instead of
        // running past the end.
        Menus.OpenMenu<MenuLevelEnd, LevelEndMenuData>(new LevelEndMenuData { m_Victory = true, m_Level = last.LevelIndex, m_Stars = 1 });
        Assert.Equal(2, Player.CurrentUser.m_LastLevel);
    }

    /// <summary>The game server tells the time when the app gains focus.</summary>
    internal static void ServerClock(DateTime now)
    {
        // The clock request needs the network to be seen as reachable.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Every request to the game server's host is answered with status 200 and a clock reply
        // carrying the given time as year-month-day hours:minutes:seconds.
        UnityWebRequest.Handlers["coffee-server-1.example"] = r => (200, "{\"cmd\":\"clock.get_utc_time\",\"payload\":{\"success\":true,\"time\":\"" + now.ToString("yyyy-MM-dd HH:mm:ss") + "\"}}");
        DailyResetManager manager = Singleton<DailyResetManager>.Instance;
        // Gaining focus makes the game ask for the time, and 0.2 seconds give the reply time to
        // arrive.
        EngineHost.Focus(true);
        EngineHost.RunFor(0.2f);
        // The time zone offset is zeroed so the chest timing follows the server time as given.
        Player.CurrentUser.m_timeZoneOffest = 0;
    }
}
