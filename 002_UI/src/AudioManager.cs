/*
 * Plays and stops all game audio through MasterAudio and an AudioMixer, and keeps the scene down
 * to a single AudioListener. SetGameState drives mixer snapshots, background music and the
 * ambience layer. While the state is gameplay, Update runs looping sounds for the marker, cup
 * filling and liquid contact. Gameplay code feeds these loops by calling UpdateMarkerSound,
 * UpdateCupFillState and UpdateLiquidContact, and Update reads those values once per frame. In any
 * other state, Update stops and clears every gameplay loop on each frame.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class AudioManager : Singleton<AudioManager>
{
	// Types

	public enum ButtonSoundType
	{
		BUTTON_GENERIC,
	}

	public enum GameState
	{
		GAMESTATE_INIT,
		GAMESTATE_MENU,
		GAMESTATE_GAMEPLAY_START,
		GAMESTATE_GAMEPLAY,
		GAMESTATE_GAMEPLAY_END,
	}

	// Constants

	private const float m_startMarkerVelocity = 0.03f;
	/// <summary>
	/// The marker loop starts at or above the start velocity and stops only below this lower value.
	/// Between the two, a playing loop keeps playing and a stopped loop stays stopped.
	/// </summary>
	private const float m_stopMarkerVelocity = 0.015f;
	private const float m_maxMarkerVelocity = 0.5f;
	/// <summary>
	/// Update multiplies the marker velocity by this every frame. With no new input, a delta of 0.1
	/// becomes 0.05, then 0.025, then 0.0125, so the loop stops on the fourth frame.
	/// </summary>
	private const float m_markerVelocitySmoothing = 0.5f;
	/// <summary>
	/// Seconds of unscaled time without a rise in fill level before the cup-fill loop fades out.
	/// </summary>
	private const float m_cupFillTimeout = 0.15f;
	/// <summary>
	/// Seconds after the last UpdateLiquidContact call before the liquid loop fades out.
	/// </summary>
	private const float m_liquidContactTimeout = 0.5f;
	/// <summary>
	/// Sets the length of m_ambienceLayers, so every layer index passed to the ambience methods
	/// must be below this.
	/// </summary>
	private const int m_numAmbientLayers = 1;

	// Member Variables

	private string m_musicId = String.Empty;

	private GameState				m_gameState;
	private AudioMixer				m_mixer;
	private AudioListener			m_audioListener;
	private PlayerSaveSettings		m_settings;
	private float					m_curMarkerVelocity;
	private PlaySoundResult			m_markerPlaySoundResult;
	private PlaySoundResult			m_music;
	private float					m_curCupFillState;
	private float					m_lastCupFillState;
	private float					m_cupFillTimer;
	private PlaySoundResult			m_cupFillPlaySoundResult;
	private float					m_liquidContactTimer;
	private PlaySoundResult			m_liquidContactPlaySoundResult;
	private Rigidbody2D				m_mugBody;
	/// <summary>
	/// One playing result per ambience layer. A null entry means nothing is tracked on that layer.
	/// </summary>
	private PlaySoundResult[]		m_ambienceLayers	= new PlaySoundResult[m_numAmbientLayers];

	// Public Methods

	public AudioManager()
	{
	}

	/// <summary>
	/// The prefab must be instantiated before MasterAudio.GroupBuses is read, because the mixer is
	/// taken from the first bus. Player.CurrentUser must already be loaded, because its settings
	/// are applied here.
	/// </summary>
	private void Awake()
	{
		// Create our local prefabs.
		GameObject masterAudioPrefab = Instantiate(Resources.Load("Audio/CoffeeAudio") as GameObject);

		// Setup our mix group to be clean headroom.
		m_mixer = MasterAudio.GroupBuses[0].mixerChannel.audioMixer;
		// With unscaled time, snapshot transitions and fades keep running while Time.timeScale is
		// zero.
		m_mixer.updateMode = AudioMixerUpdateMode.UnscaledTime;

		// Setup our snapshot information.
		m_settings = Player.CurrentUser.Settings;
		// The saved music and effects toggles are applied straight to the mixer at startup.
		SetMusicEnabled(m_settings.m_MusicOn);
		SetSFXEnabled(m_settings.m_FXOn);

		// Create singletons here..
		GameObject audioListener = new GameObject( "AudioListener" );
		m_audioListener = audioListener.AddComponent<AudioListener>();
		// Parenting the listener under this object keeps it alive for as long as the manager
		// lives.
		m_audioListener.gameObject.transform.SetParent( gameObject.transform, true );

		// Clear out our ambience sound array.
		for( int i = 0; i < m_numAmbientLayers; ++i )
		{
			m_ambienceLayers[i] = null;
		}

		// Register for SceneManager.sceneLoaded so that additional AudioListeners can be removed.
		SceneManager.sceneLoaded += OnSceneLoaded;
		// sceneLoaded only covers later loads, so this call handles listeners that already exist
		// when Awake runs.
		RemoveAdditionalAudioListeners();
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		RemoveAdditionalAudioListeners();
	}

	private void RemoveAdditionalAudioListeners()
	{
		AudioListener[] audioListeners = FindObjectsOfType<AudioListener>();
		foreach (AudioListener listener in audioListeners)
		{
			if (listener != m_audioListener)
			{
				// Extra listeners are disabled rather than destroyed, so their GameObjects stay
				// intact.
				listener.enabled = false;
				Debug.LogWarning("Please remove all audio listeners from your scenes. The audio listener will be created and maintained by AudioManager.cs. Disabling additional listeners found.");
			}
		}
	}

	public void SetMusicEnabled( bool enable )
	{
		// The exposed mixer parameters are in decibels: 0 leaves the group at full level and -100
		// silences it.
		m_mixer.SetFloat( "MusicVolume", enable ? 0 : -100 );
	}

	public void SetSFXEnabled( bool enable )
	{
		m_mixer.SetFloat( "SfxVolume", enable ? 0 : -100 );
	}

	private void Update()
	{
		// Looping gameplay sounds are only driven in the gameplay state. GAMEPLAY_END falls
		// through to the reset branch.
		if( m_gameState == GameState.GAMESTATE_GAMEPLAY )
		{
			// Handle drawing marker sound.
			if( m_curMarkerVelocity >= m_startMarkerVelocity && m_markerPlaySoundResult == null )
			{
				m_markerPlaySoundResult = MasterAudio.PlaySound( "ui_marker_loop" );
				if( m_markerPlaySoundResult != null && m_markerPlaySoundResult.SoundPlayed )
				{
					// Starting at a random point up to 8 seconds in keeps repeated strokes from
					// always sounding the same.
					m_markerPlaySoundResult.ActingVariation.JumpToTime( UnityEngine.Random.Range(0.0f, 8.0f ) );
					m_markerPlaySoundResult.ActingVariation.AdjustVolume( 0 );
					m_markerPlaySoundResult.ActingVariation.FadeToVolume( 1, 0.2f );
				}
			}
			else if( m_curMarkerVelocity < m_stopMarkerVelocity && m_markerPlaySoundResult != null )
			{
				if( m_markerPlaySoundResult.ActingVariation != null && m_markerPlaySoundResult.ActingVariation.IsPlaying )
				{
					m_markerPlaySoundResult.ActingVariation.FadeOutNow();
				}
				m_markerPlaySoundResult = null;
			}
			// The decay runs after the start/stop checks, so a single input is heard for at least
			// one frame.
			m_curMarkerVelocity *= m_markerVelocitySmoothing;

			// Handle filling cup sound.
			if( m_curCupFillState < m_lastCupFillState && m_cupFillTimer <= 0.0f ) // reset case.
			{
				m_lastCupFillState = 0.0f;
			}
			// Any rise restarts the timeout. A new sound is only started when the previous pour
			// had already timed out.
			if( m_curCupFillState > m_lastCupFillState ) // Handle pouring
			{
				if( m_cupFillTimer <= 0.0f )
				{
					m_cupFillPlaySoundResult = MasterAudio.PlaySound( "fx_cup_fill" );
					if( m_cupFillPlaySoundResult != null && m_cupFillPlaySoundResult.SoundPlayed )
					{
						// The clip position follows the fill level, capped at 1. For example, a
						// fill of 0.4 starts the clip at 3.0 seconds.
						m_cupFillPlaySoundResult.ActingVariation.JumpToTime( Mathf.Min( m_curCupFillState, 1.0f ) * 7.5f );
						m_cupFillPlaySoundResult.ActingVariation.AdjustVolume( 0 );
						m_cupFillPlaySoundResult.ActingVariation.FadeToVolume( 1, 0.2f );
					}
				}
				m_lastCupFillState = m_curCupFillState;
				m_cupFillTimer = m_cupFillTimeout;
			}
			if( m_cupFillTimer > 0.0f )
			{
				// Unscaled delta keeps the timeout running while the game is paused by time scale.
				m_cupFillTimer -= Time.unscaledDeltaTime;
				if( m_cupFillTimer <= 0.0f && m_cupFillPlaySoundResult != null )
				{
					if( m_cupFillPlaySoundResult.ActingVariation != null && m_cupFillPlaySoundResult.ActingVariation.IsPlaying )
					{
						m_cupFillPlaySoundResult.ActingVariation.FadeOutNow();
					}
					m_cupFillPlaySoundResult = null;
				}
			}

			// Handle liquid roll
			if( m_liquidContactTimer > 0.0f )
			{
				// The loop keeps playing while calls to UpdateLiquidContact keep resetting the
				// timer. About 0.5 seconds after the last call it fades and is cleared. On the
				// next call it restarts at a random point up to 2 seconds in.
				m_liquidContactTimer -= Time.unscaledDeltaTime;
				if( m_liquidContactTimer <= 0.0f && m_liquidContactPlaySoundResult != null )
				{
					if( m_liquidContactPlaySoundResult.ActingVariation != null && m_liquidContactPlaySoundResult.ActingVariation.IsPlaying )
					{
						m_liquidContactPlaySoundResult.ActingVariation.FadeOutNow();
					}
					m_liquidContactPlaySoundResult = null;
				}
				else if( m_liquidContactTimer > 0.0f && m_liquidContactPlaySoundResult == null )
				{
					m_liquidContactPlaySoundResult = MasterAudio.PlaySound( "fx_liquid_flow_loop" );
					if( m_liquidContactPlaySoundResult != null && m_liquidContactPlaySoundResult.SoundPlayed )
					{
						m_liquidContactPlaySoundResult.ActingVariation.JumpToTime( UnityEngine.Random.Range( 0.0f, 2.0f ) );
						m_liquidContactPlaySoundResult.ActingVariation.AdjustVolume( 0 );
						m_liquidContactPlaySoundResult.ActingVariation.FadeToVolume( 1, 0.2f );
					}
				}
			}

			// Handle Mug Fall Sound.
			if( m_mugBody != null )
			{
				// A downward speed above 5 units per second plays the fall sound. Clearing the
				// body then stops any repeat until the next GAMEPLAY_START finds the mug again.
				if( m_mugBody.velocity.y < -5.0f )
				{
					PlaySound( "fx_cup_fall" );
					m_mugBody = null;
				}
			}
		}
		else
		{
			// Reset sounds.
			ResetGameplaySounds();
		}
	}

	/// <summary>
	/// Runs from Update on every frame outside gameplay and from SetGameState. Each loop fades only
	/// if it is actually playing, and its reference is cleared either way so Update can start a
	/// fresh one later.
	/// </summary>
	private void ResetGameplaySounds()
	{
		// Stop marker sound.
		if( m_markerPlaySoundResult != null && m_markerPlaySoundResult.ActingVariation != null && m_markerPlaySoundResult.ActingVariation.IsPlaying )
		{
			m_markerPlaySoundResult.ActingVariation.FadeOutNow();
		}
		m_markerPlaySoundResult = null;

		// Stop filling cup sound.
		if( m_cupFillPlaySoundResult != null && m_cupFillPlaySoundResult.ActingVariation != null && m_cupFillPlaySoundResult.ActingVariation.IsPlaying )
		{
			m_cupFillPlaySoundResult.ActingVariation.FadeOutNow();
		}
		m_cupFillPlaySoundResult = null;

		// Stop liquid sound.
		if( m_liquidContactPlaySoundResult != null && m_liquidContactPlaySoundResult.ActingVariation != null && m_liquidContactPlaySoundResult.ActingVariation.IsPlaying )
		{
			m_liquidContactPlaySoundResult.ActingVariation.FadeOutNow();
		}
		m_liquidContactPlaySoundResult = null;

		// Stops named gameplay groups that this class does not track through a result.
		StopSound( "fx_vacuum_loop" );
		StopSound( "fx_donut_confused" );
		StopSound( "fx_coffee_pour" );
		StopSound( "fx_cream_pour" );
		m_liquidContactTimer = 0.0f;

		// Reset Cup fill state.
		m_cupFillTimer = 0.0f;
		m_lastCupFillState = 0.0f;
		m_curCupFillState = 0.0f;
	}

	/// <summary>
	/// Negative fade times pick defaults: no fade-in override, and a 0.1-second fade-out of the old
	/// track. Asking for the current id does nothing while that track is still playing.
	/// </summary>
	private void TransitionToMusic( string newId, float fadeInTime = -1.0f, float fadeOutTime = -1.0f )
	{
		if( newId != m_musicId )
		{
			if( m_music != null && m_music.ActingVariation != null )
			{
				if( fadeOutTime >= 0.0f )
				{
					m_music.ActingVariation.FadeOutNow( fadeOutTime );
				}
				else
				{
					m_music.ActingVariation.FadeOutNow( 0.1f ); // fixed short fade out if we're changing music.
				}
			}
			m_music = PlaySound( newId, fadeInTime );
			m_musicId = newId;
		}
		else if( ( m_music != null && m_music.ActingVariation != null && m_music.ActingVariation.IsPlaying == false ) || m_music == null || m_music.ActingVariation == null )
		{
			// The same id is requested again, but its track has ended or was never tracked, so it
			// is started again.
			m_music = PlaySound( newId, fadeInTime );
			m_musicId = newId;
		}
	}

	/// <summary>
	/// A negative fade time falls back to 0.1 seconds. The default of zero fades out immediately.
	/// </summary>
	private void StopMusic( float fadeOutTime = 0.0f )
	{
		if( m_music != null && m_music.ActingVariation != null )
		{
			if( fadeOutTime >= 0.0f )
			{
				m_music.ActingVariation.FadeOutNow( fadeOutTime );
			}
			else
			{
				m_music.ActingVariation.FadeOutNow( 0.1f );
			}
		}
		// Clearing the id means a later TransitionToMusic with the previous id starts it again.
		m_musicId = String.Empty;
	}

	/// <summary>
	/// The old sound on the layer fades out before the new one starts. A negative fadeOutTime uses
	/// the variation's own default fade-out.
	/// </summary>
	private void TransitionToAmbience( int layerIdx, string newId, float fadeInTime, float fadeOutTime = -1.0f )
	{
		if( m_ambienceLayers[layerIdx] != null && m_ambienceLayers[layerIdx].ActingVariation != null )
		{
			if( m_ambienceLayers[layerIdx].ActingVariation.SoundGroupName == newId && m_ambienceLayers[layerIdx].ActingVariation.IsPlaying )
			{
				// The layer is left alone if it is already playing the requested group, so
				// repeated gameplay states do not restart the ambience.
				return;
			}
			
			if( fadeOutTime >= 0.0f )
			{
				m_ambienceLayers[layerIdx].ActingVariation.FadeOutNow( fadeOutTime );
			}
			else
			{
				m_ambienceLayers[layerIdx].ActingVariation.FadeOutNow();
			}
		}
		m_ambienceLayers[layerIdx] = PlaySound( newId, fadeInTime );
	}

	private void StopAmbience( float fadeOutTime = 0.0f)
	{
		for( int i = 0; i < m_numAmbientLayers; ++i )
		{
			if( m_ambienceLayers[i] != null && m_ambienceLayers[i].ActingVariation != null )
			{	
				m_ambienceLayers[i].ActingVariation.FadeOutNow( fadeOutTime );
				m_ambienceLayers[i] = null;
			}
		}
	}

	private void StopAmbience( int layerIdx, float fadeOutTime = 0.0f)
	{
		if( m_ambienceLayers[layerIdx] != null && m_ambienceLayers[layerIdx].ActingVariation != null )
		{
			m_ambienceLayers[layerIdx].ActingVariation.FadeOutNow( fadeOutTime );
			m_ambienceLayers[layerIdx] = null;
		}
	}

	/// <summary>
	/// GAMEPLAY_START is stored as GAMEPLAY, so calling it again from gameplay still passes the
	/// equality check and resets the sounds. The field starts at GAMESTATE_INIT, so a first call
	/// with INIT returns early and starts no menu music.
	/// </summary>
	public void SetGameState( GameState state )
	{
		if( m_gameState == state )
		{
			return;
		}

		switch( state )
		{
			case GameState.GAMESTATE_INIT:
			case GameState.GAMESTATE_MENU:
			{
				// Set snapshot to menu.
				m_mixer.FindSnapshot( "Menu" ).TransitionTo( 2.0f );

				// Set music.
				TransitionToMusic( "ms_bgm" );

				// Stop ambient sounds.
				StopAmbience( 2.0f );
			}
			break;
			case GameState.GAMESTATE_GAMEPLAY_START:
			case GameState.GAMESTATE_GAMEPLAY:
			case GameState.GAMESTATE_GAMEPLAY_END:
			{
				if( state == GameState.GAMESTATE_GAMEPLAY_START )
				{
					ResetGameplaySounds();
					state = GameState.GAMESTATE_GAMEPLAY;
					Mug mug = FindObjectOfType<Mug>();
					if( mug != null )
					{
						// The mug's body is captured here for the fall check in Update. It is null
						// if no Mug exists.
						m_mugBody = mug.GetComponent<Rigidbody2D>();
					}
					else
					{
						m_mugBody = null;
					}
				}
				if( state == GameState.GAMESTATE_GAMEPLAY_END )
				{
					ResetGameplaySounds();
				}

				// Set snapshot to gameplay.
				m_mixer.FindSnapshot( "Gameplay" ).TransitionTo( 2.0f );

				// Play all ambient sounds.
				TransitionToAmbience( 0, "am_kitchen", 2.0f );
			}
			break;
		}

		m_gameState = state;
	}

	/// <summary>
	/// An empty name returns an empty result instead of calling MasterAudio.
	/// </summary>
	public PlaySoundResult PlaySound( string name, float fadeInTime = -1.0f )
	{
		if( name == string.Empty )
		{
			return new PlaySoundResult();
		}

		PlaySoundResult playSoundResult = null;

		// A non-negative fade time is written onto every variation of the group and turns off
		// random start. These settings stay on the variations for later plays of that group.
		if( fadeInTime >= 0.0f )
		{
			List<MasterAudio.AudioInfo> audioInfos = MasterAudio.GetAllVariationsOfGroup( name );
			foreach( MasterAudio.AudioInfo info in audioInfos )
			{
				info.Variation.useFades = true;
				info.Variation.fadeInTime = fadeInTime;
				info.Variation.useRandomStartTime = false;
			}
		}

		playSoundResult = MasterAudio.PlaySound( name );

		return playSoundResult;
	}

	/// <summary>
	/// Passes the delay to MasterAudio. An empty name returns an empty result.
	/// </summary>
	public PlaySoundResult PlaySoundDelayed(string name, float delay)
	{
		if (name == string.Empty)
		{
			return new PlaySoundResult();
		}

		PlaySoundResult playSoundResult = null;

		playSoundResult = MasterAudio.PlaySound(name, 1.0f, null, delay);

		return playSoundResult;

	}

	/// <summary>
	/// Matching is case-insensitive and uses substrings, so one name can trigger several sounds.
	/// For example, "InkCup" plays both the liquid sound and the cup sound. Both "fluid" and "ink"
	/// map to the liquid sound, and PlaySoundIfNotPlaying keeps it from stacking.
	/// </summary>
	public void PlayItemCollectSound( string itemName )
	{
		// We always want to play the general buy sound.
		PlaySound( "ui_shop_buy_generic" );
		if( itemName.ToLower().Contains( "cash" ) )
		{
			PlaySoundIfNotPlaying( "ui_collect_cash" );
		}
		if( itemName.ToLower().Contains( "fluid" ) )
		{
			PlaySoundIfNotPlaying( "ui_shop_buy_liquid" );
		}
		if( itemName.ToLower().Contains( "ink" ) )
		{
			PlaySoundIfNotPlaying( "ui_shop_buy_liquid" );
		}
		if( itemName.ToLower().Contains( "hint" ) )
		{
			PlaySoundIfNotPlaying( "ui_shop_buy_hint" );
		}
		if( itemName.ToLower().Contains( "cup" ) )
		{
			PlaySoundIfNotPlaying( "ui_shop_buy_cup" );
		}
	}

	public void PlaySoundIfNotPlaying( string name )
	{
		if( MasterAudio.IsSoundGroupPlaying( name ) == false )
		{
			MasterAudio.PlaySoundAndForget( name );
		}
	}

	public void StopSound( string name )
	{
		MasterAudio.StopAllOfSound( name );
	}

	public void PlayButtonSound( ButtonSoundType tpe = ButtonSoundType.BUTTON_GENERIC)
	{
		switch( tpe )
		{
			case ButtonSoundType.BUTTON_GENERIC:
			{
				MasterAudio.PlaySoundAndForget( "ui_button_generic" );
			}
			break;
		}
		
	}

	public void UpdateMarkerSound( float drawnDelta )
	{
		// Keeping the maximum means several calls in one frame count as the largest stroke. Update
		// then decays that value.
		m_curMarkerVelocity = Mathf.Max( m_curMarkerVelocity, drawnDelta );
	}

	public void UpdateCupFillState( float fillPercent )
	{
		m_curCupFillState = fillPercent;
	}

	public void UpdateLiquidContact()
	{
		// Every call pushes the fade-out of the liquid loop back by the full timeout.
		m_liquidContactTimer = m_liquidContactTimeout;
	}

	public GameState GetGameState()
	{
		return m_gameState;
	}
}
