/*
 * Each test drives a real level as the player and the physics engine would, then checks ink,
 * pouring, winning and losing, restarts, power-ups and hints. BuildLevel adds the level's objects
 * in a fixed order: the scene load, the camera and surface, the menus, the sources, the cups, any
 * extra objects, and the LevelManager object last. LevelManager's start-up can then find
 * everything it needs. Stroke turns world points into mouse input through the main camera.
 * PourInto raises the trigger events by hand, and Poured and Lines collect what the level spawned.
 * Inside a test each step builds on the state the previous one left, so the order of calls
 * matters.
 */
using System.Linq;
using System.Reflection;
using Core.UI;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level as its scene holds it: camera, drawing surface (layer 10), HUD, LevelManager beside its
/// LineDrawer, sources and cups, loaded from its data through GameStateManager. The test stands for
/// the player (Input) and for the physics engine (PhysicsHost).
/// </summary>
public class GameplayTests : GameTest
{
    LevelManager m_Level;
    /// <summary>
    /// Internal so that the HUD tests, which reach a level through Started, can read the drawer's
    /// ink and the HUD.
    /// </summary>
    internal LineDrawer m_Drawer;
    internal MenuHud m_Hud;
    MenuLevelEnd m_End;
    MenuPropIntro m_Intro;
    /// <summary>
    /// Coffee sources come first, then milk sources. The m_Index of each liquid kind restarts at
    /// zero.
    /// </summary>
    FluidSource[] m_Sources;
    Mug[] m_Mugs;

    /// <summary>A level started as the game starts it, for the tests of the menus that act on it.</summary>
    internal static GameplayTests Started(int level)
    {
        GameplayTests test = new GameplayTests();
        test.BuildLevel(level);
        return test;
    }

    /// <summary>
    /// By default there is one coffee source, no milk and one cup. scene adds extra objects after
    /// the cups and before LevelManager exists, so its start-up sees them.
    /// </summary>
    void BuildLevel(int level, int coffeeSources = 1, int milkSources = 0, int mugs = 1, System.Action scene = null)
    {
        // Statics outlive the stand-in's reset: a fresh player, and no level played before.
        Player.SetPlayerData(new PlayerSaveData());
        // GetField needs both Static and NonPublic to find a private static field. If the field is
        // not found it returns null, and SetValue then throws.
        typeof(LevelManager).GetField("m_PrevLevel", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        GameStateManager.Instance.LoadLevel(level);
        // Waits up to 600 frames for the scene load. The scene name is Level_ plus the number, for
        // example Level_3.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Level_" + level).isLoaded, 600));
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The camera sits 34 units back on z, so the z=0 points used by the tests project onto the
        // screen.
        cam.transform.position = new Vector3(0f, 0f, -34f);
        GameObject surface = new GameObject("DrawSurface");
        surface.layer = 10;
        // A 100 by 100 box only 0.1 thick covers every point the tests press.
        surface.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0.1f);
        // Naming m_Animation, as BuildMenu does in the menu tests, makes the HUD open and close at
        // once rather than over several frames.
        m_Hud = EngineHost.Build<MenuHud>("Hud", h =>
        {
            // The star panels are images; the fail timer and the sugar star sit on their panels.
            foreach (string field in new[] { "m_FailTimer", "m_SugarStar" })
            {
                // Each panel is parented with worldPositionStays false so it keeps its local
                // layout. The timer or star is then moved under the panel, so showing the panel
                // shows the field; the lose test checks the fail timer through its parent.
                GameObject panel = new GameObject(field + "Panel", typeof(RectTransform), typeof(Image));
                panel.transform.SetParent(h.transform, false);
                Get<Component>(h, field).transform.SetParent(panel.transform, false);
            }
            Get<RectTransform>(h, "m_Star2Parent").gameObject.AddComponent<Image>();
            Get<RectTransform>(h, "m_Star3Parent").gameObject.AddComponent<Image>();
        }, "m_Animation");
        // Four empty star entries: enough for up to three ink stars plus the sugar star that the
        // win test counts.
        m_End = EngineHost.Build<MenuLevelEnd>("LevelEnd", e => Set(e, "m_Stars", Enumerable.Range(0, 4).Select(i => new MenuLevelEnd.StarObjects()).ToArray()), "m_Animation");
        m_Intro = EngineHost.Build<MenuPropIntro>("PropIntro", null, "m_Animation");
        m_Sources = new FluidSource[coffeeSources + milkSources];
        for (int i = 0; i < m_Sources.Length; i++)
        {
            // With 1 coffee and 1 milk, i=1 is a milk source with m_Index 1-1=0.
            bool milk = i >= coffeeSources;
            m_Sources[i] = EngineHost.Build<FluidSource>("Source" + i, s =>
            {
                Set(s, "m_LiquidType", milk ? LiquidType.liquid_type.MILK : LiquidType.liquid_type.COFFEE);
                Set(s, "m_Index", milk ? i - coffeeSources : i);
                // The drop prefab gets a SpriteRenderer, a Rigidbody2D and a CircleCollider2D.
                // PourInto later reads the CircleCollider2D from each spawned particle.
                GameObject drop = Get<LiquidBase>(s, "m_LiquidPrefab").gameObject;
                drop.AddComponent<SpriteRenderer>();
                drop.AddComponent<Rigidbody2D>();
                drop.AddComponent<CircleCollider2D>();
            });
            // Sources stand 3 units apart at y=4 and cups at y=-4, so source i sits above cup i.
            m_Sources[i].transform.position = new Vector3(i * 3f, 4f, 0f);
        }
        m_Mugs = new Mug[mugs];
        for (int i = 0; i < mugs; i++)
        {
            // A per-iteration copy, so the lambda keeps this cup's index even if it runs after the
            // loop has moved on.
            int index = i;
            m_Mugs[i] = EngineHost.Build<Mug>("Mug" + i, m => Set(m, "m_Index", index), "m_Trans", "m_Rigidbody");
            m_Mugs[i].gameObject.AddComponent<Rigidbody2D>();
            m_Mugs[i].gameObject.AddComponent<BoxCollider2D>();
            EngineHost.Build<CoffeeWhitener>("Whitener").transform.SetParent(m_Mugs[i].transform, false);
            m_Mugs[i].transform.position = new Vector3(i * 3f, -4f, 0f);
        }
        scene?.Invoke();
        // LevelManager and LineDrawer share one object. It is built last so both find every
        // source, cup and menu already in place.
        GameObject go = EngineHost.BuildWith("Level", new[] { typeof(LevelManager), typeof(LineDrawer) }, null, "m_Trans", "m_Rigidbody");
        m_Level = go.GetComponent<LevelManager>();
        m_Drawer = go.GetComponent<LineDrawer>();
        // Two frames let the new components finish starting up before any input arrives.
        EngineHost.Step();
        EngineHost.Step();
    }

    static Vector3 Screen(Vector2 world)
    {
        // Camera.main finds the camera tagged MainCamera above. The z of the result is the depth
        // (34 here), which mouse input ignores.
        return Camera.main.WorldToScreenPoint(world);
    }

    /// <summary>The player presses at the first point, drags through the others and lets go.</summary>
    internal static void Stroke(params Vector2[] points)
    {
        Input.mousePosition = Screen(points[0]);
        Input.PressMouseButton(0);
        // One frame with the button down, so the press is seen before any move.
        EngineHost.Step();
        foreach (Vector2 p in points.Skip(1))
        {
            Input.mousePosition = Screen(p);
            // Each further point is held for 0.1 s of game time, which spans several frames, so
            // the segment gets drawn.
            EngineHost.RunFor(0.1f);
        }
        Input.ReleaseMouseButton(0);
        // A frame after release lets the drawer finish the line.
        EngineHost.Step();
    }

    static LiquidBase[] Poured()
    {
        // The source's own m_LiquidPrefab object is also a LiquidBase in the scene. It is excluded
        // by name, so only spawned particles count.
        return Object.FindObjectsOfType<LiquidBase>().Where(l => l.name != "m_LiquidPrefab").ToArray();
    }

    /// <summary>The physics engine reports each poured particle entering the cup's trigger.</summary>
    static void PourInto(Mug mug, int count)
    {
        // Take(count) sends at most count triggers. If fewer particles have been poured, fewer
        // triggers fire.
        foreach (LiquidBase drop in Poured().Take(count))
            PhysicsHost.Trigger(mug.GetComponent<BoxCollider2D>(), drop.GetComponent<CircleCollider2D>());
    }

    internal static GameObject[] Lines()
    {
        // A drawn line has a Rigidbody2D, which sets it apart from other LineRenderers such as the
        // hint line.
        return Object.FindObjectsOfType<LineRenderer>().Where(l => l.GetComponent<Rigidbody2D>() != null).Select(l => l.gameObject).ToArray();
    }

    [Fact]
    public void LevelStartFromData_SetsInkRequirementsHudPropIntroAndTimers()
    {
        // Level 3 with one coffee source, one milk source and two cups. The values asserted below
        // come from that level's data.
        BuildLevel(3, 1, 1, 2);

        // The prop intro pops up over the HUD.
        Assert.Equal(GameMenu.MenuStateEnum.Background, m_Hud.MenuState);
        // Starting the level records it both as the current level and as the player's last level.
        Assert.Equal(3, LevelManager.m_CurrentLevel);
        Assert.Equal(3, Player.CurrentUser.m_LastLevel);
        Assert.Equal(1f, m_Drawer.InkPct);
        // The first cup needs 10 coffee and the second needs 5 milk. m_Sources[1] is the milk
        // source, whose timer reads 1.
        Assert.Equal(10, m_Mugs[0].Requirements[LiquidType.liquid_type.COFFEE]);
        Assert.Equal(5, m_Mugs[1].Requirements[LiquidType.liquid_type.MILK]);
        Assert.Equal("1", Get<Text>(m_Sources[1], "m_TimerText").text);
        Assert.Equal(GameMenu.MenuStateEnum.Open, m_Intro.MenuState);
        Assert.NotNull(Get<SpriteRenderer>(m_Level, "m_BGRenderer").sprite);
        Assert.StartsWith("Machine_Hard", Get<Transform>(m_Level, "m_MachineLocator").GetChild(0).name);
        Assert.Equal("MAGNETIC BREW", Get<Text>(m_Hud, "m_LevelName").text);
    }

    [Fact]
    public void FirstLineStartsTheLevel_SourcesPourAndHeldPropsAndAnimationsStart()
    {
        DelayPhysics prop = null;
        LevelStateAnimation anim = null;
        BuildLevel(1, scene: () =>
        {
            // The crate is built with a Rigidbody2D. The test expects it to stay Static until the
            // first line is drawn and then turn Dynamic.
            prop = EngineHost.Build<DelayPhysics>("Crate", p => p.gameObject.AddComponent<Rigidbody2D>(), "m_Rigidbody");
            anim = EngineHost.Build<LevelStateAnimation>("Machine");
        });
        Rigidbody2D body = prop.GetComponent<Rigidbody2D>();
        Assert.Equal(RigidbodyType2D.Static, body.bodyType);
        // Half a second with no line pours nothing: sources wait for the first stroke.
        EngineHost.RunFor(0.5f);
        Assert.Empty(Poured());

        Stroke(new Vector2(-2f, 0f), new Vector2(0f, 0f));

        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Assert.Contains("firstDraw", anim.GetComponentInChildren<Animator>().SetTriggers);
        EngineHost.RunFor(1f);
        // One second after the first line, the single source has poured 15 particles.
        Assert.Equal(15, Poured().Length);
    }

    [Fact]
    public void DrawingInk_StrokesCostInkShortOnesAreRefundedAndLinesBecomeBodies()
    {
        BuildLevel(1);

        // An L-shaped stroke, 2 units across then 1 unit up, leaves between 0.38 and 0.42 ink.
        // That is worth 2 ink stars, and the HUD ink bar matches it to 3 decimals.
        Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f), new Vector2(-1f, 1f));

        GameObject line = Assert.Single(Lines());
        Assert.Equal(100f, line.GetComponent<Rigidbody2D>().mass);
        // Every collider segment of the line is on layer 17, and the line body has a mass of 100.
        Assert.All(line.GetComponentsInChildren<CapsuleCollider2D>(), c => Assert.Equal(17, c.gameObject.layer));
        Assert.InRange(m_Drawer.InkPct, 0.38f, 0.42f);
        Assert.Equal(2, m_Drawer.InkStars());
        Assert.Equal(m_Drawer.InkPct, Get<Image>(m_Hud, "m_InkBar").fillAmount, 3);

        // A 0.05-unit stroke is too short to keep. No second line appears and the ink stays where
        // it was.
        Stroke(new Vector2(3f, 0f), new Vector2(3.05f, 0f));
        Assert.Single(Lines());
        Assert.InRange(m_Drawer.InkPct, 0.38f, 0.42f);
    }

    [Fact]
    public void Drawing_NoLineStartsUnderTheHudOrOnALine_AndThePenShowsTheError()
    {
        BuildLevel(1);
        Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        // A canvas with InterceptInputBehaviour is placed over the screen point of (3,0), so the
        // stroke that starts there draws nothing.
        GameObject button = new GameObject("HintButton", typeof(RectTransform));
        button.AddComponent<Canvas>();
        Vector3 at = Screen(new Vector2(3f, 0f));
        button.transform.position = new Vector3(at.x, at.y, 0f);
        button.AddComponent<InterceptInputBehaviour>();

        Stroke(new Vector2(3f, 0f), new Vector2(3f, 2f));
        Assert.Single(Lines());

        // While drawing is not allowed, a stroke draws nothing and spends no ink.
        float ink = m_Drawer.InkPct;
        m_Drawer.AllowDrawing(false);
        Stroke(new Vector2(-3f, -2f), new Vector2(-1f, -2f));
        Assert.Single(Lines());
        Assert.Equal(ink, m_Drawer.InkPct);
        m_Drawer.AllowDrawing(true);

        // Presses on the first segment of the existing line. No line starts, and both the HUD
        // error container and the pen's error state turn on.
        Input.mousePosition = Screen(Lines()[0].GetComponentInChildren<CapsuleCollider2D>().transform.position);
        Input.PressMouseButton(0);
        EngineHost.Step();
        Assert.Single(Lines());
        Assert.True(Get<GameObject>(m_Hud, "m_ErrorContainer").activeSelf);
        Assert.True((Get<GameObject>(Object.FindObjectOfType<DrawingPen>(), "m_ErrorState")).activeSelf);
    }

    [Fact]
    public void WinAndLose_FilledCupsOpenTheLevelEndAndEmptySourcesReplayTheLevel()
    {
        BonusItem cube = null;
        BuildLevel(1, scene: () => cube = EngineHost.Build<BonusItem>("SugarCube", b => b.gameObject.AddComponent<BoxCollider2D>(), "m_Trans"));
        Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        // The trigger puts the sugar cube into the cup before any liquid does.
        PhysicsHost.Trigger(m_Mugs[0].GetComponent<BoxCollider2D>(), cube.GetComponent<BoxCollider2D>());
        EngineHost.RunFor(0.5f);
        // Ten particles fill the cup's coffee need. The next 2.5 s let the win play out before the
        // end menu is checked.
        PourInto(m_Mugs[0], 10);
        EngineHost.RunFor(2.5f);

        // The sugar cube in the cup adds the fourth star, which flies to the HUD (job 39).
        MenuLevelEnd end = m_End;
        Assert.Equal(GameMenu.MenuStateEnum.Open, end.MenuState);
        // The score is the ink stars plus one for the sugar cube, and it is both shown and saved
        // for level 1.
        Assert.Equal(m_Drawer.InkStars() + 1, end.MenuData.m_Stars);
        Assert.Equal(m_Drawer.InkStars() + 1, Player.CurrentUser.GetStarsForLevel(1));
        Assert.Equal(ColorManager.GetColor("StarActive"), Get<Image>(m_Hud, "m_SugarStar").color);
        // Replay restarts the level in place, the cube back in it (job 68).
        end.ButtonReplayLevel();
        // One frame after replay: the lines are gone and the cube is active again.
        EngineHost.Step();
        Assert.Empty(Lines());
        Assert.True(cube.gameObject.activeSelf);

        // Level 2 with a milk source only. The fail timer stays hidden for 2 s, then shows. The
        // cup cries, the lines clear, ink refills to full and no stars are saved.
        BuildLevel(2, 0, 1);
        Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        GameObject failTimer = Get<Text>(m_Hud, "m_FailTimer").transform.parent.gameObject;
        EngineHost.RunFor(2f);
        Assert.False(failTimer.activeSelf);
        Assert.True(EngineHost.RunUntil(() => failTimer.activeSelf, 300));
        Assert.True(EngineHost.RunUntil(() => m_Mugs[0].GetComponentInChildren<Animator>().SetTriggers.Contains("crying"), 300));
        Assert.True(EngineHost.RunUntil(() => Lines().Length == 0, 300));
        Assert.Equal(1f, m_Drawer.InkPct);
        Assert.Equal(0, Player.CurrentUser.GetStarsForLevel(2));
    }

    [Fact]
    public void InPlaceRestart_PutsCupsClampsAndTheDrawerBackAndClearsLines()
    {
        Clamp clamp = null;
        BuildLevel(1, scene: () => clamp = EngineHost.Build<Clamp>("Clamp", null, "m_Trans", "m_Rigidbody"));
        Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        Vector3 cupAt = m_Mugs[0].transform.position;
        // Moves and turns the cup, the clamp and the drawer away from their starting places so
        // that the restart has something to put back.
        m_Mugs[0].transform.position += new Vector3(2f, -1f, 0f);
        m_Mugs[0].transform.eulerAngles = new Vector3(0f, 0f, 30f);
        clamp.transform.position = new Vector3(5f, 5f, 0f);
        m_Drawer.transform.position = new Vector3(1f, 1f, 0f);

        m_Hud.RestartLevel();
        EngineHost.Step();

        Assert.Equal(cupAt, m_Mugs[0].transform.position);
        Assert.Equal(0f, m_Mugs[0].transform.eulerAngles.z, 3);
        // The clamp was built at the origin, so the restart puts it back at zero.
        Assert.Equal(Vector3.zero, clamp.transform.position);
        Assert.Equal(Vector3.zero, m_Drawer.transform.position);
        Assert.Empty(Lines());
        Assert.Equal(1f, m_Drawer.InkPct);

        // GameStateManager.ReloadLevel restarts in place: no scene load follows (job 21).
        EngineHost.RunFor(0.5f);
        // Half a second later the level and the cup objects still exist, showing that no scene
        // load replaced them.
        Assert.True(m_Level != null && m_Mugs[0] != null);
    }

    [Fact]
    public void PowerUps_BiggerCupExtraInkSlowMotionAndExtraFluid()
    {
        BuildLevel(1);
        // Each power-up item gets one unit, and the ink and fluid power-ups also get their keys.
        foreach (string item in new[] { MenuHud.CUPPOWERUP, MenuHud.INKPOWERUP, MenuHud.SLOPOWERUP, MenuHud.FLUIDPOWERUP })
            Player.UserWallet.AddItemToInventory(item, 1);
        Player.UserWallet.AddKey("InkPow");
        Player.UserWallet.AddKey("FluidPow");
        Stroke(new Vector2(-3f, 0f), new Vector2(-1f, 0f));
        float ink = m_Drawer.InkPct;

        m_Hud.TriggerCupPowerup();
        m_Hud.TriggerInkPowerup();
        m_Hud.TriggerSloMoPowerup();
        m_Hud.TriggerFluidPowerup();
        EngineHost.RunFor(3f);

        // Expected results: the cup scaled to 1.5, ink 0.5 above what the stroke left, time scale
        // at 0.5, more than the 15 particles a plain second pours, and every item spent down to 0.
        Assert.Equal(1.5f, m_Mugs[0].transform.localScale.x, 3);
        Assert.Equal(ink + 0.5f, m_Drawer.InkPct, 3);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Poured().Length > 15);
        Assert.All(new[] { MenuHud.CUPPOWERUP, MenuHud.INKPOWERUP, MenuHud.SLOPOWERUP, MenuHud.FLUIDPOWERUP }, i => Assert.Equal(0, Player.UserWallet.GetItemCount(i)));

        // Leaving the level leaves no slow motion for the next level's pause menu to restore.
        Object.Destroy(m_Level.gameObject);
        EngineHost.Step();
        // Destroying the level puts s_MaxTimeScale back to 1.
        Assert.Equal(1f, LevelManager.s_MaxTimeScale);
    }

    [Fact]
    public void Hints_SuggestedAfterReplaysShownWhenBoughtAndAStrokeSnapsToTheHintLine()
    {
        LineRenderer hint = null;
        BuildLevel(4, scene: () =>
        {
            // A root tagged hint holds a three-point line (-3,0), (-1,0), (-1,2) and a child 10 by
            // 10 collider on layer 19.
            GameObject root = new GameObject("Hint");
            root.tag = "hint";
            hint = new GameObject("HintLine").AddComponent<LineRenderer>();
            hint.transform.SetParent(root.transform);
            hint.positionCount = 3;
            hint.SetPositions(new[] { new Vector3(-3f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(-1f, 2f, 0f) });
            GameObject area = new GameObject("HintCollider");
            area.layer = 19;
            area.transform.SetParent(hint.transform);
            area.AddComponent<BoxCollider2D>().size = new Vector2(10f, 10f);
        });
        GameObject suggestion = Get<GameObject>(m_Hud, "m_HintSuggestion");
        Assert.False(hint.enabled);
        // The suggestion stays hidden through the first three restarts and shows after the third.
        for (int i = 0; i < 3; i++)
        {
            Assert.False(suggestion.activeSelf);
            m_Hud.RestartLevel();
        }
        Assert.True(suggestion.activeSelf);

        Player.UserWallet.AddItemToInventory(MenuHud.HINTPOWERUP, 1);
        Player.UserWallet.AddKey("Hint");
        m_Hud.ShowHint();
        Assert.True(hint.enabled);
        Assert.False(suggestion.activeSelf);
        Assert.True(GameStateManager.Instance.IsHintActive());

        // A rough stroke near the hint. Its first two points snap onto the hint's first two
        // points, and the last point keeps x=-1. Line positions are local, so the line's pivot is
        // added before comparing.
        Stroke(new Vector2(-3.2f, 0.2f), new Vector2(-1.5f, 0.3f), new Vector2(-0.8f, 1.8f));
        LineRenderer line = Lines()[0].GetComponent<LineRenderer>();
        Vector3[] points = new Vector3[line.positionCount];
        line.GetPositions(points);
        Vector3 pivot = line.transform.position;
        Assert.Equal(new Vector2(-3f, 0f), (Vector2)(points[0] + pivot));
        Assert.Equal(new Vector2(-1f, 0f), (Vector2)(points[1] + pivot));
        Assert.Equal(-1f, points.Last().x + pivot.x, 3);
        // After a stroke snaps to it, the hint hides. The next restart shows it again, enabled.
        Assert.False(hint.gameObject.activeSelf);

        m_Hud.RestartLevel();
        Assert.True(hint.gameObject.activeSelf && hint.enabled);
    }
}
