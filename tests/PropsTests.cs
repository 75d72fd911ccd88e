/*
 * Tests the level props and scenery, each on components built in isolation through EngineHost.
 * Liquid tests spawn particles with Pour from the Drop prefab and send contacts to props through
 * PhysicsHost. Live then checks whether LiquidManager still tracks a particle. Props that wait for
 * the first line are released through FirstLine, which runs LevelManager's private setup directly.
 * Rendering, title and background tests check textures, sprites and animator triggers after
 * running simulated time.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 40-44, 46-48 and 51: the level props and the scenery around the puzzle.</summary>
public class PropsTests : GameTest
{
    /// <summary>
    /// Unlike MenusTests.Child, this finds an existing child by name and returns its component
    /// instead of creating one.
    /// </summary>
    static T Child<T>(Component owner, string name) where T : Component
    {
        return owner.transform.Find(name).GetComponent<T>();
    }

    /// <summary>The liquid particle prefab: a LiquidBase with its body, collider and sprite.</summary>
    static LiquidBase Drop()
    {
        // The body and collider let PhysicsHost deliver contacts and let tests read velocity.
        return EngineHost.Build<LiquidBase>("Drop", l =>
        {
            l.gameObject.AddComponent<Rigidbody2D>();
            l.gameObject.AddComponent<CircleCollider2D>();
            l.gameObject.AddComponent<SpriteRenderer>();
        });
    }

    static LiquidBase Pour(LiquidBase drop, Vector3 at)
    {
        // Every call creates a new Spout object at the given point for the particle to spawn from.
        Transform spout = new GameObject("Spout").transform;
        spout.position = at;
        LiquidBase liquid = LiquidManager.SpawnLiquidParticle(drop.gameObject, spout);
        // Each poured particle is coffee.
        liquid.SetLiquidType(LiquidType.liquid_type.COFFEE);
        return liquid;
    }

    static bool Live(LiquidBase liquid)
    {
        // A particle counts as in play only while LiquidManager can find it by its GameObject's
        // instance ID.
        return LiquidManager.GetParticle(liquid.gameObject.GetInstanceID()) != null;
    }

    static T Prop<T>(string name) where T : MonoBehaviour
    {
        // The box collider gives each prop a Collider2D for the PhysicsHost calls.
        return EngineHost.Build<T>(name, p => p.gameObject.AddComponent<BoxCollider2D>());
    }

    /// <summary>LevelManager gathers the level pieces at its Start, and LineDrawer's first line calls its StartFluids.</summary>
    static void FirstLine()
    {
        // The manager is built disabled so Unity does not call its Start; the two private methods
        // are then invoked by reflection in that order.
        LevelManager level = EngineHost.Build<LevelManager>("Level", l => l.enabled = false);
        typeof(LevelManager).GetMethod("InitLevelObjects", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(level, null);
        typeof(LevelManager).GetMethod("StartFluids", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(level, null);
    }

    [Fact]
    public void SinksTakeLiquidOutOfPlay()
    {
        LiquidBase drop = Drop();
        Boundary boundary = Prop<Boundary>("Boundary");
        Magnet magnet = Prop<Magnet>("Magnet");
        LiquidDeleter deleter = Prop<LiquidDeleter>("Deleter");
        // A plain crate and box check what the sinks do to objects that are not liquid.
        BoxCollider2D crate = new GameObject("Crate").AddComponent<BoxCollider2D>();
        BoxCollider2D box = new GameObject("Box").AddComponent<BoxCollider2D>();
        // One step runs the props' first frame before any liquid arrives.
        EngineHost.Step();
        LiquidBase a = Pour(drop, Vector3.up), b = Pour(drop, Vector3.up), c = Pour(drop, Vector3.up);

        PhysicsHost.Trigger(boundary.GetComponent<Collider2D>(), a.GetComponent<Collider2D>());
        PhysicsHost.Trigger(boundary.GetComponent<Collider2D>(), crate);
        PhysicsHost.Collision(magnet.GetComponent<Collider2D>(), b.GetComponent<Collider2D>());
        PhysicsHost.Collision(magnet.GetComponent<Collider2D>(), box);
        PhysicsHost.Collision(deleter.GetComponent<Collider2D>(), c.GetComponent<Collider2D>());
        EngineHost.Step();
        Assert.False(Live(a));
        // The boundary destroys the crate as well, which Unity's overloaded == reports as null.
        // The magnet removes the liquid but leaves the box.
        Assert.True(crate == null);
        Assert.False(Live(b));
        Assert.False(box == null);

        // The deleter removes its particle only after a delay: still live at 0.8 seconds, gone by
        // 1.1.
        EngineHost.RunFor(0.8f);
        Assert.True(Live(c));
        EngineHost.RunFor(0.3f);
        Assert.False(Live(c));
    }

    [Fact]
    public void LiquidDeleterReturnsParticlesSoMixingLogsNoDeadLiquid()
    {
        LiquidBase drop = Drop();
        LiquidDeleter deleter = Prop<LiquidDeleter>("Deleter");
        // A delete time of zero removes the particle within the next 0.1 seconds.
        Set(deleter, "m_DeleteTime", 0f);
        EngineHost.Step();
        LiquidBase a = Pour(drop, Vector3.up), b = Pour(drop, Vector3.up);
        // The two particles collide first so that the deleted one has been part of a mix.
        PhysicsHost.Collision(a.GetComponent<Collider2D>(), b.GetComponent<Collider2D>());

        PhysicsHost.Collision(deleter.GetComponent<Collider2D>(), a.GetComponent<Collider2D>());
        EngineHost.RunFor(0.1f);

        Assert.False(Live(a));
        // Returning the particle through the deleter must not produce the "Someone is destroying
        // liquid" log line.
        Assert.DoesNotContain(Application.Log, line => line.Contains("Someone is destroying liquid"));
    }

    [Fact]
    public void TeleporterMovesParticleToExitAndPushesAlongIt()
    {
        LiquidBase drop = Drop();
        LiquidTeleporter teleporter = Prop<LiquidTeleporter>("Teleporter");
        Transform exit = teleporter.transform.Find("m_ExitPoint");
        exit.position = new Vector3(4f, 2f, 0f);
        // Rotating 90 degrees about z turns the exit's x axis to world up, the direction the
        // particle is expected to leave in.
        exit.rotation = Quaternion.AngleAxis(90f, Vector3.forward);
        EngineHost.Step();
        LiquidBase liquid = Pour(drop, Vector3.up);
        Rigidbody2D body = liquid.GetComponent<Rigidbody2D>();
        // The particle enters moving left, so any upward speed afterwards comes from the exit.
        body.velocity = new Vector2(-3f, 0f);

        PhysicsHost.Trigger(teleporter.GetComponent<Collider2D>(), liquid.GetComponent<Collider2D>());
        // The particle is moved onto the exit point in the same call as the trigger.
        Assert.Equal(exit.position, liquid.transform.position);
        EngineHost.RunFor(0.05f);

        Assert.InRange(body.velocity.x, -0.001f, 0.001f);
        Assert.True(body.velocity.y > 0f);
    }

    [Fact]
    public void BombFuseBurnsWhileLiquidTouchesThenBlastPushesBodiesInside()
    {
        LiquidBase drop = Drop();
        BombExploder bomb = EngineHost.Build<BombExploder>("Bomb", b =>
        {
            b.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            b.transform.Find("m_Collider").gameObject.AddComponent<CircleCollider2D>();
            // A linear falloff from 1 at the centre to 0 at the edge.
            Set(b, "m_ForceFalloff", AnimationCurve.Linear(0f, 1f, 1f, 0f));
        }, "m_Trans");
        Collider2D shell = Child<CircleCollider2D>(bomb, "m_Collider");
        CircleCollider2D blast = Child<CircleCollider2D>(bomb, "m_ExplosionRad");
        Animator anim = Child<Animator>(bomb, "m_Anim");
        Rigidbody2D crate = new GameObject("Crate").AddComponent<Rigidbody2D>();
        // The crate sits 0.3 to the right of the bomb, so the blast should push it along +x only.
        crate.transform.position = new Vector3(0.3f, 0f, 0f);
        Collider2D crateCollider = crate.gameObject.AddComponent<BoxCollider2D>();
        EngineHost.Step();
        LiquidBase liquid = Pour(drop, Vector3.up);
        Collider2D liquidCollider = liquid.GetComponent<Collider2D>();

        PhysicsHost.Collision(liquidCollider, shell);
        EngineHost.RunFor(0.7f);
        // Contact is broken for one step and then made again.
        PhysicsHost.Collision(liquidCollider, shell, PhysicsHost.Phase.Exit);
        EngineHost.Step();
        PhysicsHost.Collision(liquidCollider, shell);
        EngineHost.RunFor(0.7f);
        // After 0.7 seconds of renewed contact there is no blast, although 0.7 + 0.7 would exceed
        // the 1.1 that does set it off below. So breaking contact resets the fuse.
        Assert.DoesNotContain("blowUp", anim.SetTriggers);
        EngineHost.RunFor(0.4f);
        Assert.Contains("blowUp", anim.SetTriggers);
        Assert.False(blast.enabled);

        // Firing the animation event is what enables the blast radius, which is off until then.
        Child<AnimationEventTriggerer>(bomb, "m_Triggerer").TriggerEvent();
        Assert.True(blast.enabled);
        PhysicsHost.Trigger(blast, crateCollider);
        EngineHost.RunFor(0.1f);

        Assert.True(crate.velocity.x > 0f);
        Assert.InRange(crate.velocity.y, -0.001f, 0.001f);
        // After pushing the crate, the blast collider is off again and the shell object is hidden.
        Assert.False(blast.enabled);
        Assert.False(shell.gameObject.activeSelf);
    }

    [Fact]
    public void ClampHoldsItsObjectUntilItsDelayAfterTheFirstLine()
    {
        Clamp clamp = EngineHost.Build<Clamp>("Clamp", c =>
        {
            Set(c, "m_ReleaseDelay", 2f);
            Set(c, "m_TriggerName", "open");
            c.transform.Find("m_HeldObject").gameObject.AddComponent<Rigidbody2D>();
        }, "m_Trans");
        Rigidbody2D held = Child<Rigidbody2D>(clamp, "m_HeldObject");
        GameObject timer = clamp.transform.Find("m_TimerObject").gameObject;
        // Time alone does not start the clamp. Before the first line the object stays static and
        // the timer shows the full 2.
        EngineHost.RunFor(0.5f);
        Assert.Equal(RigidbodyType2D.Static, held.bodyType);
        Assert.Equal("2", Child<Text>(clamp, "m_TimerText").text);

        FirstLine();
        Assert.Equal(RigidbodyType2D.Static, held.bodyType);
        // One second after the first line the timer reads 1. After 2.1 seconds the body turns
        // dynamic, the "open" trigger fires and the timer hides.
        EngineHost.RunFor(1f);
        Assert.Equal("1", Child<Text>(clamp, "m_TimerText").text);
        Assert.Equal(RigidbodyType2D.Static, held.bodyType);
        EngineHost.RunFor(1.1f);

        Assert.Equal(RigidbodyType2D.Dynamic, held.bodyType);
        Assert.Contains("open", Child<Animator>(clamp, "m_Anim").SetTriggers);
        Assert.False(timer.activeSelf);
    }

    [Fact]
    public void DelayPhysicsHoldsBodyStaticUntilTheFirstLineAndAgainOnReplay()
    {
        DelayPhysics prop = EngineHost.Build<DelayPhysics>("Crate", d =>
        {
            Rigidbody2D own = d.gameObject.AddComponent<Rigidbody2D>();
            // The body starts kinematic and tilted 20 degrees.
            own.bodyType = RigidbodyType2D.Kinematic;
            Set(d, "m_Rigidbody", own);
            d.transform.eulerAngles = new Vector3(0f, 0f, 20f);
        }, "m_Trans");
        Rigidbody2D body = prop.GetComponent<Rigidbody2D>();
        EngineHost.Step();
        // After the first step the body is held static.
        Assert.Equal(RigidbodyType2D.Static, body.bodyType);

        FirstLine();
        // The first line gives back the body type the body had when built.
        Assert.Equal(RigidbodyType2D.Kinematic, body.bodyType);
        body.rotation = 75f;
        // Reset holds the body static again and restores the built rotation of 20 degrees after
        // the test turned it to 75.
        prop.Reset();
        Assert.Equal(RigidbodyType2D.Static, body.bodyType);
        Assert.Equal(20f, body.rotation, 3);
    }

    [Fact]
    public void LiquidTexturesAreScreenSizedAndBoundToTheMaterials()
    {
        QualityManager.Apply();
        // The particle textures take their size from this 1080 by 2340 screen.
        Screen.SetResolution(1080, 2340, true);
        Camera main = new GameObject("Main Camera").AddComponent<Camera>();
        main.gameObject.tag = "MainCamera";
        main.transform.position = new Vector3(0f, 0f, -10f);
        Material liquid = new Material(), normals = new Material();
        // The machine is placed 10 in front of the camera.
        RenderTextureManager manager = EngineHost.Build<RenderTextureManager>("Machine", r =>
        {
            Set(r, "m_LiquidMaterial", liquid);
            Set(r, "m_LiquidMaterialNoNormals", new Material());
            Set(r, "m_ParticleNormalMaterial", normals);
            r.transform.localPosition = new Vector3(0f, 0f, 10f);
        });

        RenderTexture colour = RenderTextureManager.GetParticleTexture();
        // The colour texture matches the screen size, uses ARGB32 and is already created.
        Assert.Equal((1080, 2340, RenderTextureFormat.ARGB32, true), (colour.width, colour.height, colour.format, colour.IsCreated()));
        Assert.Same(colour, Child<Camera>(manager, "m_ParticleCamera").targetTexture);
        Assert.Equal(-2f, Child<Camera>(manager, "m_ParticleCamera").depth);
        // The liquid material samples the colour and normal textures; the normal material samples
        // the colour texture.
        Assert.Same(colour, liquid.GetTexture("_RenderTex1"));
        Assert.Same(RenderTextureManager.GetParticleNormalTexture(), liquid.GetTexture("_RenderTex2"));
        Assert.Same(colour, normals.GetTexture("_RenderTex1"));
        Assert.Same(liquid, Child<MeshRenderer>(manager, "LiquidQuad").material);
        Assert.InRange(Child<Transform>(manager, "m_CoffeeMachineCenter").localScale.x, 1.218f, 1.22f);

        Camera fx = null;
        ChocolateEffectController chocolate = EngineHost.Build<ChocolateEffectController>("Chocolate", c =>
        {
            // The FX camera is set up inside the build callback so that its size and position are
            // in place when the controller publishes them as shader globals.
            fx = Child<Camera>(c, "m_FxCamera");
            fx.orthographicSize = 3f;
            fx.transform.position = new Vector3(1f, 2f, -5f);
        });
        Assert.Same(fx.targetTexture, Shader.GetGlobalTexture("_ChocolateRenderTex"));
        Assert.Equal(256, fx.targetTexture.width);
        Assert.Equal(new Vector4(1f, 2f, -5f, 0f), Shader.GetGlobalVector("_CameraPosition"));
        Assert.Equal(3f, Shader.GetGlobalFloat("_CameraSize"));

        // Destroying the manager releases its texture after the next step, since Unity destroys
        // objects at the end of the frame.
        Object.Destroy(manager.gameObject);
        EngineHost.Step();
        Assert.False(colour.IsCreated());
    }

    [Fact]
    public void TitleShowsLastWorldCheersAndSpraysBothLiquids()
    {
        // Last level 5 is expected to select the diner render.
        Player.CurrentUser.m_LastLevel = 5;
        LiquidBase drop = Drop();
        TitlePageBG title = EngineHost.Build<TitlePageBG>("Title", t =>
        {
            t.transform.position = new Vector3(0f, 5f, 0f);
            Set(Child<TitleEmitter>(t, "m_MilkEmitter"), "m_LiquidPrefab", drop);
            Set(Child<TitleEmitter>(t, "m_CoffeeEmitter"), "m_LiquidPrefab", drop);
            Set(Child<TitleEmitter>(t, "m_CoffeeEmitter"), "m_LiquidType", LiquidType.liquid_type.COFFEE);
            Set(Child<TitleEmitter>(t, "m_MilkEmitter"), "m_LiquidType", LiquidType.liquid_type.MILK);
            // Only the coffee emitter is limited, to three particles.
            Set(Child<TitleEmitter>(t, "m_CoffeeEmitter"), "m_EmissionLimit", 3);
        }, "m_LiquidPrefab");
        EngineHost.RunFor(1f);
        Assert.Equal("Render_Diner", Child<Image>(title, "m_Render").sprite.name);
        Assert.DoesNotContain("happy", Child<Animator>(title, "m_Anim").SetTriggers);
        // Nothing sprays and the "happy" trigger does not fire until Emit is called.
        Assert.DoesNotContain(Object.FindObjectsOfType<LiquidBase>(), Live);

        title.Emit();
        EngineHost.RunFor(2f);

        Assert.Contains("happy", Child<Animator>(title, "m_Anim").SetTriggers);
        LiquidBase[] spray = Object.FindObjectsOfType<LiquidBase>().Where(Live).ToArray();
        // Three pure coffee particles, the emitter's limit, and between 10 and 20 pure milk ones
        // in two seconds, all moving right.
        Assert.Equal(3, spray.Count(l => l.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE) == 1f));
        Assert.InRange(spray.Count(l => l.GetLiquidPcts().GetPercent(LiquidType.liquid_type.MILK) == 1f), 10, 20);
        Assert.All(spray, l => Assert.True(l.GetComponent<Rigidbody2D>().velocity.x > 0f));
    }

    [Fact]
    public void WorldBackgroundFollowsTheLastPlayedLevel()
    {
        // Last level 4 shows the diner background and 0 the cafe.
        Player.CurrentUser.m_LastLevel = 4;
        LoadWorldBG background = EngineHost.Build<LoadWorldBG>("Background");
        Image image = background.GetComponent<Image>();
        Assert.Equal("BG_Diner", image.sprite.name);

        Player.CurrentUser.m_LastLevel = 0;
        // Turning the object off and on makes the background read the last level again.
        background.gameObject.SetActive(false);
        background.gameObject.SetActive(true);
        Assert.Equal("BG_Cafe", image.sprite.name);
    }

    [Fact]
    public void DevToolsLoadStartSceneAndPlaceOneDeflectorUnderTheSource()
    {
        EngineHost.Build<MattTestSceneController>("Dev");
        EngineHost.Step();
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
        // Escape loads start_scene; the assertion is made after two steps.
        EngineHost.Step();
        Assert.Equal("start_scene", SceneManager.GetActiveScene().name);

        GameObject deflector = new GameObject("Prop_TriDeflector");
        FluidSource source = EngineHost.Build<FluidSource>("Source", s => Set(s, "m_TriDeflectorPrefab", deflector), "m_TriDeflectorPrefab", "m_LiquidPrefab", "m_Trans");
        BoxCollider2D floor = new GameObject("Floor").AddComponent<BoxCollider2D>();
        // The floor is put on layer 11, ten wide and one high.
        floor.gameObject.layer = 11;
        floor.size = new Vector2(10f, 1f);
        floor.transform.position = new Vector3(0f, -4f, 2f);
        MethodInfo create = typeof(FluidSource).GetMethod("CreateDeflector", BindingFlags.Instance | BindingFlags.NonPublic);
        // The first deflector is placed over the floor at y -4. The floor then moves to -2 and the
        // method runs again.
        create.Invoke(source, null);
        floor.transform.position = new Vector3(0f, -2f, 2f);
        create.Invoke(source, null);

        Transform placed = source.transform.Find("Prop_TriDeflector(Clone)");
        // The deflector lands on the moved floor's top edge: centre -2 plus half its height gives
        // -1.5, at the floor's z of 2. Only one deflector remains.
        Assert.Equal(new Vector3(0f, -1.5f, 2f), placed.position);
        Assert.Single(source.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Prop_TriDeflector"));
    }

    [Fact]
    public void RecordingHintsSavesEachDrawnLineUnderHintParentUntilReplay()
    {
        Camera main = new GameObject("Main Camera").AddComponent<Camera>();
        main.gameObject.tag = "MainCamera";
        main.transform.position = new Vector3(0f, 0f, -10f);
        GameObject surface = new GameObject("DrawSurface");
        surface.layer = 10;
        // A large box on layer 10 gives the drawer's ray something to hit.
        surface.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 0.1f);
        UI.LineDrawer drawer = EngineHost.Build<UI.LineDrawer>("Drawer", null, "m_Trans");
        EngineHost.Step();
        // Hint recording is switched on after the drawer's first step.
        drawer.m_DrawHints = true;

        Input.mousePosition = main.WorldToScreenPoint(new Vector3(-1f, 0f, 0f));
        Input.PressMouseButton(0);
        // The mouse moves from x -1 to +1 in 21 steps of 0.1 while the button is held.
        for (int i = 0; i <= 20; i++)
        {
            Input.mousePosition = main.WorldToScreenPoint(new Vector3(-1f + i * 0.1f, 0f, 0f));
            EngineHost.Step();
        }
        EngineHost.RunFor(0.1f);
        Input.ReleaseMouseButton(0);
        EngineHost.Step();

        GameObject hints = GameObject.Find("hint_parent");
        // The drawn line is saved as a single LineRenderer under hint_parent, tagged hint, with
        // its ends near -1 and +1.
        Assert.Equal("hint", hints.tag);
        LineRenderer hint = Assert.Single(hints.GetComponentsInChildren<LineRenderer>());
        Vector3[] points = new Vector3[hint.positionCount];
        hint.GetPositions(points);
        Assert.InRange(points.First().x, -1.01f, -0.99f);
        Assert.InRange(points.Last().x, 0.99f, 1.01f);

        // Reset clears the saved hints. They are gone after one step, because Unity destroys
        // objects at the end of the frame.
        drawer.Reset();
        EngineHost.Step();
        Assert.Empty(hints.GetComponentsInChildren<LineRenderer>());
    }
}
