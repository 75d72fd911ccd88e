/*
 * Runs the end-of-level screen. OnSetup reads the result, moves the player's last level forward,
 * shows the earned star objects, picks the result text and voice line, and on the first showing
 * adds star-chest points and queues the rate-us or daily-login popups. The star fill is animated
 * in two parts: DelayTrackUpdate coroutines raise the target progress one star at a time, and
 * OnUpdate eases the progress bar and star marker toward that target each frame, then reveals the
 * chest once it can be claimed. m_WasInitialized keeps later OnSetup calls from restarting those
 * animations or toggling the ad space again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelEnd : FullscreenMenu<LevelEndMenuData>, IMenuAdController, IMenuUpdateHandler
{
    /// <summary>
    /// One star slot's objects. m_Stars uses slots 0–2 for regular stars and slot 3 for the bonus
    /// star, so it needs at least four entries.
    /// </summary>
    [System.Serializable]
    public class StarObjects
    {
        public GameObject[] m_Objects = System.Array.Empty<GameObject>();
    }

    [SerializeField] Text m_LevelText = null;
    [SerializeField] Text m_LevelNameText = null;
    [SerializeField] GameObject m_NoAdsButton = null;
    [SerializeField] GameObject m_AdSpace = null;
    [SerializeField] GameObject m_AdSpaceX = null;
    [SerializeField] StarObjects[] m_Stars = null;
    [SerializeField] GameObject m_BonusStar = null;
    [SerializeField] GameObject m_StarContainer = null;
    [SerializeField] EndLevelStarVibrator m_StarVibrator = null;
    [SerializeField] Text m_ResultText = null;

    /// <summary>
    /// The chest shown on this screen. It is taken from the wallet's first star chest and set to
    /// null once claimed, which stops OnUpdate and ButtonClaimChest from acting on it again.
    /// </summary>
    [Header("Star Chest")]
    BaseChest m_Chest = null;
    [SerializeField] GameObject m_StarChestObj = null;
    [SerializeField] Image m_StarObject = null;
    [SerializeField] Text m_StarCount = null;
    [SerializeField] Image m_CrateImage = null;
    [SerializeField] Image m_CrateProgressFill = null;
    [SerializeField] ZoopAnimation m_MapZoop = null;
    [SerializeField] ZoopAnimation m_ChestOpenObj = null;
    [SerializeField] Image m_ButtonChestImage = null;
    [SerializeField] GameObject m_ChestClaimedText = null;

    // States
    bool m_Result = false;
    /// <summary>
    /// Set at the end of the first OnSetup. Later setups then skip the track coroutines, the
    /// ad-space toggling and the chest zoop.
    /// </summary>
    bool m_WasInitialized = false;
    /// <summary>
    /// Voice line from LevelEndData. OnClosed stops it, because it may still be queued or playing.
    /// </summary>
    string m_voSoundId = string.Empty;

    /// <summary>
    /// Star count on the chest track. DelayTrackUpdate raises it by one per earned star, up to the
    /// chest requirement.
    /// </summary>
    float m_CurrentTrackStars = 0.0f;
    /// <summary>
    /// Number of DelayTrackUpdate coroutines still pending. While it is above zero, OnUpdate keeps
    /// animating even if the bar has caught up.
    /// </summary>
    int m_TrackCoroutinesRunning = 0;
    /// <summary>
    /// Lerp factor used once the track is full. It starts at 1 and drops by three times the frame
    /// time each frame. The first frames nearly snap to the target, and after about a third of a
    /// second it clamps to zero.
    /// </summary>
    float m_transitionTime = 1.0f;
    /// <summary>
    /// Displayed fill (0 to 1). It chases m_TargetProgress in OnUpdate.
    /// </summary>
    float m_CurrentProgress = 0.0f;
    float m_TargetProgress = 0.0f;
    /// <summary>
    /// Popup requests. OnUpdate opens each menu once and clears its flag.
    /// </summary>
    bool m_OpenRate = false;
    bool m_OpenDaily = false;

    protected override void OnSetup(LevelEndMenuData menuData)
    {
        // Cleared first so a chest from an earlier setup is not reused when the wallet has none.
        m_Chest = null;
        m_Result = menuData.m_Victory;

        // set Level Text
        m_LevelText.text = LocUtil.Localize("Sheet1/Pause_Level", menuData.m_Level.ToString());

        LevelData levelData = LevelDataDB.ByLevelIndex(menuData.m_Level);
        var difficultyData = levelData != null ? DifficultyDataDB.Get(levelData.Difficulty) : null;

        if (levelData != null)
        {
            m_LevelNameText.text = LocUtil.Localize(levelData.LevelName);
        }

        // advance player to next level
        var levelIndex = menuData.m_Level + 1;
        // No level data after this one, so the next level falls back to GameStateManager's lowest
        // level.
        if (LevelDataDB.ByLevelIndex(levelIndex) == null)
        {
            levelIndex = Singleton<GameStateManager>.Instance.GetLowestLevel();
        }
        Player.CurrentUser.m_LastLevel = levelIndex;

        // star count
        m_StarContainer.SetActive(m_Result);
        m_StarVibrator.ResetStarCount(base.MenuData.m_Stars, base.MenuData.m_Bonus);

        // update bonus star
        m_BonusStar.SetActive(menuData.m_BonusInLevel);

        // Regular stars only. For example, m_Stars 4 with the bonus earned gives 3.
        var starCount = menuData.m_Stars - (menuData.m_Bonus ? 1 : 0);

        var currentChests = Player.CurrentUser.Wallet.GetChestsOfType(ChestType.Star);
        var collectStars = false;
        if (currentChests != null && currentChests.Count > 0)
        {
            m_Chest = currentChests[0];

            // update button
            Sprite image = Resources.Load<Sprite>(Core.Str.Build(
                "Art/Chests/",
                m_Chest.ChestImage));
            m_ButtonChestImage.sprite = image;
        }

        // If the chest can already be claimed, the star track is not animated and the chest-open
        // object is shown instead.
        var chestAvailabile = m_Chest != null && m_Chest.CanClaim();
        // OnSetup runs before Setup sets the state, so a menu newly opened in front is still Closed.
        var isFrontMenu = MenuState == GameMenu.MenuStateEnum.Closed;

        if (m_Result)
        {
            m_transitionTime = 1.0f;
            // stars
            for (int i = 0; i < 3; ++i)
            {
                var objList = m_Stars[i].m_Objects;
                // Each earned regular star schedules one track tick, at 0.5 s, 1.0 s and 1.5 s.
                // Two stars give ticks at 0.5 and 1.0. Ticks run only on the first setup and only
                // while the chest is not claimable.
                if (i < starCount && !chestAvailabile && !m_WasInitialized)
                {
                    StartCoroutine(DelayTrackUpdate(0.5f * (i + 1)));
                }

                for (int j = 0; j < objList.Length; ++j)
                {
                    // Slots above starCount are switched off as well, so a reused menu does not
                    // keep stars from an earlier result.
                    objList[j].SetActive(i < starCount);
                }
            }

            // bonus
            var objStarList = m_Stars[3].m_Objects;
            // The bonus tick comes at 2 s, after the last regular one.
            if (menuData.m_Bonus && !chestAvailabile && !m_WasInitialized)
            {
                StartCoroutine(DelayTrackUpdate(2f));
            }

            for (int j = 0; j < objStarList.Length; ++j)
            {
                objStarList[j].SetActive(menuData.m_Bonus);
            }
        }

        Singleton<AudioManager>.Instance.SetGameState(AudioManager.GameState.GAMESTATE_GAMEPLAY_END);
        Singleton<AdManager>.Instance.HideBanner();
        m_NoAdsButton.SetActive(!Player.UserWallet.PurchasedNoAds);
        if (!m_WasInitialized)
        {
            // The normal and iPhone X ad spaces exclude each other, and both stay hidden once
            // no-ads has been bought.
            m_AdSpace.SetActive(!Player.UserWallet.PurchasedNoAds && !MenuManager.IsIphoneX());
            m_AdSpaceX.SetActive(!Player.UserWallet.PurchasedNoAds && MenuManager.IsIphoneX());
        }

        // The daily-login popup is only considered with network access.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            var hasDailyLogin = Player.CurrentUser.ShowDailyLogin();

            // check daily login
            if (hasDailyLogin
                && menuData.m_FirstTime
                && menuData.m_Level == FloatPropertyDB.GetFloat("DailyRewardMinLevel"))
            {
                // open the window
                m_OpenDaily = true;
            }
        }

        // m_FirstTime is cleared below, so chest points and popups are applied once per menu data
        // even if OnSetup runs again.
        if (menuData.m_FirstTime)
        {
            // check rate us
            if (levelData.RateUs &&
                !Player.UserWallet.HasKey("Rated"))
            {
                // open the window
                m_OpenRate = true;
            }

            // ensure a star chest exists
            if (currentChests == null || currentChests.Count <= 0)
            {
                // Makes sure a star chest exists before points are added.
                var newChestData = Player.CurrentUser.Wallet.GetNextChestData();
                Player.CurrentUser.Wallet.AddChest(newChestData);
                currentChests = Player.CurrentUser.Wallet.GetChestsOfType(ChestType.Star);
            }

            // star chest
            if (currentChests != null &&
                currentChests.Count > 0)
            {
                if (!chestAvailabile)
                {
                    collectStars = true;
                }

                m_Chest = currentChests[0];
                // Value and progress are read before DeductPoints, so the bar starts where the
                // chest was and the coroutines count up from there.
                m_CurrentTrackStars = m_Chest.CurrentVal();
                m_TargetProgress = m_Chest.Progress();
                m_CurrentProgress = m_TargetProgress;

                // Total stars times the difficulty multiplier, truncated. For example, 3 stars
                // with 1.5 gives 4.
                var starMultiplier = (int)(menuData.m_Stars * difficultyData.ChestStarMultiplier);

                m_Chest.DeductPoints(starMultiplier);

                m_StarCount.text = LocUtil.Localize("UI_Progress",
                    m_CurrentTrackStars.ToString(),
                    m_Chest.Requirement.ToString());

                m_CrateProgressFill.fillAmount = m_CurrentProgress;

                // update image
                Sprite cImage = Resources.Load<Sprite>(Core.Str.Build(
                   "Art/Chests/",
                   m_Chest.ChestImage));

                // The crate image is only replaced when the sprite loads. The button image is
                // assigned either way.
                if (cImage != null)
                {
                    m_CrateImage.sprite = cImage;
                }

                m_ButtonChestImage.sprite = cImage;

                // star transition
                float xPos = 0.0f;
                // The marker restarts at the left edge. OnUpdate moves it to fill width ×
                // progress.
                m_StarObject.rectTransform.anchoredPosition = new Vector2(xPos, 0.0f);
            }
        }

        menuData.m_FirstTime = false;

        m_ChestOpenObj.gameObject.SetActive(chestAvailabile);
        // Stars are never collected onto the track when the chest was already claimable.
        collectStars = collectStars && !chestAvailabile;
        if (!m_WasInitialized)
        {
            // On the first setup, zoop in the map when stars are being collected; otherwise hide
            // the star chest panel.
            if (collectStars)
            {
                m_MapZoop.ZoopEvent(true);
            }
            else
            {
                m_StarChestObj.SetActive(false);
            }
        }

        // Coffee by default. With MilkReqs [2], CoffeeReqs [3] the type is Both. With MilkReqs [2]
        // and CoffeeReqs empty or [0] it is Milk. With MilkReqs empty or [0] it stays Coffee.
        var reqType = RequirementType.Coffee;
        if (levelData != null && levelData.MilkReqs.Count > 0 &&
            levelData.MilkReqs[0] > 0)
        {
            reqType = RequirementType.Both;
            if (levelData.CoffeeReqs.Count <= 0 ||
                (levelData.CoffeeReqs.Count > 0 && levelData.CoffeeReqs[0] <= 0))
            {
                reqType = RequirementType.Milk;
            }
        }

        // Looked up with the total stars, bonus included.
        LevelEndData endData = LevelEndDataDB.GetData(reqType, base.MenuData.m_Stars);
        if (endData != null)
        {
            m_ResultText.text = LocUtil.Localize(endData.Loc);
            m_voSoundId = endData.Sound;
        }

        // Sounds play only on a win shown as the newly opened front menu, so the cheers do not
        // replay when the screen is set up again.
        if (m_Result && isFrontMenu)
        {
            // The cheer follows the regular star count. The award sounds below stack: 2 stars plus
            // the bonus play award1, award2 and award3.
            if (starCount >= 3)
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_win_cheer2");
            }
            else if (starCount >= 2)
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_win_cheer1");
            }
            else if (starCount >= 1)
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_win_slurp");
            }
            else
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_win");
            }

            if (starCount >= 1)
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_award1");
            }
            if (starCount >= 2)
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_award2");
            }
            if (menuData.m_Bonus)
            {
                Singleton<AudioManager>.Instance.PlaySound("ui_award3");
            }

            Singleton<AudioManager>.Instance.PlaySound("ui_award_fill");
            // Delay voice over until star appears
            Singleton<AudioManager>.Instance.PlaySoundDelayed(m_voSoundId, 1.75f);
        }

        m_WasInitialized = true;
    }

    /// <summary>
    /// The counter is raised before the wait, so OnUpdate keeps animating during the delay. Each
    /// tick adds one star up to the requirement and sets the target to stars / requirement. For
    /// example, 7 of 10 gives 0.7.
    /// </summary>
    IEnumerator DelayTrackUpdate(float delay)
    {
        m_TrackCoroutinesRunning += 1;
        yield return new WaitForSeconds(delay);
        if (m_Chest != null)
        {
            if (m_CurrentTrackStars < m_Chest.Requirement)
            {
                ++m_CurrentTrackStars;
                m_TargetProgress = (float)m_CurrentTrackStars / (float)m_Chest.Requirement;

                m_StarCount.text = LocUtil.Localize("UI_Progress",
                        m_CurrentTrackStars.ToString(),
                        m_Chest.Requirement.ToString());
            }
        }
        m_TrackCoroutinesRunning -= 1;
    }

    /// <summary>
    /// Popups open here rather than in OnSetup. Then the chest track is eased each frame, and once
    /// it settles the chest is revealed if it can be claimed.
    /// </summary>
    public void OnUpdate()
    {
        if (m_OpenRate)
        {
            StaticManager<MenuManager>.Instance.OpenMenu<MenuRateUs, NullMenuData>(new NullMenuData());
            m_OpenRate = false;
        }

        if (m_OpenDaily)
        {
            StaticManager<MenuManager>.Instance.OpenMenu<MenuDailyLogin, NullMenuData>(new NullMenuData());
            m_OpenDaily = false;
        }

        // Keep animating while ticks are pending or the fill is more than 0.01 below the target.
        // The tolerance ends the loop, because Lerp only approaches the target.
        if (m_TrackCoroutinesRunning > 0 || m_CurrentProgress < (m_TargetProgress - 0.01f))
        {
            if (m_Chest != null)
            {
                var anchorMultiplier = Time.deltaTime;
                // Once the track is full, the decaying m_transitionTime replaces deltaTime as the
                // lerp factor.
                if (m_CurrentTrackStars == m_Chest.Requirement)
                {
                    m_transitionTime -= anchorMultiplier * 3f;
                    anchorMultiplier = m_transitionTime;
                }
                // With deltaTime as t, each frame closes that fraction of the gap: about 1.7% at
                // 60 fps.
                m_CurrentProgress = Mathf.Lerp(m_CurrentProgress, m_TargetProgress,
                    anchorMultiplier);
                m_CrateProgressFill.fillAmount = m_CurrentProgress;

                // For example, a 300-unit-wide fill at progress 0.5 puts the marker at x = 150.
                var xPos = (m_CrateProgressFill.rectTransform.rect.width * m_CurrentProgress);
                m_StarObject.rectTransform.anchoredPosition = new Vector2(xPos, 0.0f);
            }
        }
        else if (!m_ChestOpenObj.gameObject.activeSelf &&
            m_Chest != null && m_Chest.CanClaim())
        {
            // The activeSelf check limits this reveal to while the chest-open object is inactive.
            m_ChestOpenObj.ZoopEvent(true);
            m_MapZoop.ZoopEvent(false);
        }
    }

    protected override void OnClosed()
    {
        Singleton<AudioManager>.Instance.StopSound("ui_award_fill");
        Singleton<AudioManager>.Instance.StopSound(m_voSoundId);
    }

    public void ButtonReplayLevel()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Singleton<GameStateManager>.Instance.ReloadLevel();
        CloseMenu();
    }

    /// <summary>
    /// After a loss, "next" replays the same level.
    /// </summary>
    public void ButtonNextLevel()
    {
        if (m_Result)
        {
            Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
            Singleton<GameStateManager>.Instance.ChangeLevel();
            CloseMenu();
        }
        else
        {
            ButtonReplayLevel();
        }
    }

    public void ButtonHome()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Singleton<GameStateManager>.Instance.ChangeSceneToTitle();
        CloseMenu();
    }

    public void ButtonStore()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        // The menu name is stored in GameStateManager before going to the title scene through
        // ButtonHome.
        Singleton<GameStateManager>.Instance.m_OpenMenu = "store";
        ButtonHome();
    }

    public void ButtonCustom()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Singleton<GameStateManager>.Instance.m_OpenMenu = "customization";
        ButtonHome();
    }

    public void ButtonWorld()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Singleton<GameStateManager>.Instance.m_OpenMenu = "world";
        ButtonHome();
    }

    public void ButtonNoAds()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        StaticManager<MenuManager>.Instance.OpenMenu<MenuNoAds, NullMenuData>(null);
    }

    /// <summary>
    /// Does nothing once the chest reference has been cleared, so repeated presses claim only once.
    /// </summary>
    public void ButtonClaimChest()
    {
        if (m_Chest != null)
        {
            Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
            m_Chest.Claim();
            m_Chest = null;
            m_ChestOpenObj.gameObject.SetActive(false);
            m_ChestClaimedText.SetActive(true);
        }
    }

    public void SetBannerAdState()
    {
        CoffeeAdManager.SetBannerAdState(true);
        CoffeeAdManager.SetSquareBannerAdState(false);
    }

    // Animation Callbacks
    public void OnStarAppear()
    {
    }

    /// <summary>
    /// Empty override, so Escape does nothing on this screen.
    /// </summary>
    public override void HandleEscape()
    {
    }
}
