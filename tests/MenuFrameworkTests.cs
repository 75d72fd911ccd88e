/*
 * These tests cover the menu stack. Menus are built through EngineHost, opened and closed through
 * the MenuManager singleton, and checked by MenuState and active flags. A popup over a menu sets
 * that menu to Background and shows the MenuLoader backdrop between their canvases. Escape,
 * CloseTop or a backdrop click closes only the top menu. Further tests check per-frame updates,
 * transitions timed on unscaled time, currency bursts, canvas and particle sorting, and small
 * widgets.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Menus are built as the UI scene holds them: one object per menu, registered by its own Awake.</summary>
public class MenuFrameworkTests : GameTest
{
    static MenuManager Menus
    {
        get { return MenuManager.Instance; }
    }

    static T BuildMenu<T>(string name) where T : GameMenu
    {
        // Without an animation, a menu opens and closes at once.
        return EngineHost.Build<T>(name, null, "m_Animation");
    }

    [Fact]
    public void MenuLifecycle_PopupBackgroundsTheMenuUnderItAndEscapeBringsItBack()
    {
        // The backdrop is an inactive child Canvas of the loader. Passing true to
        // GetComponentInChildren finds it even while it is inactive.
        MenuLoader loader = EngineHost.Build<MenuLoader>("MenuUI");
        Canvas background = loader.GetComponentInChildren<Canvas>(true);
        FullscreenMenu<NullMenuData> title = BuildMenu<FullscreenMenu<NullMenuData>>("Title");
        MenuNotConnected popup = BuildMenu<MenuNotConnected>("NotConnected");
        Assert.False(title.gameObject.activeSelf);

        // OpenMenu returns the menu instance it opened.
        Assert.Same(title, Menus.OpenMenu<FullscreenMenu<NullMenuData>, NullMenuData>(new NullMenuData()));
        Menus.OpenMenu<MenuNotConnected, NullMenuData>(null);
        Assert.Equal(GameMenu.MenuStateEnum.Background, title.MenuState);
        Assert.Equal(GameMenu.MenuStateEnum.Open, popup.MenuState);
        Assert.True(background.gameObject.activeSelf);
        // The backdrop's order lies strictly between the two menus' orders. For example, with 10
        // and 12 it must be 11.
        Assert.InRange(background.sortingOrder, title.Canvas.sortingOrder + 1, popup.Canvas.sortingOrder - 1);

        // Frames on both sides of the key press, so a single update sees Escape.
        EngineHost.Step();
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(GameMenu.MenuStateEnum.Open, title.MenuState);
        Assert.False(background.gameObject.activeSelf);

        // CloseAll closes every menu, and a closed menu's object is deactivated.
        Menus.CloseAll();
        Assert.Equal(GameMenu.MenuStateEnum.Closed, title.MenuState);
        Assert.False(title.gameObject.activeSelf);
    }

    [Fact]
    public void MenuLifecycle_OpenMenusAreUpdatedEachFrameAndForcedUpdateIgnoresEscape()
    {
        MenuForceUpdate update = BuildMenu<MenuForceUpdate>("ForceUpdate");
        Menus.OpenMenu<MenuForceUpdate, NullMenuData>(new NullMenuData());
        // The forced-update menu turns overrideSorting on when it opens. The test expects it off
        // one frame later, and Escape leaves the menu open.
        Assert.True(update.Canvas.overrideSorting);

        EngineHost.Step();
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(update.Canvas.overrideSorting);
        Assert.Equal(GameMenu.MenuStateEnum.Open, update.MenuState);
    }

    [Fact]
    public void ReopeningAnOpenMenuSetsItUpAgainWithoutStackingIt()
    {
        FullscreenMenu<NullMenuData> title = BuildMenu<FullscreenMenu<NullMenuData>>("Title");
        MenuCheat cheat = BuildMenu<MenuCheat>("Cheat");
        Menus.OpenMenu<FullscreenMenu<NullMenuData>, NullMenuData>(new NullMenuData());
        Menus.OpenMenu<MenuCheat, CheatData>(new CheatData());
        CheatData second = new CheatData();
        // Opening the cheat menu again hands it the new data. Closing it once returns the title to
        // Open, so the menu was stacked only once.
        Menus.OpenMenu<MenuCheat, CheatData>(second);
        Assert.Same(second, cheat.MenuData);

        cheat.CloseMenu();
        Assert.Equal(GameMenu.MenuStateEnum.Open, title.MenuState);
    }

    [Fact]
    public void MenuAnimation_PlaysOpenAndCloseOverFramesThenCallsBack()
    {
        // Built without naming m_Animation, so this menu animates its opening and closing.
        MenuCheat cheat = EngineHost.Build<MenuCheat>("Cheat");
        Menus.OpenMenu<MenuCheat, CheatData>(new CheatData());
        Assert.Equal(GameMenu.MenuStateEnum.Opening, cheat.MenuState);

        float start = Time.unscaledTime;
        // With timeScale at 0 the open still completes and takes at least 0.3 s of unscaled time.
        Time.timeScale = 0f;
        Assert.True(EngineHost.RunUntil(() => cheat.MenuState == GameMenu.MenuStateEnum.Open, 120));
        Assert.True(Time.unscaledTime - start >= 0.3f);

        Menus.CloseTop();
        // A closing menu stays active until its animation ends.
        Assert.Equal(GameMenu.MenuStateEnum.Closing, cheat.MenuState);
        Assert.True(cheat.gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => cheat.MenuState == GameMenu.MenuStateEnum.Closed, 120));
        Assert.False(cheat.gameObject.activeSelf);
    }

    [Fact]
    public void CurrencyBurst_FliesEachIconToTheTargetThenCallsBack()
    {
        CurrencyExplosionManager bursts = EngineHost.Build<CurrencyExplosionManager>("Currency",
            c => c.m_IconExplosionSource.gameObject.AddComponent<Image>());
        RectTransform from = new GameObject("Cash", typeof(RectTransform)).GetComponent<RectTransform>();
        RectTransform to = new GameObject("Wallet", typeof(RectTransform)).GetComponent<RectTransform>();
        from.position = new Vector3(-200f, 0f, 0f);
        to.position = new Vector3(300f, 500f, 0f);
        int landed = 0;
        bool done = false;

        // Four icons, with the per-icon callback run once per icon and the completion callback run
        // once. Afterwards the burst list is empty and every icon rests at the target.
        CurrencyExplosionManager.Get().SpawnCurrencyExplosion(from, to, new Sprite(), 4, () => landed++, () => done = true);
        Assert.True(EngineHost.RunUntil(() => done, 300));

        Assert.Equal(4, landed);
        Assert.Empty(bursts.m_IconExplosionList);
        UITranslateToAnimationHandler[] icons = Object.FindObjectsOfType<UITranslateToAnimationHandler>();
        Assert.Equal(4, icons.Length);
        Assert.All(icons, icon => Assert.Equal(to.position, icon.transform.position));
    }

    [Fact]
    public void UISorting_ChildCanvasAndParticlesDrawAboveTheirMenu()
    {
        MenuNotConnected menu = BuildMenu<MenuNotConnected>("NotConnected");
        GameObject glow = new GameObject("Glow");
        glow.transform.SetParent(menu.transform, false);
        glow.AddComponent<Canvas>().sortingOrder = 3;
        glow.AddComponent<SortCanvas>();
        GameObject sparks = new GameObject("Sparks");
        sparks.transform.SetParent(menu.transform, false);
        ParticleSystemRenderer particles = sparks.AddComponent<ParticleSystemRenderer>();
        particles.sortingOrder = 2;
        sparks.AddComponent<SortFX>();
        CanvasOrderChanger changer = EngineHost.Build<CanvasOrderChanger>("Changer");
        Canvas changed = changer.GetComponentInChildren<Canvas>();
        changed.overrideSorting = true;

        Menus.OpenMenu<MenuNotConnected, NullMenuData>(null);
        EngineHost.Step();
        // SortCanvas adds the menu's order to its own, so 3 becomes the menu's order plus 3.
        // SortFX does the same for the particles' 2.
        Assert.Equal(menu.Canvas.sortingOrder + 3, glow.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(menu.Canvas.sortingOrder + 2, particles.sortingOrder);
        // The changer turns off overrideSorting on its child canvas.
        Assert.False(changed.overrideSorting);
    }

    [Fact]
    public void UIWidgets_ColourFillPressAndRealtimeEffectWhilePaused()
    {
        // A colorer left without a key starts with Unity's empty string.
        SpriteColorer colorer = EngineHost.Build<SpriteColorer>("Button");
        EngineHost.Step();
        // One frame must pass with no logged exception.
        Assert.DoesNotContain(Application.Log, line => line.StartsWith("Exception"));
        colorer.ChangeColor("ButtonYellow");
        Assert.Equal(ColorManager.GetColor("ButtonYellow"), colorer.GetComponentInChildren<Image>().color);

        // The missing-liquid sign rocks between its rotation and m_MovementAmount degrees past it.
        MissingLiquid missing = EngineHost.Build<MissingLiquid>("MissingCoffee");
        EngineHost.RunFor(0.1f);
        float z = missing.transform.eulerAngles.z;
        // After 0.1 s the sign has turned between 1 and 20 degrees. It later swings back below
        // that angle minus 1.
        Assert.InRange(z, 1f, 20f);
        Assert.True(EngineHost.RunUntil(() => missing.transform.eulerAngles.z < z - 1f, 120));

        IngredientCounter counter = EngineHost.Build<IngredientCounter>("Coffee");
        // A fill of 1.5 is clamped to a full bar.
        counter.UpdateBars(1.5f);
        Assert.Equal(1f, counter.GetComponentInChildren<Image>().fillAmount);

        // The event system calls a held button on press.
        OnButtonDown hold = EngineHost.Build<OnButtonDown>("Hold");
        int pressed = 0;
        // The listener goes on the private m_Event through the reflection helper in MenusTests.
        MenusTests.Get<UnityEngine.Events.UnityEvent>(hold, "m_Event").AddListener(() => pressed++);
        hold.OnPointerDown(null);
        Assert.Equal(1, pressed);

        RealtimeFX fx = EngineHost.Build<RealtimeFX>("Burst");
        Time.timeScale = 0f;
        // With timeScale at 0, Play still advances the particle system. After 0.5 s of running its
        // time is close to 0.5.
        RealtimeFX.Play(fx.GetComponent<ParticleSystem>());
        EngineHost.RunFor(0.5f);
        Assert.InRange(fx.GetComponent<ParticleSystem>().time, 0.45f, 0.55f);
    }

    [Fact]
    public void NoConnectionAndCheatPopups_ShowAndTheBackdropClosesTheTopOne()
    {
        MenuLoader loader = EngineHost.Build<MenuLoader>("MenuUI");
        PopupBG backdrop = loader.GetComponentInChildren<Canvas>(true).gameObject.AddComponent<PopupBG>();
        MenuCheat cheat = BuildMenu<MenuCheat>("Cheat");
        MenuNotConnected notConnected = BuildMenu<MenuNotConnected>("NotConnected");

        Menus.OpenMenu<MenuCheat, CheatData>(new CheatData());
        Menus.OpenMenu<MenuNotConnected, NullMenuData>(null);
        Assert.True(notConnected.gameObject.activeSelf);
        // Data passed as null stays null on the menu.
        Assert.Null(notConnected.MenuData);

        // Each click closes only the top menu: first the no-connection popup, then the cheat menu.
        backdrop.Click();
        Assert.False(notConnected.gameObject.activeSelf);
        Assert.Equal(GameMenu.MenuStateEnum.Open, cheat.MenuState);
        backdrop.Click();
        Assert.False(cheat.gameObject.activeSelf);
    }
}
