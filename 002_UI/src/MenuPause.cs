/*
 * Shows the in-game pause popup. OnSetup freezes time and sets the ad areas and the effects, music
 * and vibration toggles from the player's settings. Store, world and customization buttons queue a
 * menu name in GameStateManager and then go home. MenuMain.OnUpdate opens that menu on the title
 * screen. OnClosed resumes time at the level's maximum scale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MenuPauseData : IMenuData {
	public int m_Level;
	public Action m_Reset;
	public Action m_Quit;
}

public class MenuPause : PopupMenu<MenuPauseData>, IMenuAdController {
	[SerializeField] private Text m_Level;
	[SerializeField] private GameObject m_AdButton;

	[SerializeField] private GameObject m_AdSpaceMiddle;
	[SerializeField] private GameObject m_AdSpace;
	[SerializeField] private GameObject m_AdSpaceX;
	[Header("Settings")]
	[SerializeField] private GameObject m_FXOff;
	[SerializeField] private GameObject m_MusicOff;
	[SerializeField] private GameObject m_VibrationOff;
	[SerializeField] private GameObject m_FXOn;
	[SerializeField] private GameObject m_MusicOn;
	[SerializeField] private GameObject m_VibrationOn;

	private MenuPauseData m_MenuData;
	
	// Use this for initialization
	protected override void OnSetup(MenuPauseData menuData) {
		m_MenuData = menuData;

		m_FXOff.SetActive(!Player.CurrentUser.Settings.m_FXOn);
		m_MusicOff.SetActive(!Player.CurrentUser.Settings.m_MusicOn);
		m_VibrationOff.SetActive(!Player.CurrentUser.Settings.m_VibrationOn);

		m_FXOn.SetActive(Player.CurrentUser.Settings.m_FXOn);
		m_MusicOn.SetActive(Player.CurrentUser.Settings.m_MusicOn);
		m_VibrationOn.SetActive(Player.CurrentUser.Settings.m_VibrationOn);

		m_Level.text = LocUtil.Localize("Sheet1/Pause_Level", menuData.m_Level.ToString());
		Time.timeScale = 0f;

		// Without the no-ads purchase, the iPhone X check picks which of the two ad areas is
		// shown.
		m_AdSpaceMiddle.SetActive(!Player.UserWallet.PurchasedNoAds);
		m_AdSpace.SetActive(!Player.UserWallet.PurchasedNoAds && !MenuManager.IsIphoneX());
		m_AdSpaceX.SetActive(!Player.UserWallet.PurchasedNoAds && MenuManager.IsIphoneX());
		m_AdButton.SetActive(!Player.UserWallet.PurchasedNoAds);
	}

	protected override void OnClosed() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		Time.timeScale = LevelManager.s_MaxTimeScale;
	}

	/// <summary>
	/// The caller's quit action runs before the scene change; it is called without a null check, so
	/// it must be supplied.
	/// </summary>
	public void ButtonHome() {
		m_MenuData.m_Quit();

		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Singleton<GameStateManager>.Instance.ChangeSceneToTitle();
	}

	public void ButtonWorld() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Singleton<GameStateManager>.Instance.m_OpenMenu = "world";
		ButtonHome();
	}

	/// <summary>
	/// The caller's reset action runs before the level reloads and the popup closes.
	/// </summary>
	public void ButtonReset() {
		m_MenuData.m_Reset();

		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Singleton<GameStateManager>.Instance.ReloadLevel();

		CloseMenu();
	}

	public void ButtonStore() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Singleton<GameStateManager>.Instance.m_OpenMenu = "store";
		ButtonHome();
	}

	public void ButtonCustom() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Singleton<GameStateManager>.Instance.m_OpenMenu = "customization";
		ButtonHome();
	}

	/// <summary>
	/// Each toggle flips the saved setting, swaps its on/off icons, and tells the audio manager.
	/// Vibration has no audio call.
	/// </summary>
	public void ClickFX() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Player.CurrentUser.Settings.m_FXOn = !Player.CurrentUser.Settings.m_FXOn;
		m_FXOff.SetActive(!Player.CurrentUser.Settings.m_FXOn);
		m_FXOn.SetActive(Player.CurrentUser.Settings.m_FXOn);
		Singleton<AudioManager>.Instance.SetSFXEnabled(Player.CurrentUser.Settings.m_FXOn);
	}

	public void ClickMusic() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Player.CurrentUser.Settings.m_MusicOn = !Player.CurrentUser.Settings.m_MusicOn;
		m_MusicOff.SetActive(!Player.CurrentUser.Settings.m_MusicOn);
		m_MusicOn.SetActive(Player.CurrentUser.Settings.m_MusicOn);
		Singleton<AudioManager>.Instance.SetMusicEnabled(Player.CurrentUser.Settings.m_MusicOn);
	}

	public void ClickVibrate() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		Player.CurrentUser.Settings.m_VibrationOn = !Player.CurrentUser.Settings.m_VibrationOn;
		m_VibrationOff.SetActive(!Player.CurrentUser.Settings.m_VibrationOn);
		m_VibrationOn.SetActive(Player.CurrentUser.Settings.m_VibrationOn);
	}

	/// <summary>
	/// The square banner is hidden before the base close runs.
	/// </summary>
	public override void CloseMenu() {
		CoffeeAdManager.SetSquareBannerAdState(false);
		base.CloseMenu();
	}

	public void ButtonNoAds() {
		StaticManager<MenuManager>.Instance.OpenMenu<MenuNoAds, NullMenuData>(null);
	}

	public void ButtonInfo() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
	}

	// IMenuAd Controller
	public void SetBannerAdState() {
		CoffeeAdManager.SetBannerAdState(true);
		CoffeeAdManager.SetSquareBannerAdState(true);
	}
}
