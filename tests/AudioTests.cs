/*
 * Tests AudioManager against the MasterAudio and audio mixer test doubles. Saved music and sound
 * settings reach the mixer volumes. Only one listener stays enabled. Game states switch snapshots
 * and looping groups. Gameplay loops keep playing only while their per-frame feeds go on. Named
 * one-shots play, and PlaySoundBehaviour plays on animator states. Each test starts with the
 * player data cleared. Checks on playback read MasterAudio's group state directly.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs 15-18 on the MasterAudio and audio mixer stand-ins.</summary>
public class AudioTests : GameTest
{
    public AudioTests()
    {
        Player.SetPlayerData(null);
    }

    static AudioMixer Mixer
    {
        // Every assertion on volume or snapshot goes through the mixer behind the first group bus.
        get { return MasterAudio.GroupBuses[0].mixerChannel.audioMixer; }
    }

    static bool Playing(string group)
    {
        return MasterAudio.IsSoundGroupPlaying(group);
    }

    [Fact]
    public void SavedSettingsMuteTheMixerAndOneListenerIsKept()
    {
        AudioListener sceneListener = EngineHost.Build<AudioListener>("Main Camera");
        Player.CurrentUser.Settings.m_MusicOn = false;
        // The setting is saved and the player data in memory is dropped, so AudioManager has to
        // take the value from storage.
        Player.SavePlayer();
        Player.SetPlayerData(null);

        AudioManager audio = AudioManager.Instance;
        // Music switched off sets the music volume to -100; effects left on stay at 0.
        Assert.True(Mixer.GetFloat("MusicVolume", out float music) && music == -100f);
        Assert.True(Mixer.GetFloat("SfxVolume", out float sfx) && sfx == 0f);
        Assert.Equal(AudioMixerUpdateMode.UnscaledTime, Mixer.updateMode);
        // Creating AudioManager disables the listener that the scene already had.
        Assert.False(sceneListener.enabled);

        SceneManager.LoadScene("LevelUI", LoadSceneMode.Additive);
        EngineHost.Build<AudioListener>("Level Camera");
        EngineHost.Step();
        // Once the additive scene brings a second camera listener and a frame runs, one enabled
        // listener is left, and it sits under AudioManager.
        AudioListener kept = Assert.Single(Object.FindObjectsOfType<AudioListener>(), l => l.enabled);
        Assert.Same(audio.transform, kept.transform.parent);
    }

    [Fact]
    public void MenuPlaysMusicAndGameplayAddsTheKitchenAmbience()
    {
        AudioManager audio = AudioManager.Instance;
        audio.SetGameState(AudioManager.GameState.GAMESTATE_MENU);
        Assert.Equal("Menu", Mixer.CurrentSnapshot.name);
        Assert.True(Playing("ms_bgm"));
        Assert.False(Playing("am_kitchen"));

        audio.SetGameState(AudioManager.GameState.GAMESTATE_GAMEPLAY_START);
        // GAMEPLAY_START is a passing state; the manager moves straight on to GAMEPLAY.
        Assert.Equal(AudioManager.GameState.GAMESTATE_GAMEPLAY, audio.GetGameState());
        Assert.Equal("Gameplay", Mixer.CurrentSnapshot.name);
        Assert.True(Playing("am_kitchen"));
        Assert.True(MasterAudio.GetAllVariationsOfGroup("am_kitchen")[0].Variation.useFades);

        audio.SetGameState(AudioManager.GameState.GAMESTATE_MENU);
        // The kitchen loop fades out, so it needs a little over two seconds before it counts as
        // stopped.
        EngineHost.RunFor(2.1f);
        Assert.False(Playing("am_kitchen"));
        Assert.True(Playing("ms_bgm"));
    }

    [Fact]
    public void GameplayLoopsFollowTheirFeedsAndFadeAfterTheirTimeouts()
    {
        GameObject cup = new GameObject("Mug");
        Rigidbody2D body = cup.AddComponent<Rigidbody2D>();
        // The Mug component is disabled so that its own update does not run. The fall sound then
        // depends only on the manager reading the cup's body.
        cup.AddComponent<Mug>().enabled = false;
        AudioManager audio = AudioManager.Instance;
        audio.SetGameState(AudioManager.GameState.GAMESTATE_GAMEPLAY_START);

        audio.UpdateMarkerSound(0.12f);
        audio.UpdateCupFillState(0.4f);
        audio.UpdateLiquidContact();
        EngineHost.Step();
        Assert.True(Playing("ui_marker_loop"));
        Assert.True(Playing("fx_cup_fill"));
        // A fill state of 0.4 sets the fill variation's position to 3.
        Assert.Equal(3f, MasterAudio.GetAllVariationsOfGroup("fx_cup_fill")[0].Variation.Position);
        Assert.True(Playing("fx_liquid_flow_loop"));

        // The marker speed halves every frame; the fill and the contact time out after 0.15 s and 0.5 s.
        EngineHost.RunFor(0.3f);
        Assert.False(Playing("ui_marker_loop"));
        Assert.False(Playing("fx_cup_fill"));
        Assert.True(Playing("fx_liquid_flow_loop"));
        // Now 0.6 seconds have passed, which is beyond the contact's 0.5-second timeout, so the
        // flow loop stops.
        EngineHost.RunFor(0.3f);
        Assert.False(Playing("fx_liquid_flow_loop"));

        Assert.False(Playing("fx_cup_fall"));
        // A downward speed of 6 on the cup's body starts the fall sound on the next frame.
        body.velocity = new Vector2(0f, -6f);
        EngineHost.Step();
        Assert.True(Playing("fx_cup_fall"));

        // A marker loop stopped from outside is let go when the marker slows and when a round starts.
        audio.UpdateMarkerSound(0.12f);
        EngineHost.Step();
        // Once the loop is stopped from outside, the manager still has to drop its hold on it, or
        // the next marker feed would not start it again.
        audio.StopSound("ui_marker_loop");
        EngineHost.RunFor(0.3f);
        audio.UpdateMarkerSound(0.12f);
        EngineHost.Step();
        Assert.True(Playing("ui_marker_loop"));
        audio.StopSound("ui_marker_loop");
        audio.SetGameState(AudioManager.GameState.GAMESTATE_GAMEPLAY_START);
        audio.UpdateMarkerSound(0.12f);
        EngineHost.Step();
        Assert.True(Playing("ui_marker_loop"));
    }

    [Fact]
    public void OneShotsPlayByNameAndAnimatorStatesPlayTheirSound()
    {
        AudioManager audio = AudioManager.Instance;
        // This one item id plays three groups, the generic buy, cash collect and liquid buy
        // sounds, and leaves the hint sound silent.
        audio.PlayItemCollectSound("Powerup_ExtraFluid_Cash");
        Assert.True(Playing("ui_shop_buy_generic"));
        Assert.True(Playing("ui_collect_cash"));
        Assert.True(Playing("ui_shop_buy_liquid"));
        Assert.False(Playing("ui_shop_buy_hint"));

        audio.PlayButtonSound();
        Assert.True(Playing("ui_button_generic"));
        Assert.True(audio.PlaySoundDelayed("fx_bomb", 0.5f).SoundPlayed);
        audio.StopSound("ui_collect_cash");
        Assert.False(Playing("ui_collect_cash"));
        // An empty group name plays nothing and returns no acting variation.
        Assert.Null(audio.PlaySound(string.Empty).ActingVariation);

        PlaySoundBehaviour onEnter = ScriptableObject.CreateInstance<PlaySoundBehaviour>();
        onEnter.soundId = "ui_popup";
        // With no start time set, entering the state plays the sound at once.
        onEnter.OnStateEnter(null, new AnimatorStateInfo(0f), 0);
        Assert.True(Playing("ui_popup"));

        PlaySoundBehaviour looped = ScriptableObject.CreateInstance<PlaySoundBehaviour>();
        looped.soundId = "fx_tick";
        looped.startTime = 0.5f;
        looped.OnStateEnter(null, new AnimatorStateInfo(0f), 0);
        // With startTime 0.5, a state time of 0.3 is still too early; 0.6 passes it and the sound
        // starts.
        looped.OnStateUpdate(null, new AnimatorStateInfo(0.3f), 0);
        Assert.False(Playing("fx_tick"));
        looped.OnStateUpdate(null, new AnimatorStateInfo(0.6f), 0);
        Assert.True(Playing("fx_tick"));
    }

    [Fact]
    public void DelayedAnimatorSoundStopsOnStateExit()
    {
        PlaySoundBehaviour looped = ScriptableObject.CreateInstance<PlaySoundBehaviour>();
        looped.soundId = "fx_tick";
        looped.startTime = 0.5f;
        looped.stopOnStateExit = true;
        looped.OnStateEnter(null, new AnimatorStateInfo(0f), 0);
        // The sound starts at 0.6, so the exit has something to stop.
        looped.OnStateUpdate(null, new AnimatorStateInfo(0.6f), 0);
        looped.OnStateExit(null, new AnimatorStateInfo(0.7f), 0);
        Assert.False(Playing("fx_tick"));
    }
}
