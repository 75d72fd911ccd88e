/*
 * Moves the game between levels and the main menu. The ChangeLevel, LoadLevel and title methods
 * each pick a LevelData or the menu scene and start the ChangeScene coroutine. That coroutine
 * shows a load screen, loads an empty scene to drop everything else, then adds a UI scene and the
 * target scene additively while passing progress to LoadingManager. m_CurrentLevel is the shared
 * cursor: StartLevel sets it, ChangeLevel() steps past it, and ReloadLevel and GetLowestLevel read
 * it, with -1 meaning no level has started yet. Entry to a level is gated by comparing the
 * wallet's star count with the level's PreReque.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using Core;
using TALDAVIO;

public class GameStateManager : Singleton<GameStateManager>
{
	/// <summary>
	/// True only while the current level is flagged as a tutorial and the player has no stars on it
	/// yet; it is recomputed on each StartLevel.
	/// </summary>
	private bool m_IsTutorialLevel;
	/// <summary>
	/// Cleared by ChangeLevel(int), LoadLevel and ChangeSceneToTitle, so a hint lasts only for one
	/// visit to a level.
	/// </summary>
	private bool m_Hint;
	/// <summary>
	/// TransitionScenes keeps yielding while this is true, and only InComplete sets it back to
	/// false.
	/// </summary>
	private bool m_TransitionWait;

	/// <summary>
	/// -1 means no level has been started, so ChangeLevel() then asks for index 0 and requests no
	/// interstitial ad.
	/// </summary>
	private int m_CurrentLevel = -1;

	public string m_OpenMenu = string.Empty;

	/// <summary>
	/// When true, ChangeScene loads asynchronously with gradual progress; when false, it loads
	/// synchronously in two larger steps.
	/// </summary>
	private bool m_SlowLoading = true;

	/// <summary>
	/// Shared by BenchmarkTime and TimeDifference so the load logs show the seconds since the
	/// current load began.
	/// </summary>
	private static float s_LastTimeBenchmark = 0;

	public bool IsTutorial()
	{
		return m_IsTutorialLevel;
	}

	public bool IsHintActive()
	{
		return m_Hint;
	}

	public void SetHintActive()
	{
		m_Hint = true;
	}

	public bool SlowLoading
	{
		get => m_SlowLoading;
		set => m_SlowLoading = value;
	}


	private static void BenchmarkTime()
	{
		s_LastTimeBenchmark = Time.realtimeSinceStartup;
	}

	private static float TimeDifference()
	{
		float difference = Time.realtimeSinceStartup - s_LastTimeBenchmark;
		return difference;
	}

	/// <summary>
	/// Looked up again on each read; ChangeLevel() and ChangeSceneToTitle read it only when
	/// m_CurrentLevel is not -1.
	/// </summary>
	public LevelData CurrentLevelData
	{
		get => LevelDataDB.ByLevelIndex(m_CurrentLevel);
	}

	/// <summary>
	/// Outside the editor the call has no effect, so a build changes the level only through
	/// StartLevel.
	/// </summary>
	public void SetCurrentLevel(int level)
	{
		if (Application.isEditor)
		{
			m_CurrentLevel = level;
		}
	}

	/// <summary>
	/// Steps one index past the current level. For example, from level 4 it requests 5, and if 5 is
	/// missing or locked by stars, ChangeLevel(int) sends the player to the title instead. The ad
	/// uses the world of the level being left.
	/// </summary>
	public void ChangeLevel()
	{
		if (m_CurrentLevel != -1)
		{
			CoffeeAdManager.WatchInterstitialAd(CurrentLevelData.WorldID);
		}
		ChangeLevel(m_CurrentLevel + 1);
	}

	private void StartLevel(LevelData data, bool fromSplash = false)
	{
		m_CurrentLevel = data.LevelIndex;

		m_IsTutorialLevel = false;
		// A tutorial level counts as a tutorial only until the player has earned at least one star
		// on it.
		if (data.IsTutorial && Player.CurrentUser.GetStarsForLevel(data.LevelIndex) <= 0)
		{
			m_IsTutorialLevel = true;
		}
		DifficultyData difficultyData = DifficultyDataDB.Get(data.Difficulty);

		// Passing null when coming from the splash makes SetLoadActive skip choosing a named
		// screen, so no new load screen is shown for that load.
		StartCoroutine(ChangeScene(data.SceneName, fromSplash ? null : difficultyData.LoadScreen));

	}

	public void ChangeLevel(int level)
	{
		m_Hint = false;
		LevelData leveldata = LevelDataDB.ByLevelIndex(level);
		// For example, a PreReque of 30 with 28 stars in the wallet fails this check and the
		// player goes to the title.
		if (leveldata != null && leveldata.PreReque <= Player.UserWallet.GetStarCount()) {
			StartLevel(leveldata);
		} else {
			ChangeSceneToTitle();
		}
	}


	public void ReloadLevel() {
		
		// Restarts the level in place without loading any scene: it resets the ad state, opens and
		// closes the "Reload" screen, and asks ResetManager to restore the level objects.
		LevelData data = LevelDataDB.ByLevelIndex(m_CurrentLevel);
		if (data == null)
		{
			Debug.LogError("GameStateManager.ReloadLevel() No data for current level " + m_CurrentLevel);

			if (Application.isEditor)
			{
				// In the editor, a level with no data is reloaded by re-entering the active scene
				// through ChangeScene.
				StartCoroutine(ChangeScene(SceneManager.GetActiveScene().name, "Default"));
			}
		}
		else
		{
			CoffeeAdManager.IncrementAdTriggers();
			CoffeeAdManager.SetBannerAdState(false);
			CoffeeAdManager.SetSquareBannerAdState(false);

			// Turning the screen on selects and shows the "Reload" entry; the next line hides it
			// again in the same call.
			LoadingManager.Instance.SetLoadActive(true, "Reload");
			LoadingManager.Instance.SetLoadActive(false, "Reload");

			// ResetManager must already have had LogResetables called for this level, because
			// Reset uses the LevelManager stored there.
			ResetManager.Instance.Reset();

			AudioManager.Instance.SetGameState(AudioManager.GameState.GAMESTATE_GAMEPLAY_START);
		}
	}

	public void LoadLevel(int level, bool fromSplash = false)
	{
		m_Hint = false;
		LevelData leveldata = LevelDataDB.ByLevelIndex(level);
		// Uses the same star gate as ChangeLevel(int), but on failure it loads a fallback level
		// instead of the title.
		if (leveldata != null && leveldata.PreReque <= Player.UserWallet.GetStarCount())
		{
			StartLevel(leveldata, fromSplash);
		}
		else
		{
			// Stores the fallback as the player's last level before loading it.
			Player.CurrentUser.m_LastLevel = GetLowestLevel();
			LoadLevel(Player.CurrentUser.m_LastLevel);
		}
	}

	/// <summary>
	/// Scans indexes 0 up to, but not including, m_CurrentLevel and returns the earliest one with
	/// the fewest nonzero stars. Starting starCount at 4 lets any count from 1 to 3 qualify. For
	/// example, stars 3, 1, 2, 1 on levels 0 to 3 give level 1, because the later tie does not beat
	/// it. If no level qualifies, the result is 1.
	/// </summary>
	public int GetLowestLevel()
	{
		int lowLevel = 1;
		int starCount = 4;
		for(int i = 0; i < m_CurrentLevel; i++)
		{
			int stars = Player.CurrentUser.GetStarsForLevel(i);
			if(stars > 0 && starCount > stars)
			{
				starCount = stars;
				lowLevel = i;
			}
		}

		return lowLevel;
	}

	public void LoadTitle()
	{
		AudioManager.Instance.SetGameState(AudioManager.GameState.GAMESTATE_MENU);
		StartCoroutine(ChangeScene("Scenes/MainMenu", null));
	}

	/// <summary>
	/// Loads in single mode right away, bypassing ChangeScene and its load screen.
	/// </summary>
	public void LoadVelcro()
	{
		SceneManager.LoadScene("Scenes/velcroScene");
	}

	public void ChangeSceneToTitle()
	{
		if(m_CurrentLevel != -1)
		{
			CoffeeAdManager.WatchInterstitialAd(CurrentLevelData.WorldID);
		}
		m_Hint = false;
		AudioManager.Instance.SetGameState(AudioManager.GameState.GAMESTATE_MENU);
		StartCoroutine(ChangeScene("Scenes/MainMenu"));
	}

	private void InComplete()
	{
		m_TransitionWait = false;
	}

	/// <summary>
	/// Yields one frame at a time until InComplete clears m_TransitionWait.
	/// </summary>
	IEnumerator TransitionScenes()
	{
		m_TransitionWait = true;
		while (m_TransitionWait)
		{
			yield return null;
		}
	}

	IEnumerator ChangeScene(string scene, string loadScreen = "Default")
	{
		// Every scene other than the main menu, including "Scenes/Empty", gets LevelUI.
		string uiScene = Str.Equals(scene, "Scenes/MainMenu") ? "MenuUI" : "LevelUI";

		LoadingManager.Instance.SetLoadActive(true, loadScreen);

		BenchmarkTime();
		Debug.Log("[GameStateManager] Starting Load");

		LoadingManager.Instance.SetLoadPercent(0);
		// Yielding a frame lets the load screen draw before the blocking load below.
		yield return null;
		LoadingManager.Instance.SetLoadPercent(0.05f);

		Debug.Log(Str.Build("[GameStateManager] Loading empty scene started ", TimeDifference().ToString()));
		// A single-mode load unloads every other scene, so the additive loads that follow start
		// from only the empty scene.
		SceneManager.LoadScene("Scenes/Empty");
		Debug.Log(Str.Build("[GameStateManager] Loading empty scene done ", TimeDifference().ToString()));

		LoadingManager.Instance.SetLoadPercent(0.1f);
		yield return null;
		LoadingManager.Instance.SetLoadPercent(0.2f);

		if (m_SlowLoading)
		{
			Debug.Log("[GameStateManager] Loading UI Scene " + uiScene + " starting " + TimeDifference().ToString());
			// Each async load's progress, from 0 to 1, is mapped into its own band: the UI scene
			// uses 0.2 to 0.4 and the level uses 0.5 to 0.7. For example, UI progress of 0.5 shows
			// 0.3.
			AsyncOperation uiAsync = SceneManager.LoadSceneAsync(uiScene, LoadSceneMode.Additive);
			while (!uiAsync.isDone)
			{
				float progress = uiAsync.progress;
				Debug.Log("[GameStateManager] Loading UI Scene " + uiScene + " " + progress);

				LoadingManager.Instance.SetLoadPercent(Mathf.Lerp(0.2f, 0.4f, progress));

				yield return null;
			}
			Debug.Log("[GameStateManager] Loading UI Scene " + uiScene + " done " + TimeDifference().ToString());

			LoadingManager.Instance.SetLoadPercent(0.4f);
			yield return null;
			LoadingManager.Instance.SetLoadPercent(0.5f);

			Debug.Log("[GameStateManager] Loading Scene " + scene + " starting " + TimeDifference().ToString());
			AsyncOperation async = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
			while (!async.isDone)
			{
				float progress = async.progress;
				Debug.Log("[GameStateManager] Loading Scene " + scene + " " + progress);

				LoadingManager.Instance.SetLoadPercent(Mathf.Lerp(0.5f, 0.7f, progress));
				yield return null;
			}
			Debug.Log("[GameStateManager] Loading Scene " + scene + " done " + TimeDifference().ToString());

			LoadingManager.Instance.SetLoadPercent(0.7f);
			yield return null;
			LoadingManager.Instance.SetLoadPercent(0.8f);
			yield return null;
			LoadingManager.Instance.SetLoadPercent(0.9f);
			yield return null;
			LoadingManager.Instance.SetLoadPercent(1);
			yield return null;
		}
		else
		{
			Debug.Log("[GameStateManager] Loading UI Scene " + uiScene + " starting " + TimeDifference().ToString());
			SceneManager.LoadScene(uiScene, LoadSceneMode.Additive);
			Debug.Log("[GameStateManager] Loading UI Scene " + uiScene + " done " + TimeDifference().ToString());

			LoadingManager.Instance.SetLoadPercent(0.5f);
			yield return null;
			LoadingManager.Instance.SetLoadPercent(0.75f);

			Debug.Log("[GameStateManager] Loading Scene " + scene + " starting " + TimeDifference().ToString());
			SceneManager.LoadScene(scene, LoadSceneMode.Additive);
			Debug.Log("[GameStateManager] Loading Scene " + scene + " done " + TimeDifference().ToString());

			LoadingManager.Instance.SetLoadPercent(1);
			yield return null;
		}

		Debug.Log("[GameStateManager] Loading Complete " + TimeDifference().ToString() + " Seconds");

		// Turning off hides whichever screen is current, because SetLoadActive hides on off
		// whatever name is passed.
		LoadingManager.Instance.SetLoadActive(false, "Default");
	}

	/// <summary>
	/// Saves only when the app pauses, not when it resumes.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause) {
			Player.SavePlayer();
		}
	}

	void OnApplicationQuit()
	{
		Player.SavePlayer();
	}

    
}
