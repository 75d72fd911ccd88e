/*
 * Builds the title-screen main menu and routes the player from it to play, level select, store,
 * settings, daily login, chests, the no-ads offer and a rewarded cash video. OnSetup fills the
 * labels, spawns or re-shows the 3D title backdrop, and starts a delayed particle burst. OnUpdate
 * then runs every frame. It opens any menu another screen queued in GameStateManager.m_OpenMenu,
 * places the backdrop's cup once, and re-checks the ad button every ADREFRESHTIME seconds.
 * m_AdData is loaded in OnSetup and read by the ad check, the ad button and the reward grant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuMain : FullscreenMenu<MenuMainData>, IMenuAdController, IMenuUpdateHandler {
	/// <summary>
	/// Seconds between rechecks of whether the rewarded-video button should be active.
	/// </summary>
	public const float ADREFRESHTIME = 2.5f;

	[SerializeField] private TitlePageBG m_TitlePagePrefab;
	[SerializeField] private GameObject m_NoAdsButton;
	[SerializeField] private Text m_LevelText;
	[SerializeField] private Text m_AdReward;
	[SerializeField] private Text m_AdCount;
	[SerializeField] private Image m_Cash;
	[SerializeField] private UIDesaturater m_Desat;
	[SerializeField] private UIButtonBloop m_Bloop;
	[SerializeField] private Button m_Button;
	[SerializeField] private RectTransform m_CupAnchor;
	[SerializeField] private ParticleSystem m_AdParticle;

	[SerializeField] private HorizontalLayoutGroup m_ButtonGroup;
	[SerializeField] private float m_ButtonSpacing_Ads;
	[SerializeField] private float m_ButtonSpacing_NoAds;

	[SerializeField] private GameObject m_FacebookButton;
	[SerializeField] private GameObject m_FacebookParticles;

	[SerializeField] private GameObject m_ChestObj;
	[SerializeField] private Text m_ChestProgress;

	/// <summary>
	/// Set by ButtonFacebook; cleared by OnSetup once the link is seen to have succeeded.
	/// </summary>
	private bool m_FbLinkAttempt = false;
	/// <summary>
	/// True from the end of OnSetup until OnClosed, so the next OnSetup can tell it is re-running
	/// without a close in between.
	/// </summary>
	private bool m_Inited = false;
	private TitlePageBG m_TitlePageInstance;
	private StoreData m_AdData;
	private float m_AdTimer = 0f;
	/// <summary>
	/// Kept so OnClosed can stop the pending particle emit.
	/// </summary>
	private IEnumerator DelayEmitParticlesCoroutine;
	private BaseChest m_Chest;

	/// <summary>
	/// Separate from m_Inited and never reset, so the cup is positioned only on the first OnUpdate
	/// this component receives.
	/// </summary>
	private bool m_Initialized = false;

	// Use this for initialization
	protected override void OnSetup(MenuMainData menuData) {
		// Particles show only if the menu was already set up and not closed since, a Facebook link
		// was attempted, and the wallet now holds the first-time key. Otherwise they are hidden.
		if (m_Inited && m_FbLinkAttempt && Player.UserWallet.HasKey(MenuFacebook.s_FirstTimeProperty)) {
			m_FacebookParticles.SetActive(true);
			m_FbLinkAttempt = false;
		}
		else {
			m_FacebookParticles.SetActive(false);
		}

		Singleton<AdManager>.Instance.HideBanner();

		// The no-ads button is hidden once that purchase is owned. The row spacing changes to
		// match the shorter button row.
		m_NoAdsButton.SetActive(!Player.UserWallet.PurchasedNoAds);

		m_ButtonGroup.spacing = (Player.UserWallet.PurchasedNoAds) ? m_ButtonSpacing_NoAds : m_ButtonSpacing_Ads;

		// The backdrop is instantiated once and then only re-activated; OnClosed deactivates it
		// rather than destroying it.
		if (m_TitlePageInstance == null) {
			m_TitlePageInstance = Instantiate(m_TitlePagePrefab);
		}
		else {
			m_TitlePageInstance.gameObject.SetActive(true);
		}

		int uiLevel = Player.CurrentUser.m_LastLevel;
		// A negative last level is shown as level 1; ButtonPlay uses the same rule.
		if (uiLevel < 0) uiLevel = 1;
		m_LevelText.text = LocUtil.Localize("Pause_Level", uiLevel.ToString());

		m_AdData = StoreDataDB.Get("RewardedVideo");
		// Shows remaining and total daily views, e.g. a limit of 5 with 2 claimed reads as 3 of 5.
		m_AdCount.text = LocUtil.Localize("UI_Progress", (m_AdData.DailyLimit - Player.UserWallet.GetDailyActionCount(m_AdData.ID)).ToString(), m_AdData.DailyLimit.ToString());

		List<BaseChest> timeChests = Player.CurrentUser.Wallet.GetChestsOfType(ChestType.Time);
		bool hasChest = timeChests != null && timeChests.Count > 0;
		m_ChestObj.SetActive(hasChest);
		// Only the first time chest is tracked; ButtonChest claims that one.
		if (hasChest) {
			m_Chest = timeChests[0];
			m_ChestProgress.text = m_Chest.CurrentValueString();
		}

		DelayEmitParticlesCoroutine = DelayEmitParticles();
		StartCoroutine(DelayEmitParticlesCoroutine);

		m_FacebookButton.SetActive(Application.internetReachability != NetworkReachability.NotReachable && (!Player.UserWallet.HasKey(MenuFacebook.s_FirstTimeProperty)));
		m_Inited = true;

		m_FacebookButton.SetActive(false);
	}

	/// <summary>
	/// A queued menu name is consumed once and then cleared, so it opens only once. Names other
	/// than store, customization and world are cleared without opening anything.
	/// </summary>
	public void OnUpdate() {
		string openMenu = Singleton<GameStateManager>.Instance.m_OpenMenu;
		if (!string.IsNullOrEmpty(openMenu)) {
			switch (openMenu) {
				case "store":
					ButtonStore();
					break;
				case "customization":
					ButtonCustomization();
					break;
				case "world":
					ButtonLevelSelect();
					break;
			}

			Singleton<GameStateManager>.Instance.m_OpenMenu = null;
		}

		if (!m_Initialized) {
			m_Initialized = true;
			SetCupPosition();
		}

		// m_AdTimer starts at 0, so the first frame checks the ad immediately; after that CheckAd
		// resets it to 2.5 seconds.
		m_AdTimer -= Time.deltaTime;
		if (m_AdTimer <= 0f) {
			CheckAd();
		}
	}

	/// <summary>
	/// The ad button is live only while today's claims are under the daily limit and a rewarded
	/// video is loaded. Otherwise it is greyed and both the bloop and the button are disabled.
	/// </summary>
	private void CheckAd() {
		bool status = Player.UserWallet.GetDailyActionCount(m_AdData.ID) < m_AdData.DailyLimit && Singleton<AdManager>.Instance.HasRewardedVideoLoaded();

		m_Desat.SetGreyscaled(!status);
		m_Bloop.enabled = status;
		m_Button.enabled = status;

		m_AdTimer = ADREFRESHTIME;
	}

	protected override void OnBackgrounded() {
		
	}

	/// <summary>
	/// Stops the coroutine so a closed menu does not emit backdrop particles two seconds later.
	/// </summary>
	protected override void OnClosed() {
		m_TitlePageInstance.gameObject.SetActive(false);
		m_Inited = false;

		if (DelayEmitParticlesCoroutine != null) {
			StopCoroutine(DelayEmitParticlesCoroutine);
		}
	}

	public void ButtonPlay() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		int uiLevel = Player.CurrentUser.m_LastLevel;
		if (uiLevel < 0) uiLevel = 1;

		// All menus are closed before the level loads, using the same negative-to-1 rule as the
		// label.
		StaticManager<MenuManager>.Instance.CloseAll();
		Singleton<GameStateManager>.Instance.LoadLevel(uiLevel, false);
	}

	public void ButtonLevelSelect() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		StaticManager<MenuManager>.Instance.OpenMenu<MenuWorldSelect, WorldSelectData>(new WorldSelectData());
	}

	public void ButtonStore() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		StoreMenuData data = new StoreMenuData();
		data.m_StartingTab = 0;
		StaticManager<MenuManager>.Instance.OpenMenu<MenuStore, StoreMenuData>(data);
	}

	public void ButtonNoAds() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		StaticManager<MenuManager>.Instance.OpenMenu<MenuNoAds, NullMenuData>(null);
	}

	public void ButtonSettings() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		SettingsMenuData data = new SettingsMenuData();
		StaticManager<MenuManager>.Instance.OpenMenu<MenuSettings, SettingsMenuData>(data);
	}

	public void ButtonDailyLogin() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			StaticManager<MenuManager>.Instance.OpenMenu<MenuNotConnected, NullMenuData>(null);
		}
		else  {
			StaticManager<MenuManager>.Instance.OpenMenu<MenuDailyLogin, NullMenuData>(null);
		}
	}

	/// <summary>
	/// The video is offered only when the store entry's GiveItems list contains "Reward".
	/// </summary>
	public void ButtonCashAd() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		if (m_AdData.GiveItems.Contains("Reward")) {
			WatchRewardedVideo();
		}
	}

	public void ButtonChest() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		// Claiming hides the chest widget; if the chest cannot be claimed yet, nothing happens.
		if (m_Chest.CanClaim()) {
			m_Chest.Claim();
			m_ChestObj.SetActive(false);
		}
	}

	public void ButtonFacebook() {
		m_FbLinkAttempt = true;
		StaticManager<MenuManager>.Instance.OpenMenu<MenuFacebook, NullMenuData>(new NullMenuData());
	}

	public void ButtonCustomization() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		StoreMenuData data = new StoreMenuData();
		data.m_StartingTab = 3;
		StaticManager<MenuManager>.Instance.OpenMenu<MenuStore, StoreMenuData>(data);
	}

	/// <summary>
	/// In the editor the ad is skipped and the reward granted as a success. On a device with no
	/// connection, the not-connected popup opens instead of the video.
	/// </summary>
	private void WatchRewardedVideo() {
		if (Application.isEditor) {
			GiveItemMenu(true);
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			StaticManager<MenuManager>.Instance.OpenMenu<MenuNotConnected, NullMenuData>(null);
		}
		else {
			CoffeeAdManager.ShowRewardedVideo(GiveItemMenu);
		}
	}

	/// <summary>
	/// Analytics gets every outcome, including failures, before the early return. On success the
	/// daily claim is recorded first, so the recount below shows one fewer remaining.
	/// </summary>
	private void GiveItemMenu(bool success) {
		Singleton<AnalyticsManager>.Instance.SendRewardedVideoWatchedEvent("main_menu_cash_ad", m_AdData.ID, success);

		if (!success) {
			return;
		}

		Player.UserWallet.ClaimDailyAction(m_AdData.ID);
		Player.UserWallet.ItemPurchased(m_AdData.ID);
		m_AdParticle.Play();
		RealtimeFX.Play(m_AdParticle);

		// GiveItems and GiveAmounts are paired by index. Cash plays its own sound in addition to
		// the generic collect sound.
		for (int i = 0; i < m_AdData.GiveItems.Count; ++i) {
			Player.UserWallet.AddItemToInventory(m_AdData.GiveItems[i], m_AdData.GiveAmounts[i], "rewarded_video_main_menu", m_AdData);

			if (m_AdData.GiveItems[i] == PlayerWallet.CASHITEMID) {
				Singleton<AudioManager>.Instance.PlaySound("ui_collect_cash", -1);
			}

			Singleton<AudioManager>.Instance.PlayItemCollectSound(m_AdData.GiveItems[i]);
		}

		m_AdCount.text = LocUtil.Localize("UI_Progress", (m_AdData.DailyLimit - Player.UserWallet.GetDailyActionCount(m_AdData.ID)).ToString(), m_AdData.DailyLimit.ToString());

		// Same rule as CheckAd, applied at once without waiting for the timer and without
		// resetting it.
		bool status = Player.UserWallet.GetDailyActionCount(m_AdData.ID) < m_AdData.DailyLimit && Singleton<AdManager>.Instance.HasRewardedVideoLoaded();

		m_Desat.SetGreyscaled(!status);
		m_Bloop.enabled = status;
		m_Button.enabled = status;
	}

	/// <summary>
	/// Both banner types stay off while this menu is shown.
	/// </summary>
	public void SetBannerAdState() {
		CoffeeAdManager.SetBannerAdState(false);
		CoffeeAdManager.SetSquareBannerAdState(false);
	}

	/// <summary>
	/// Moves the 3D cup so it appears under the UI anchor. The anchor's screen point is projected
	/// into the world camera at the camera-to-cup distance, then the cup's own z is kept. The
	/// layout is rebuilt first so the anchor position is current.
	/// </summary>
	private void SetCupPosition() {
		SafeZoneLayout.ForceRebuildLayout(this.gameObject);
		Camera uiCam = GameObject.Find("UICamera").GetComponent<Camera>();
		Camera worldCam = m_TitlePageInstance.m_3DCamera;

		// Get the distance from the camera to world position
		Vector3 distance = worldCam.transform.position - m_TitlePageInstance.m_CupRoot.transform.position;

		// Screen position of the UI anchor the cup should follow
		Vector3 vectorCenter = RectTransformUtility.WorldToScreenPoint(uiCam, m_CupAnchor.position);

		// Project it properly
		vectorCenter = worldCam.ScreenToWorldPoint(new Vector3(vectorCenter.x, vectorCenter.y, distance.magnitude));

		// We need to override Z dimension
		vectorCenter.z = m_TitlePageInstance.m_CupRoot.transform.position.z;

		m_TitlePageInstance.m_CupRoot.transform.position = vectorCenter;
	}

	/// <summary>
	/// The empty override leaves the escape key with no effect on this menu.
	/// </summary>
	public override void HandleEscape() {
		
	}

	/// <summary>
	/// WaitForSeconds runs on scaled time, so the emit is delayed while Time.timeScale is 0.
	/// </summary>
	private IEnumerator DelayEmitParticles() {
		yield return new WaitForSeconds(2.0f);
		m_TitlePageInstance.Emit();
	}
}
