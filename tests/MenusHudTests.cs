/*
 * These tests cover the in-level HUD, the pause popup and the settings screen, through helpers
 * imported from MenusTests. PlayLevel loads a level scene, builds the HUD and opens it with data
 * whose callbacks count hint uses in m_Hints and forward the ink power-up to m_Ink. Tests that
 * need a running level with a drawer use GameplayTests.Started instead. Settings changes are
 * checked in three places: the player's stored settings, the menus' on and off objects, and the
 * audio mixer's volume parameters.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using TALDAVIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MenusTests;

/// <summary>The in-level HUD, the pause popup and the settings screen, opened as LevelManager and the title open them.</summary>
public class MenusHudTests : GameTest
{
    /// <summary>
    /// Counts how often the HUD calls its hint callback.
    /// </summary>
    int m_Hints;
    /// <summary>
    /// Does nothing by default. A test can replace it after the HUD opens, because the callback
    /// reads the field only when it is called.
    /// </summary>
    System.Action m_Ink = () => { };

    public MenusHudTests()
    {
        Player.SetPlayerData(null);
    }

    /// <summary>The HUD as the level UI scene holds it: the fail timer and sugar star sit on their panels.</summary>
    static MenuHud Hud()
    {
        return Build<MenuHud>(h =>
        {
            foreach (string field in new[] { "m_FailTimer", "m_SugarStar" })
            {
                // Each panel is found under the HUD by name, and the matching field is moved under
                // it.
                Transform panel = Child<Image>(h, field + "Panel").transform;
                h.transform.Find(field).SetParent(panel, false);
            }
            Part(h, "m_Star2Parent").AddComponent<Image>();
            Part(h, "m_Star3Parent").AddComponent<Image>();
            // A star bar 400 wide places the stars at 0.5 × 400 = 200 and 0.75 × 400 = 300 for the
            // thresholds set in PlayLevel.
            Part(h, "m_StarBar").GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 20f);
        });
    }

    /// <summary>Plays the level, then opens its HUD as LevelManager does (the tests that restart it start a real level).</summary>
    MenuHud PlayLevel(int level)
    {
        Singleton<GameStateManager>.Instance.LoadLevel(level);
        Assert.True(Loaded("Level_" + level));
        MenuHud hud = Hud();
        // The second callback forwards to m_Ink and the fourth counts hints; the rest do nothing.
        MenuHudData data = new MenuHudData(() => { }, () => m_Ink(), () => { }, () => m_Hints++, () => { }, () => { }, () => { });
        data.m_Level = level;
        data.m_LevelName = "Level_" + level + "_Name";
        data.m_ink2Star = 0.5f;
        data.m_ink3Star = 0.75f;
        data.m_HasSugar = true;
        return Menus.OpenMenu<MenuHud, MenuHudData>(data);
    }

    static string Key(MenuHud hud, string colorer)
    {
        return Get<string>(Get<SpriteColorer>(hud, colorer), "m_ColorKey");
    }

    static float Mixer(string volume)
    {
        float value;
        // Reads the first group bus's mixer. GetFloat returns the value through its out parameter.
        MasterAudio.GroupBuses[0].mixerChannel.audioMixer.GetFloat(volume, out value);
        return value;
    }

    [Fact]
    public void Job62_HudShowsTheLevelCountersInkStarsAndFailTimer()
    {
        Player.UserWallet.AddItemToInventory(MenuHud.HINTPOWERUP, 3);
        MenuHud hud = PlayLevel(2);
        Assert.Equal("LVL 2", Text(hud, "m_Level"));
        Assert.Equal("MILK RUN", Text(hud, "m_LevelName"));
        Assert.Equal("3", Text(hud, "m_HintPowerupCounter"));
        Assert.Equal("0", Text(hud, "m_InkPowerupCounter"));
        // The positions follow from the 400-wide bar: 0.5 and 0.75 of it.
        Assert.Equal(200f, Part(hud, "m_Star2Parent").GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(300f, Part(hud, "m_Star3Parent").GetComponent<RectTransform>().anchoredPosition.x);

        // 0.6 ink is above the 0.5 threshold, so star 2 is active. It is below 0.75, so star 3
        // stays inactive.
        hud.UpdateInk(0.6f, true, false);
        Assert.Equal(0.6f, Part(hud, "m_InkBar").GetComponent<Image>().fillAmount);
        Assert.Equal(ColorManager.GetColor("StarActive"), Part(hud, "m_Star2").GetComponent<Image>().color);
        Assert.Equal(ColorManager.GetColor("StarInactive"), Part(hud, "m_Star3").GetComponent<Image>().color);
        Text timer = hud.GetComponentsInChildren<Text>(true).Single(t => t.name == "m_FailTimer");
        Assert.False(timer.transform.parent.gameObject.activeSelf);
        // Turning the fail timer on shows its panel and writes the seconds, here 3.
        hud.UpdateFailTimer(true, 3f);
        Assert.True(timer.transform.parent.gameObject.activeSelf);
        Assert.Equal("3", timer.text);
    }

    [Fact]
    public void Job63_HintShowsItsExplanationsFirstThenSpendsTheHardCostAndAShortfallOpensOutOfResources()
    {
        Player.UserWallet.AddItemToInventory(MenuHud.HINTPOWERUP, 3);
        MenuHud hud = PlayLevel(3);
        MenuOkayPopup popup = Build<MenuOkayPopup>();
        MenuOutOfResources oor = Build<MenuOutOfResources>();
        EngineHost.Build<CurrencyExplosionManager>();

        // On level 3 the first request shows the hard-level explanation, and only the second shows
        // the plain hint popup. Neither spends anything yet.
        hud.ShowHint();
        Assert.Equal("Hard level hints", Text(popup, "m_Header"));
        popup.CloseMenu();
        hud.ShowHint();
        Assert.Equal("Hints", Text(popup, "m_Header"));
        Assert.Equal(3, Player.UserWallet.GetItemCount(MenuHud.HINTPOWERUP));
        // Confirming spends two hints, 3 becomes 1, and calls the hint callback once.
        popup.ButtonClicked();
        Assert.Equal(1, m_Hints);
        Assert.Equal(1, Player.UserWallet.GetItemCount(MenuHud.HINTPOWERUP));
        Assert.Equal("1", Text(hud, "m_HintPowerupCounter"));

        // With 1 hint left of the 2 needed, no hint is given. The out-of-resources menu opens for
        // the hint item, asking for 2 and without ads.
        hud.ShowHint();
        Assert.Equal(1, m_Hints);
        Assert.Equal(GameMenu.MenuStateEnum.Open, oor.MenuState);
        Assert.Equal(MenuHud.HINTPOWERUP, oor.MenuData.m_ItemID);
        Assert.Equal(2, oor.MenuData.m_RequiredCount);
        Assert.False(oor.MenuData.m_IncludeAds);
    }

    [Fact]
    public void Job64_HudRestartReloadsTheLevelInPlaceAndResetsTheButtonsAndHomeOpensPause()
    {
        GameplayTests level = GameplayTests.Started(1);
        MenuHud hud = level.m_Hud;
        MenuPause pause = Build<MenuPause>();
        Player.UserWallet.AddKey("FluidPow");
        Player.UserWallet.AddItemToInventory(MenuHud.FLUIDPOWERUP, 1);
        GameplayTests.Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        // Using the fluid power-up disables its button bloop. The restart below turns it back on
        // and resets its background colour key.
        hud.TriggerFluidPowerup();
        Assert.False(Part(hud, "m_FluidPowerupBlooper").GetComponent<UIButtonBloop>().enabled);

        hud.RestartLevel();
        EngineHost.Step();
        Assert.Empty(GameplayTests.Lines());
        Assert.Equal(1f, level.m_Drawer.InkPct);
        Assert.True(Part(hud, "m_FluidPowerupBlooper").GetComponent<UIButtonBloop>().enabled);
        Assert.Equal("PowerUps", Key(hud, "m_FluidPowerupBG"));

        EngineHost.Step();
        Input.PressKey(KeyCode.Escape);
        // Escape during the level opens the pause menu for level 1.
        EngineHost.Step();
        Assert.Equal(GameMenu.MenuStateEnum.Open, pause.MenuState);
        Assert.Equal("Level 1", Text(pause, "m_Level"));
    }

    [Fact]
    public void Job65_PauseFreezesTimeShowsBothBannersAndItsButtonsLeaveOrResetInPlace()
    {
        GameplayTests level = GameplayTests.Started(1);
        MenuHud hud = level.m_Hud;
        MenuPause pause = Build<MenuPause>();
        GameplayTests.Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        // Going home pauses: time stops, and both the middle ad space and the square banner show.
        hud.ReturnHome();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Part(pause, "m_AdSpaceMiddle").activeSelf);
        Assert.True(AdManager.Instance.SquareBannerShown);

        // Resetting from pause clears the lines and refills the ink. It closes pause, restores
        // s_MaxTimeScale and hides the banner.
        pause.ButtonReset();
        EngineHost.Step();
        Assert.Empty(GameplayTests.Lines());
        Assert.Equal(1f, level.m_Drawer.InkPct);
        Assert.False(pause.gameObject.activeSelf);
        Assert.Equal(LevelManager.s_MaxTimeScale, Time.timeScale);
        Assert.False(AdManager.Instance.SquareBannerShown);

        hud.ReturnHome();
        // The world button records the world menu to open and loads the main menu scene.
        pause.ButtonWorld();
        Assert.Equal("world", Singleton<GameStateManager>.Instance.m_OpenMenu);
        Assert.True(Loaded("Scenes/MainMenu"));
    }

    [Fact]
    public void Job66_SoundMusicAndVibrationTogglesAreStoredShownAndSentToTheMixer()
    {
        MenuSettings settings = Build<MenuSettings>();
        MenuPause pause = Build<MenuPause>();
        Menus.OpenMenu<MenuSettings, SettingsMenuData>(new SettingsMenuData());
        Assert.True(Part(settings, "m_FXOn").activeSelf);
        // Each click turns its setting off. The off objects show, and the effects and music
        // volumes drop to -100.
        settings.ClickFX();
        settings.ClickMusic();
        settings.ClickVibrate();
        Assert.False(Player.CurrentUser.Settings.m_FXOn || Player.CurrentUser.Settings.m_MusicOn || Player.CurrentUser.Settings.m_VibrationOn);
        Assert.True(Part(settings, "m_FXOff").activeSelf && Part(settings, "m_MusicOff").activeSelf && Part(settings, "m_VibrationOff").activeSelf);
        Assert.Equal(-100f, Mixer("SfxVolume"));
        Assert.Equal(-100f, Mixer("MusicVolume"));

        Menus.OpenMenu<MenuPause, MenuPauseData>(new MenuPauseData());
        Assert.True(Part(pause, "m_MusicOff").activeSelf);
        // The pause menu reads the same stored setting. Turning music on there sets the volume
        // back to 0.
        pause.ClickMusic();
        Assert.True(Player.CurrentUser.Settings.m_MusicOn);
        Assert.True(Part(pause, "m_MusicOn").activeSelf);
        Assert.Equal(0f, Mixer("MusicVolume"));
    }

    [Fact]
    public void Job67_SettingsButtonsOpenTheirPopupsLinkRestoreAndWrite()
    {
        // Network is reported as reachable, and level 3 is completed with one star, before
        // settings opens.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Player.CurrentUser.MarkLevelComplete(3, new LevelResults { m_Stars = 1 });
        MenuSettings settings = Build<MenuSettings>();
        MenuLanguages languages = Build<MenuLanguages>();
        MenuRateUs rate = Build<MenuRateUs>();
        MenuDailyLogin daily = Build<MenuDailyLogin>();
        Menus.OpenMenu<MenuSettings, SettingsMenuData>(new SettingsMenuData());
        // Under these conditions the daily login button is orange and the restore purchases row is
        // hidden.
        Assert.Equal("ButtonOrange", Get<string>(Get<SpriteColorer>(settings, "m_DailyColor"), "m_ColorKey"));
        Assert.False(Part(settings, "m_RestorePurchasesContainer").activeSelf);

        settings.ClickLanguages();
        Assert.Equal(GameMenu.MenuStateEnum.Open, languages.MenuState);
        languages.CloseMenu();
        settings.ButtonRate();
        Assert.Equal(GameMenu.MenuStateEnum.Open, rate.MenuState);
        rate.CloseMenu();
        settings.ButtonDailyLogin();
        Assert.Equal(GameMenu.MenuStateEnum.Open, daily.MenuState);
        daily.CloseMenu();

        SocialLinkManager.LinkedAccount = new SocialLinkedAccount { m_PlatformString = "Google Play" };
        settings.ButtonSocialLink();
        settings.ButtonRestorePurchases();
        settings.ButtonPrivacyPolicy();
        settings.ButtonEmail();
        // Opening the privacy policy and the email button open two URLs in that order, the mail
        // link carrying the linked platform. Restoring with nothing bought only writes a log line.
        Assert.Equal(new[] { "https://studio.example/privacy-policy/", "mailto:MyCoffee@studio.example?subject=Support%20USERID%3A&body=Platform%3AGoogle%20Play" }, Application.OpenedUrls);
        Assert.Contains("Log: IAPPurchaseManager: no purchases to restore", Application.Log);
    }

    [Fact]
    public void AfterAReplayASecondInkPowerupStillReturnsTheBarToNormalWhenTheExtraInkIsUsed()
    {
        Player.UserWallet.AddKey("InkPow");
        Player.UserWallet.AddItemToInventory(MenuHud.INKPOWERUP, 2);
        MenuHud hud = PlayLevel(2);
        // The ink power-up callback raises the ink to 1.5, as LevelManager would.
        m_Ink = () => hud.UpdateInk(1.5f, true, true);
        for (int play = 0; play < 2; play++)
        {
            hud.UpdateInk(1f, true, true);
            hud.TriggerInkPowerup();
            // At 1.5 ink the first star reads 3. After falling back to 0.8 it reads 1 and the bar
            // returns to its yellow key. The second play checks this still holds after the HUD is
            // reset.
            Assert.Equal("3", Text(hud, "m_Star1Text"));
            hud.UpdateInk(0.8f, true, true);
            Assert.Equal("1", Text(hud, "m_Star1Text"));
            Assert.Equal("ButtonYellow", Key(hud, "m_InkBarFG"));
            // LevelManager resets the HUD for a replay.
            hud.Reset();
        }
    }
}
