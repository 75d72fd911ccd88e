/*
 * Tests the liquid simulation: FluidSource timing and flow, LiquidManager pooling and mixing,
 * trail sprites, Mug requirements and reactions, the sugar-cube bonus, FXManager pooling and star
 * haptics. DropPrefab builds a deactivated template drop. Pour spawns from that template through
 * the pool and then types the drop, as a source does. Cup builds a mug with the children and
 * renderer list it reads. Private fields are set and read by name through Set and Get. Several
 * tests count live drops with FindObjectsOfType, which skips the inactive template.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using DarkTonic.MasterAudio;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FluidsTests : GameTest
{
    /// <summary>The liquid drop prefab as a scene holds the reference: a body, a collider, a sprite and, when asked, trail sprites.</summary>
    static GameObject DropPrefab(int trailSprites = 0)
    {
        LiquidBase drop = EngineHost.Build<LiquidBase>("Drop", l =>
        {
            l.gameObject.AddComponent<Rigidbody2D>();
            l.gameObject.AddComponent<CircleCollider2D>();
            l.gameObject.AddComponent<SpriteRenderer>();
            LiquidTrail.Properties trail = new LiquidTrail.Properties { particles = new LiquidTrail.Particle[trailSprites] };
            for (int i = 0; i < trailSprites; i++)
            {
                GameObject sprite = new GameObject("Trail" + i);
                sprite.transform.SetParent(l.transform, false);
                SpriteRenderer r = sprite.AddComponent<SpriteRenderer>();
                trail.particles[i] = new LiquidTrail.Particle { transform = sprite.transform, renderer = r, normalRenderer = r };
            }
            // The trail sprites are handed to the drop through its private m_TrailProperties
            // field.
            Set(l, "m_TrailProperties", trail);
        });
        // The template is deactivated, so FindObjectsOfType does not count it among the poured
        // drops.
        drop.gameObject.SetActive(false);
        return drop.gameObject;
    }

    /// <summary>A particle poured as FluidSource pours it: spawned from the pool, then typed.</summary>
    static LiquidBase Pour(GameObject prefab, LiquidType.liquid_type type, float x = 0f)
    {
        Transform spout = new GameObject("Spout").transform;
        // Drops appear at height 2; the trail test checks that its sprites stay at that height.
        spout.position = new Vector3(x, 2f, 0f);
        LiquidBase drop = LiquidManager.SpawnLiquidParticle(prefab, spout);
        // The drop is spawned first and typed after, so a reused drop takes the new type.
        drop.SetLiquidType(type);
        return drop;
    }

    static Mug Cup()
    {
        return EngineHost.Build<Mug>("Cup", m =>
        {
            m.gameObject.AddComponent<Rigidbody2D>();
            m.gameObject.AddComponent<BoxCollider2D>();
            new GameObject("Whitener", typeof(CoffeeWhitener)).transform.SetParent(m.transform, false);
            MeshRenderer body = new GameObject("Body", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            body.transform.SetParent(m.transform, false);
            // The body mesh is added to the mug's renderer list, which is where the cup material
            // is read from.
            Get<List<MeshRenderer>>(m, "m_CupRenderers").Add(body);
        }, "m_Trans");
    }

    [Fact]
    public void FluidSourceCountsDownItsDelayThenPoursAtItsFlowRate()
    {
        GameObject prefab = DropPrefab();
        FluidSource source = EngineHost.Build<FluidSource>("CoffeeSource", s =>
        {
            Set(s, "m_LiquidPrefab", prefab.GetComponent<LiquidBase>());
            Set(s, "m_FlowRate", 10f);
        }, "m_LiquidPrefab", "m_Trans");
        Get<Transform>(source, "m_SpawnLocation").position = new Vector3(1f, 3f, 0f);
        List<FluidSource> emptied = new List<FluidSource>();
        // A 1.2-second delay and 5 drops. After 0.5 seconds, 0.7 seconds are left and the timer
        // shows 1.
        source.UpdateDispensing(1.2f, 5, s => emptied.Add(s));
        source.StartFluid();

        EngineHost.RunFor(0.5f);
        Assert.Equal("1", Get<Text>(source, "m_TimerText").text);
        Assert.Empty(Object.FindObjectsOfType<LiquidBase>());

        EngineHost.RunFor(1f);
        Assert.False(Get<GameObject>(source, "m_Timer").activeSelf);
        // By 1.5 seconds the timer is hidden, and 0.3 seconds of flow at 10 per second have given
        // about 3 drops.
        Assert.InRange(Object.FindObjectsOfType<LiquidBase>().Length, 2, 4);
        Assert.Empty(emptied);

        EngineHost.RunUntil(() => emptied.Count > 0, 300);
        LiquidBase[] drops = Object.FindObjectsOfType<LiquidBase>();
        Assert.Equal(5, drops.Length);
        Assert.All(drops, d => Assert.Equal(1f, d.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE)));
        // Every drop sits 0.1 to either side of the spawn point at x = 1.
        Assert.All(drops, d => Assert.Equal(0.1f, Mathf.Abs(d.transform.position.x - 1f), 3));
        Assert.Same(source, emptied[0]);
        EngineHost.RunFor(0.5f);
        // Half a second after emptying, the callback has still fired only once.
        Assert.Single(emptied);

        // A refill pours half as much again; a replay pours the level's amount alone.
        source.RefillLiquid();
        Assert.True(EngineHost.RunUntil(() => emptied.Count == 2, 600));
        // Seven drops: the first 5 plus 2 from the refill.
        Assert.Equal(7, Object.FindObjectsOfType<LiquidBase>().Length);
        LiquidManager.Instance.ClearLiquid();
        source.Reset();
        source.StartFluid();
        Assert.True(EngineHost.RunUntil(() => emptied.Count == 3, 600));
        // After the clear and reset, the fresh pour gives the level's 5 drops again.
        Assert.Equal(5, Object.FindObjectsOfType<LiquidBase>().Length);
    }

    [Fact]
    public void LiquidManagerReusesPooledParticlesAndTakesBackFallenOnes()
    {
        GameObject prefab = DropPrefab();
        LiquidBase a = Pour(prefab, LiquidType.liquid_type.COFFEE);
        LiquidBase b = Pour(prefab, LiquidType.liquid_type.MILK);
        int idA = a.gameObject.GetInstanceID();
        Assert.NotSame(a, b);
        // Live particles are looked up by their GameObject's instance ID.
        Assert.Same(a, LiquidManager.GetParticle(idA));

        a.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -5f);
        // The drop is returned while it still has speed, so the reuse below can show that the
        // speed is reset.
        LiquidManager.DestroyLiquidParticle(a.gameObject);
        Assert.False(a.gameObject.activeSelf);
        Assert.Null(LiquidManager.GetParticle(idA));

        LiquidBase c = Pour(prefab, LiquidType.liquid_type.MILK);
        // The next pour reuses the returned object. It comes back active, at rest, and fully milk.
        Assert.Same(a, c);
        Assert.True(c.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, c.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(1f, c.GetLiquidPcts().GetPercent(LiquidType.liquid_type.MILK));
        Assert.Equal(0f, c.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE));

        b.transform.position = new Vector3(0f, -1f, 0f);
        // A drop moved down to y −1 is taken back on the next step.
        EngineHost.Step();
        Assert.False(b.gameObject.activeSelf);
        Assert.Null(LiquidManager.GetParticle(b.gameObject.GetInstanceID()));

        GameObject pebble = new GameObject("Pebble");
        // An object with no particle on it is destroyed outright. Unity destroys at the end of the
        // frame, which is why the check waits one step.
        LiquidManager.DestroyLiquidParticle(pebble);
        LiquidManager.Instance.ClearLiquid();
        EngineHost.Step();
        Assert.True(pebble == null);
        // ClearLiquid deactivates every pooled drop.
        Assert.False(c.gameObject.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<LiquidBase>());
    }

    [Fact]
    public void TouchingParticlesAverageTheirSharesAndColour()
    {
        GameObject prefab = DropPrefab();
        LiquidBase coffee = Pour(prefab, LiquidType.liquid_type.COFFEE);
        LiquidBase milk = Pour(prefab, LiquidType.liquid_type.MILK);
        LiquidBase apart = Pour(prefab, LiquidType.liquid_type.COFFEE);

        PhysicsHost.Collision(coffee.GetComponent<Collider2D>(), milk.GetComponent<Collider2D>());
        EngineHost.Step();

        Assert.Equal(0.5f, coffee.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE));
        Assert.Equal(0.5f, milk.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE));
        // Coffee here shows as (1,0,0) and milk as (0,0,1), so an even mix is (0.5,0,0.5); the
        // drop that touched nothing stays red.
        Assert.Equal(new Color(0.5f, 0f, 0.5f), milk.GetComponent<SpriteRenderer>().color);
        Assert.Equal(new Color(1f, 0f, 0f), apart.GetComponent<SpriteRenderer>().color);

        // Parted particles stop mixing, even when their pair is kept under the other particle's entry.
        LiquidBase near = Pour(prefab, LiquidType.liquid_type.COFFEE);
        LiquidManager.RegisterCollision(apart, coffee);
        LiquidManager.RegisterCollision(apart, near);
        LiquidManager.DeRegisterCollision(apart, coffee);
        EngineHost.Step();
        // With only its pair to coffee removed, the apart drop still stays pure coffee.
        Assert.Equal(1f, apart.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE));
    }

    [Fact]
    public void TrailSpritesFollowAMovingParticleAndHideWhenItStops()
    {
        // The trail test runs at the Medium quality setting.
        QualityManager.DebugSetQuality(QualityManager.QualitySetting.Medium);
        LiquidBase drop = Pour(DropPrefab(3), LiquidType.liquid_type.COFFEE);
        Rigidbody2D body = drop.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(3f, 0f);
        EngineHost.RunFor(0.3f);

        LiquidTrail.Particle[] sprites = Get<LiquidTrail.Properties>(drop, "m_TrailProperties").particles;
        float x = drop.transform.position.x;
        // Moving right at 3, the sprites trail behind to the left, within 0.4 of the drop, and the
        // first sprite is the nearest.
        Assert.All(sprites, s => Assert.InRange(s.transform.position.x, x - 0.4f, x - 0.01f));
        Assert.All(sprites, s => Assert.Equal(2f, s.transform.position.y, 3));
        Assert.True(sprites[0].transform.position.x > sprites[2].transform.position.x);
        Assert.True(sprites[0].renderer.enabled);

        body.velocity = Vector2.zero;
        EngineHost.RunFor(0.3f);
        // Once the drop stops, its sprites fall onto its position and are hidden.
        Assert.All(sprites, s => Assert.Equal(drop.transform.position, s.transform.position));
        Assert.All(sprites, s => Assert.False(s.renderer.enabled));
    }

    [Fact]
    public void MugCountsCoffeeAndMilkUntilItsRequirementsAreMet()
    {
        GameObject prefab = DropPrefab();
        Mug mug = Cup();
        mug.SetLiquidsRequired(LiquidType.liquid_type.COFFEE, 2);
        mug.SetLiquidsRequired(LiquidType.liquid_type.MILK, 1);
        List<Mug> full = new List<Mug>();
        List<bool> changes = new List<bool>();
        mug.setActions(m => full.Add(m), added => changes.Add(added), (pos, entered) => { });
        EngineHost.Step();
        Collider2D cup = mug.GetComponent<Collider2D>();
        MissingLiquid missingCoffee = Get<MissingLiquid>(mug, "m_MissingCoffee");

        LiquidBase coffee1 = Pour(prefab, LiquidType.liquid_type.COFFEE);
        PhysicsHost.Trigger(cup, coffee1.GetComponent<Collider2D>());
        // The same drop triggering twice counts only once, so coffee is 1 of the 2 needed and the
        // fill is 0.5.
        PhysicsHost.Trigger(cup, coffee1.GetComponent<Collider2D>());
        Assert.Equal(1f, mug.CurrentTypesInMug[LiquidType.liquid_type.COFFEE]);
        Assert.True(missingCoffee.gameObject.activeSelf);
        Assert.Equal(0.5f, Get<Image>(missingCoffee, "m_Fill").fillAmount);

        LiquidBase coffee2 = Pour(prefab, LiquidType.liquid_type.COFFEE);
        PhysicsHost.Trigger(cup, coffee2.GetComponent<Collider2D>());
        Assert.False(missingCoffee.gameObject.activeSelf);
        // Coffee is now met and its indicator hidden, but the mug is not full until the milk
        // arrives.
        Assert.Empty(full);

        LiquidBase milk = Pour(prefab, LiquidType.liquid_type.MILK);
        PhysicsHost.Trigger(cup, milk.GetComponent<Collider2D>());
        Assert.Same(mug, Assert.Single(full));
        // Each of the three drops raised the change callback with true.
        Assert.Equal(new[] { true, true, true }, changes);

        // The whitener lightens the coffee in the cup by the cup's milk share (one third).
        EngineHost.Step();
        Color tint = coffee1.GetComponent<SpriteRenderer>().color;
        // Red (1,0,0) moved a third of the way toward blue (0,0,1) gives r = 2/3 and b = 1/3.
        Assert.Equal(2f / 3f, tint.r, 3);
        Assert.Equal(1f / 3f, tint.b, 3);

        PhysicsHost.Trigger(cup, milk.GetComponent<Collider2D>(), PhysicsHost.Phase.Exit);
        // A drop that leaves the cup takes its type out of the counts, and full is not raised a
        // second time.
        Assert.False(mug.CurrentTypesInMug.ContainsKey(LiquidType.liquid_type.MILK));
        Assert.Single(full);
    }

    [Fact]
    public void MugWearsTheCustomisedFaceAndCupAndReactsToMovesFailureAndHits()
    {
        // A level, whose LineDrawer draws the line that the cup strikes below.
        GameplayTests.Started(1);
        Player.UserWallet.SetCustomizationItem(CustomizationManager.CustomizationType.CupFace, "Face_Cat");
        Mug mug = Cup();
        EngineHost.Step();
        Animator face = Get<Transform>(mug, "m_FaceAnchor").GetComponentInChildren<Animator>();
        Assert.StartsWith("Face_Cat", face.name);
        // A mug at rest starts out with the sleepy trigger.
        Assert.Contains("sleepy", face.SetTriggers);
        Assert.Equal("Cup_Default", Get<List<MeshRenderer>>(mug, "m_CupRenderers")[0].material.name);

        mug.GetComponent<Rigidbody2D>().velocity = new Vector2(1f, 0f);
        EngineHost.Step();
        // Once the cup's body moves, the face is set to scared.
        Assert.Contains("scared", face.SetTriggers);

        mug.TriggerFail();
        Assert.Contains("crying", face.SetTriggers);
        mug.CancelFail();
        Assert.Contains("idle", face.SetTriggers);

        GameplayTests.Stroke(new Vector2(-3f, 2f), new Vector2(-1f, 2f));
        Collider2D line = GameplayTests.Lines().Single().GetComponentInChildren<CapsuleCollider2D>();
        PhysicsHost.Collision(mug.GetComponent<Collider2D>(), line, PhysicsHost.Phase.Enter, new Vector2(0.5f, 0f));
        Assert.False(MasterAudio.IsSoundGroupPlaying("fx_cup_impact"));
        // A hit at speed 0.5 stays silent; a hit at speed 2 plays the impact sound.
        PhysicsHost.Collision(mug.GetComponent<Collider2D>(), line, PhysicsHost.Phase.Enter, new Vector2(2f, 0f));
        Assert.True(MasterAudio.IsSoundGroupPlaying("fx_cup_impact"));
    }

    [Fact]
    public void SugarCubeInACupGivesTheFourthStarAndComesBackOnReplay()
    {
        Mug mug = Cup();
        BonusItem cube = EngineHost.Build<BonusItem>("SugarCube", b => b.gameObject.AddComponent<BoxCollider2D>(), "m_Trans");
        cube.transform.position = new Vector3(0f, 4f, 0f);
        List<bool> bonus = new List<bool>();
        mug.setActions(m => { }, added => { }, (pos, entered) => bonus.Add(entered));
        EngineHost.Step();
        // LevelManager has every level object record its transform when the level starts.
        mug.CacheTransform();
        // The cube records its position at height 4, which Reset restores later.
        cube.CacheTransform();

        cube.transform.position = new Vector3(0f, 1f, 0f);
        PhysicsHost.Trigger(mug.GetComponent<Collider2D>(), cube.GetComponent<Collider2D>());
        // The cube entering the cup reports entered as true once and plays the sugar sound.
        Assert.Equal(new[] { true }, bonus);
        Assert.True(MasterAudio.IsSoundGroupPlaying("fx_sugar_cup"));

        EngineHost.RunFor(FloatPropertyDB.GetFloat("SugarCubeDelay") + 0.1f);
        Assert.False(cube.gameObject.activeSelf);
        Assert.True(Get<GameObject>(mug, "m_StarAnim").activeSelf);
        // After the property's delay the cube hides, the star animation shows, and a single
        // success haptic plays.
        Assert.Equal(new[] { HapticTypes.Success }, MMVibrationManager.Played);

        EngineHost.RunFor(1.2f);
        // After a further 1.2 seconds, the bonus callback fires again, this time with false.
        Assert.Equal(new[] { true, false }, bonus);

        // A replay resets every level object, as ResetManager does.
        mug.Reset();
        cube.Reset();
        Assert.True(cube.gameObject.activeSelf);
        // Reset brings the cube back, active, at its cached position.
        Assert.Equal(new Vector3(0f, 4f, 0f), cube.transform.position);
    }

    [Fact]
    public void EffectPoolNeverHandsOutAnEffectInUseAndKeepsOnlyItsMaximum()
    {
        GameObject pop = EngineHost.Build<ParticleSystem>("Pop").gameObject;
        Transform at = new GameObject("At").transform;
        FXManager.SetMaxOverride(pop, 1);
        FXInstance first = FXManager.Spawn(pop, at);
        // Even with a maximum of 1, the second spawn gets a separate instance and not the one
        // still playing.
        FXInstance second = FXManager.Spawn(pop, at, true, false);
        Assert.NotSame(first, second);
        Assert.True(first.GetComponent<ParticleSystem>().isPlaying);

        second.Stop(true);
        EngineHost.Step();
        // Stopping the instance beyond the maximum destroys it, so it is not kept in the pool.
        Assert.True(second == null);

        EngineHost.RunFor(2.1f);
        Assert.False(first.gameObject.activeSelf);
        // Once the first effect finishes and is deactivated, the pool hands that same instance out
        // again.
        Assert.Same(first, FXManager.Spawn(pop, at));
    }

    [Fact]
    public void VibrationOffSilencesTheHapticsOfTheLevelEndStars()
    {
        EndLevelStarVibrator stars = EngineHost.Build<EndLevelStarVibrator>("Stars");
        stars.ResetStarCount(2, true);
        stars.StarAppeared();
        stars.StarAppeared();
        // With two stars, the first gives a light impact and the last gives a success.
        Assert.Equal(new[] { HapticTypes.LightImpact, HapticTypes.Success }, MMVibrationManager.Played);

        Player.CurrentUser.Settings.m_VibrationOn = false;
        stars.ResetStarCount(2, true);
        stars.StarAppeared();
        Player.CurrentUser.Settings.m_VibrationOn = true;
        // With vibration off, the new star adds no haptic; the setting is switched back on before
        // the assert.
        Assert.Equal(2, MMVibrationManager.Played.Count);
    }
}
