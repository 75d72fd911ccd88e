/*
 * Runs the in-level HUD. The first setup labels the level, loads powerup costs from the level's
 * difficulty data, places the star markers on the ink bar and copies the powerup callbacks from
 * the menu data. Other code then pushes state in through UpdateInk, UpdateFailTimer,
 * UpdateErrorMarker and GetFourthStar. The Trigger methods and ShowHint spend wallet items, invoke
 * the matching callback and restyle the button, or open an out-of-resources menu that is given the
 * same method as its completion callback. Ink overfill state is shared by UpdateInk,
 * TriggerInkPowerup and SetOverfillState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuHud : FullscreenMenu<MenuHudData>, IMenuAdController, IMenuUpdateHandler
{

    /// <summary>
    /// Wallet item IDs used to count and spend each powerup; the same ID is handed to the
    /// out-of-resources menu.
    /// </summary>
    public const string INKPOWERUP = "Powerup_Ink";
    public const string SLOPOWERUP = "Powerup_Slo";
    public const string CUPPOWERUP = "Powerup_Enlarge";
    public const string HINTPOWERUP = "Powerup_Hint";
    public const string FLUIDPOWERUP = "Powerup_ExtraFluid";

    //Header
    [SerializeField]
    Text m_Level;
    [SerializeField]
    Text m_LevelName;

    //InkBar
    [SerializeField]
    Image m_InkBar;
    [SerializeField]
    SpriteColorer m_InkBarFG;
    [SerializeField]
    SpriteColorer m_InkBarBG;
    [SerializeField]
    RectTransform m_Star1Parent;
    [SerializeField]
    Text m_Star1Text;
    [SerializeField]
    Image m_Star2;
    [SerializeField]
    RectTransform m_Star2Parent;
    [SerializeField]
    RectTransform m_Star3Parent;
    [SerializeField]
    Image m_Star3;
    [SerializeField]
    RectTransform m_StarBar;
    [SerializeField]
    GameObject m_StarFlyer;

    //Fail Timer
    [SerializeField]
    Text m_FailTimer;

    //Cost of Powerups
    int m_HintCost = 1;
    /// <summary>
    /// Each cost starts at 1 and is replaced only when the first OnSetup finds difficulty data for
    /// the current level.
    /// </summary>
    int m_InkCost = 1;
    int m_SloCost = 1;
    int m_CupCost = 1;
    int m_FluidCost = 1;

    //Ink Powerup Overfill
    float m_InkPerc = 1f;
    /// <summary>
    /// Set to the ink level at the moment the ink powerup is bought; UpdateInk uses it as the top
    /// of the overfill range. m_InkPerc above holds the last value UpdateInk received.
    /// </summary>
    float m_OverfillMax = 2f;

    //PowerUps
    System.Action m_CupPowerup;
    /// <summary>
    /// Copied from the menu data once, in InitPowerups. A null callback makes the matching Trigger
    /// method do nothing at all, not even play the button sound.
    /// </summary>
    System.Action m_InkPowerup;
    System.Action m_SlomoPowerup;
    System.Action m_FluidPowerup;

    //Enlarge Cup
    [SerializeField]
    Text m_CupPowerupCounter;
    [SerializeField]
    SpriteColorer m_CupPowerupBG;
    [SerializeField]
    UIButtonBloop m_CupPowerupBlooper;
    [SerializeField]
    GameObject m_CupActiveHighlight;

    //Change Ink
    [SerializeField]
    Text m_InkPowerupCounter;
    [SerializeField]
    SpriteColorer m_InkPowerupBG;
    [SerializeField]
    SpriteColorer m_InkPowerupOutline;
    [SerializeField]
    UIButtonBloop m_InkPowerupBlooper;
    [SerializeField]
    GameObject m_InkActiveHighlight;
    [SerializeField]
    UI.UIBaseAnimationHandler m_InkButtonAnim;

    //Slo-Mo
    [SerializeField]
    Text m_SloPowerupCounter;
    [SerializeField]
    SpriteColorer m_SloPowerupBG;
    [SerializeField]
    UIButtonBloop m_SloPowerupBlooper;
    [SerializeField]
    GameObject m_SloActiveHighlight;

    //Fluid
    [SerializeField]
    Text m_FluidPowerupCounter;
    [SerializeField]
    SpriteColorer m_FluidPowerupBG;
    [SerializeField]
    SpriteColorer m_FluidPowerupOutline;
    [SerializeField]
    UIButtonBloop m_FluidPowerupBlooper;
    [SerializeField]
    GameObject m_FluidActiveHighlight;
    [SerializeField]
    UI.UIBaseAnimationHandler m_FluidButtonAnim;

    //Hint
    [SerializeField]
    Text m_HintPowerupCounter;
    [SerializeField]
    SpriteColorer m_HintPowerupBG;
    [SerializeField]
    SpriteColorer m_HintPowerupOutline;
    [SerializeField]
    UIButtonBloop m_HintPowerupBlooper;
    [SerializeField]
    GameObject m_HintSuggestion;
    [SerializeField]
    GameObject m_HintActiveHighlight;
    [SerializeField]
    UI.UIBaseAnimationHandler m_HintButtonAnim;

    //Ads
    [SerializeField]
    GameObject m_AdSpacer;
    [SerializeField]
    GameObject m_AdSpacerX;

    //Tutorial Star
    [SerializeField]
    Image m_SugarStar;
    [SerializeField]
    GameObject m_SugarStarFX;
    bool m_HasStar = false;
    float m_CoffeePercent;
    float m_MilkPercent;


    /// <summary>
    /// Background image of the sugar star panel, looked up the first time FlyStar finishes and
    /// reused after that.
    /// </summary>
    Image m_StarBG;

    [SerializeField]
    GameObject m_ErrorContainer;
    /// <summary>
    /// m_InkWasTriggered is true from a successful ink purchase until SetOverfillState(false)
    /// clears it, and while it is set UpdateInk draws the bar as overfill. m_InkActive stays false
    /// from that switch back until Reset, so the switch happens once.
    /// </summary>
    bool m_InkWasTriggered;
    bool m_InkActive;

    /// <summary>
    /// Set at the end of the first OnSetup. Labels, costs, callbacks and star positions therefore
    /// come from the first menu data only, and later setups refresh just the ad spacers and the
    /// error marker.
    /// </summary>
    bool m_Inited = false;
    float m_TestTimer;
    protected override void OnSetup(MenuHudData menuData)
    {
        if (!m_Inited)
        {
            m_InkActive = true;
            HideSuggestHint();
            //init base values

            m_InkPerc = 1f;

            m_Level.text = LocUtil.Localize("Sheet1/HUD_LVL", menuData.m_Level.ToString());
            m_LevelName.text = LocUtil.Localize(menuData.m_LevelName).ToUpper();
            m_FailTimer.transform.parent.gameObject.SetActive(false);

            // A missing level or difficulty entry is only logged, and the costs stay at 1.
            LevelData leveldata = GameStateManager.Instance.CurrentLevelData;
            if (leveldata != null)
            {
                DifficultyData dd = DataBase<DifficultyData, DifficultyDataDB>.Get(leveldata.Difficulty);

                if (dd != null)
                {
                    m_HintCost = dd.HintCost;
                    m_InkCost = dd.InkCost;
                    m_SloCost = dd.SloCost;
                    m_CupCost = dd.CupCost;
                    m_FluidCost = dd.FluidCost;
                }
                else
                {
                    Debug.LogError("Difficulty data is missing for level "+ leveldata.LevelIndex);
                }
            }
            else
            {
                Debug.LogError("Level data missing for level "+menuData.m_Level.ToString());
            }

            InitPowerups();
            m_InkBar.fillAmount = 1f;
            // The sugar star panel is shown only for levels that have sugar, and it starts in the
            // inactive colours until FlyStar lights it.
            m_SugarStar.transform.parent.gameObject.SetActive(menuData.m_HasSugar);
            m_SugarStar.color = ColorManager.GetColor("StarInactive");
            m_SugarStar.transform.parent.GetComponent<Image>().color = ColorManager.GetColor("StarPanelInactive");
            // Each marker sits at its threshold fraction of the bar width. For example, a 400-wide
            // bar with m_ink2Star 0.25 puts star 2 at x 100. The y is taken from the star image's
            // own anchored position.
            m_Star2Parent.anchoredPosition = new Vector2(m_StarBar.sizeDelta.x*menuData.m_ink2Star, m_Star2.rectTransform.anchoredPosition.y);
            m_Star3Parent.anchoredPosition = new Vector2(m_StarBar.sizeDelta.x*menuData.m_ink3Star, m_Star3.rectTransform.anchoredPosition.y);

            m_StarFlyer.SetActive(false);
            m_Inited = true;
        }
        // Runs on every setup. The spacers reserve room for a banner unless no-ads was bought, and
        // the second one also requires an iPhone X.
        bool showAds = !Player.UserWallet.PurchasedNoAds;
        m_AdSpacer.gameObject.SetActive(showAds);
        m_AdSpacerX.gameObject.SetActive(showAds && MenuManager.IsIphoneX());
        m_ErrorContainer.SetActive(false);
    }

    public void OnUpdate()
    {

    }

    /// <summary>
    /// Toggles the marker only when its state differs, and moves it to the given world position
    /// only while it is shown.
    /// </summary>
    public void UpdateErrorMarker(bool error, Vector3 pos)
    {
        if (m_ErrorContainer.activeInHierarchy != error)
        {
            m_ErrorContainer.SetActive(error);
        }
        if (error)
        {
            m_ErrorContainer.transform.position = ScreenToCanvas(pos);
        }
    }

    /// <summary>
    /// Called from the first OnSetup only, so counters shown here are refreshed later only by the
    /// Trigger methods and SetHintsActive.
    /// </summary>
    void InitPowerups()
    {
        m_CupPowerup = MenuData.m_Cup;
        m_InkPowerup = MenuData.m_Ink;
        // Ensures UpdateInk draws the normal bar until the ink powerup is actually bought.
        m_InkWasTriggered = false;
        m_SlomoPowerup = MenuData.m_Slo;
        m_FluidPowerup = MenuData.m_Fluid;

        int itemCount = Player.UserWallet.GetItemCount(INKPOWERUP);
        m_InkPowerupCounter.text = itemCount.ToString();
        itemCount = Player.UserWallet.GetItemCount(CUPPOWERUP);
        m_CupPowerupCounter.text = itemCount.ToString();
        itemCount = Player.UserWallet.GetItemCount(SLOPOWERUP);
        m_SloPowerupCounter.text = itemCount.ToString();
        itemCount = Player.UserWallet.GetItemCount(HINTPOWERUP);
        m_HintPowerupCounter.text = itemCount.ToString();
        itemCount = Player.UserWallet.GetItemCount(FLUIDPOWERUP);
        m_FluidPowerupCounter.text = itemCount.ToString();

        // In the tutorial, or when a hint is already running, the hint button is shown as used
        // without spending anything.
        if (GameStateManager.Instance.IsTutorial() || GameStateManager.Instance.IsHintActive())
        {
            SetHintsActive();
        }
    }

    /// <summary>
    /// Apart from hiding the suggestion, does nothing without a hint callback. A hint is charged
    /// only once the needed popup keys exist: "Hint" always, and "HardHint" as well on hard levels.
    /// </summary>
    public void ShowHint()
    {
        HideSuggestHint();
        if (MenuData.m_hint != null)
        {
            LevelData currentLevelData = GameStateManager.Instance.CurrentLevelData;
            bool isHard = currentLevelData.Difficulty == "Hard";
            AudioManager.Instance.PlaySound("ui_activate_hint");
            // This popup has no close action, so the player must press again. That press can still
            // meet the general popup if the "Hint" key is missing.
            if (isHard && !Player.UserWallet.HasKey("HardHint"))
            {
                OkayPopupData data = new OkayPopupData();
                data.m_Image = "Ico_Hint";
                data.m_Desc = "Hard_Hints_Desc";
                data.m_Header = "Hard_Hints";
                StaticManager<MenuManager>.Instance.OpenMenu<MenuOkayPopup, OkayPopupData>(data);
                Player.UserWallet.AddKey("HardHint");
            }
            else if (!Player.UserWallet.HasKey("Hint"))
            {
                OkayPopupData data = new OkayPopupData();
                data.m_Image = "Ico_Hint";
                data.m_Desc = "Hints_Desc";
                data.m_Header = "Hints";
                // Closing the popup calls ShowHint again. With the key recorded below, that call
                // goes on to the purchase branch.
                data.m_CloseAction = ShowHint;
                StaticManager<MenuManager>.Instance.OpenMenu<MenuOkayPopup, OkayPopupData>(data);
                Player.UserWallet.AddKey("Hint");

            }
            else
            {
                // The hint is charged first and invoked only when the wallet could pay m_HintCost.
                if (Player.UserWallet.SubtractItemFromInventory(HINTPOWERUP, m_HintCost))
                {
                    AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
                    MenuData.m_hint.Invoke();
                    SetHintsActive();
                    AnalyticsManager.Instance.UseHint(1);
                }
                else
                {
                    // Ads are offered in the out-of-resources menu only on levels whose difficulty
                    // is not "Hard".
                    TriggerOutOfResources(HINTPOWERUP, ShowHint, m_HintCost, !isHard);
                }
            }
        }
    }

    /// <summary>
    /// Marks the hint button as used by disabling both the bloop and the component it inherits
    /// interactability from. Unlike cup and slo-mo, it uses the overfill colours with the button
    /// animation instead of grey.
    /// </summary>
    void SetHintsActive()
    {
        int itemCount = Player.UserWallet.GetItemCount(HINTPOWERUP);
        m_HintPowerupCounter.text = itemCount.ToString();
        m_HintPowerupBlooper.enabled = false;
        m_HintPowerupBlooper.m_InheritInteractableFrom.enabled = false;
        m_HintPowerupBG.ChangeColor("InkOverfillInner");
        m_HintPowerupOutline.ChangeColor("InkOverfillOuter");
        m_HintButtonAnim.PlayAnimation(true);
        m_HintActiveHighlight.SetActive(true);
    }

    public void UpdateCounters(float coffeePerc, float milkPerc)
    {
        m_CoffeePercent = coffeePerc;
        m_MilkPercent = milkPerc;
    }

    /// <summary>
    /// inkPerc is stored for TriggerInkPowerup, which reads it as the ink level at purchase time.
    /// The normal bar fill is clamped to 0..1, and stars 2 and 3 switch colours from the given
    /// flags.
    /// </summary>
    public void UpdateInk(float inkPerc, bool star2, bool star3)
    {
        m_InkPerc = inkPerc;
        if (m_InkBar != null)
        {
            m_InkBar.fillAmount = Mathf.Clamp01(inkPerc);
        }

        if (m_Star2 != null)
        {
            m_Star2.color = star2 ? ColorManager.GetColor("StarActive") : ColorManager.GetColor("StarInactive");
            m_Star2Parent.GetComponent<Image>().color = star2 ? Color.white : ColorManager.GetColor("StarPanelInactive");
        }

        if (m_Star3 != null)
        {
            m_Star3.color = star3 ? ColorManager.GetColor("StarActive") : ColorManager.GetColor("StarInactive");
            m_Star3Parent.GetComponent<Image>().color = star3 ? Color.white : ColorManager.GetColor("StarPanelInactive");
        }
        // After the ink purchase, a value above 1 shows only the overfill part scaled to
        // m_OverfillMax. For example, a max of 1.5 and inkPerc 1.25 give 0.25 / 0.5 = 0.5. At 1 or
        // below the bar returns to normal once, because SetOverfillState(false) clears both flags.
        if (m_InkWasTriggered)
        {
            if (inkPerc <= 1)
            {
                if (m_InkActive)
                {
                    SetOverfillState(false);
                }
            }
            else
            {
                m_InkBar.fillAmount = Mathf.Clamp01((inkPerc - 1f) / (m_OverfillMax - 1f));
            }

        }
    }

    public void UpdateFailTimer(bool active, float time)
    {
        m_FailTimer.transform.parent.gameObject.SetActive(active);
        // The float is shown as plain ToString output, with no rounding or time format.
        m_FailTimer.text = time.ToString();
    }

    /// <summary>
    /// Projects the world point to screen pixels with the main camera. If the HUD sits on a
    /// camera-space canvas, it converts those pixels back to a world position on that canvas plane
    /// so UI objects can be placed there.
    /// </summary>
    public Vector3 ScreenToCanvas(Vector3 worldPoint)
    {
        Camera cam = Camera.main;
        Vector3 canvasPos = cam.WorldToScreenPoint(worldPoint);
        Vector3 screenPoint = canvasPos;
        // Only the first camera-space canvas with a camera, found among this object and its
        // parents, is used.
        Canvas[] cs = GetComponentsInParent<Canvas>();
        foreach (Canvas c in cs)
        {
            if (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera != null)
            {
                RectTransform rt = c.transform as RectTransform;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, canvasPos, c.worldCamera, out screenPoint);
                break;
            }
        }
        // With no such canvas the screen pixel position is returned, which matches world space for
        // a screen-space overlay canvas.
        return screenPoint;
    }

    /// <summary>
    /// Starts the flyer at the given world point and animates it into the sugar star slot.
    /// </summary>
    public void GetFourthStar(Vector3 pos)
    {
        m_HasStar = true;
        m_StarFlyer.transform.position = ScreenToCanvas(pos);
        m_StarFlyer.SetActive(true);
        StartCoroutine(FlyStar());
    }

    IEnumerator FlyStar()
    {
        float timer = 0f;
        Vector3 startPos = m_StarFlyer.transform.position;
        Vector3 endPos = m_SugarStar.transform.position;
        // The loop ends once delta clamps to 1, because Lerp then returns endPos exactly. The
        // target is captured at the start, so the flyer does not follow a sugar star that moves
        // mid-flight.
        while (m_StarFlyer.transform.position != endPos)
        {
            timer += Time.deltaTime;
            float duration = 0.66f;
            float delta = Mathf.Clamp01(timer / duration);
            // The cubed delta eases in. For example, at 0.33 s delta is 0.5 and the flyer has
            // covered only 0.125 of the distance.
            m_StarFlyer.transform.position = Vector3.Lerp(startPos, endPos, delta * delta * delta);
            yield return null;
        }
        m_SugarStar.color = ColorManager.GetColor("StarActive");
        if (m_StarBG == null)
        {
            m_StarBG = m_SugarStar.transform.parent.GetComponent<Image>();
        }
        m_StarBG.color = Color.white;
        m_SugarStarFX.SetActive(true);
        m_StarFlyer.SetActive(false);
    }

    /// <summary>
    /// The reset callback runs before the level reload is requested.
    /// </summary>
    public void RestartLevel()
    {
        MenuData.m_Reset.Invoke();
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        GameStateManager.Instance.ReloadLevel();
    }

    /// <summary>
    /// Opens the pause menu and passes through the level number and the quit and reset callbacks;
    /// Escape takes the same path.
    /// </summary>
    public void ReturnHome()
    {
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        MenuPauseData menuData = new MenuPauseData();
        menuData.m_Level = MenuData.m_Level;
        menuData.m_Quit = MenuData.m_Quit;
        menuData.m_Reset = MenuData.m_Reset;
        StaticManager<MenuManager>.Instance.OpenMenu<MenuPause, MenuPauseData>(menuData);
    }

    /// <summary>
    /// Charges m_CupCost before invoking the callback. On success the button is greyed and
    /// disabled; on failure the out-of-resources menu gets this method as its completion callback.
    /// </summary>
    public void TriggerCupPowerup()
    {
        if (m_CupPowerup != null)
        {
            AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
            if (Player.UserWallet.SubtractItemFromInventory(CUPPOWERUP, m_CupCost))
            {
                m_CupPowerup.Invoke();
                int itemCount = Player.UserWallet.GetItemCount(CUPPOWERUP);
                m_CupPowerupCounter.text = itemCount.ToString();
                m_CupPowerupBlooper.enabled = false;
                m_CupPowerupBlooper.m_InheritInteractableFrom.enabled = false;
                m_CupPowerupBG.ChangeColor("InactiveGrey");
                m_CupActiveHighlight.SetActive(true);

            }
            else
            {
                TriggerOutOfResources(CUPPOWERUP, TriggerCupPowerup, m_CupCost);
            }
        }
    }

    /// <summary>
    /// The first use only shows an explanation popup whose close action calls this method again.
    /// The recorded key sends that call on to spend the item.
    /// </summary>
    public void TriggerInkPowerup()
    {
        if (m_InkPowerup != null)
        {
            AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
            if (!Player.UserWallet.HasKey("InkPow"))
            {
                OkayPopupData data = new OkayPopupData();
                data.m_Image = "Ico_ExtraInk";
                data.m_Desc = "InkPow_Desc";
                data.m_Header = "InkPow";
                data.m_CloseAction = TriggerInkPowerup;
                StaticManager<MenuManager>.Instance.OpenMenu<MenuOkayPopup, OkayPopupData>(data);
                Player.UserWallet.AddKey("InkPow");
            }
            else if (Player.UserWallet.SubtractItemFromInventory(INKPOWERUP, m_InkCost))
            {
                m_InkPowerup.Invoke();
                m_InkWasTriggered = true;
                int itemCount = Player.UserWallet.GetItemCount(INKPOWERUP);
                m_InkPowerupCounter.text = itemCount.ToString();
                m_InkPowerupBlooper.enabled = false;
                m_InkPowerupBlooper.m_InheritInteractableFrom.enabled = false;
                m_InkActiveHighlight.SetActive(true);
                m_InkButtonAnim.PlayAnimation(true);
                // The overfill range ends at the ink level last passed to UpdateInk. If that level
                // is below 1, the normal state is applied at once, which clears m_InkWasTriggered
                // again and greys the button.
                m_OverfillMax = m_InkPerc;
                SetOverfillState(m_InkPerc >= 1f);
                AudioManager.Instance.PlaySound("ui_activate_ink");

            }
            else
            {
                TriggerOutOfResources(INKPOWERUP, TriggerInkPowerup, m_InkCost);
            }
        }
    }

    /// <summary>
    /// Same pattern as the cup powerup: charge first, then invoke, grey out and disable, or open
    /// the out-of-resources menu with this method as the retry.
    /// </summary>
    public void TriggerSloMoPowerup()
    {
        if (m_SlomoPowerup != null)
        {
            AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
            if (Player.UserWallet.SubtractItemFromInventory(SLOPOWERUP, m_SloCost))
            {
                m_SlomoPowerup.Invoke();
                int itemCount = Player.UserWallet.GetItemCount(SLOPOWERUP);
                m_SloPowerupCounter.text = itemCount.ToString();
                m_SloPowerupBlooper.enabled = false;
                m_SloPowerupBlooper.m_InheritInteractableFrom.enabled = false;
                m_SloPowerupBG.ChangeColor("InactiveGrey");
                m_SloActiveHighlight.SetActive(true);
            }
            else
            {
                TriggerOutOfResources(SLOPOWERUP, TriggerSloMoPowerup, m_SloCost);
            }
        }
    }

    /// <summary>
    /// Follows the ink pattern: an explanation popup on first use, keyed by "FluidPow", then a
    /// charge, after which the button gets overfill colours and the animation.
    /// </summary>
    public void TriggerFluidPowerup()
    {
        if (m_FluidPowerup != null)
        {
            AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

            if (!Player.UserWallet.HasKey("FluidPow"))
            {
                OkayPopupData data = new OkayPopupData();
                data.m_Image = "Ico_ExtraFluid_x5";
                data.m_Desc = "FluidPow_Desc";
                data.m_Header = "FluidPow";
                data.m_CloseAction = TriggerFluidPowerup;
                StaticManager<MenuManager>.Instance.OpenMenu<MenuOkayPopup, OkayPopupData>(data);
                Player.UserWallet.AddKey("FluidPow");
            }
            else if (Player.UserWallet.SubtractItemFromInventory(FLUIDPOWERUP, m_FluidCost))
            {
                m_FluidPowerup.Invoke();
                int itemCount = Player.UserWallet.GetItemCount(FLUIDPOWERUP);
                m_FluidPowerupCounter.text = itemCount.ToString();
                m_FluidPowerupBlooper.enabled = false;
                m_FluidPowerupBlooper.m_InheritInteractableFrom.enabled = false;
                m_FluidPowerupBG.ChangeColor("InkOverfillInner");
                m_FluidPowerupOutline.ChangeColor("InkOverfillOuter");
                m_FluidActiveHighlight.SetActive(true);
                m_FluidButtonAnim.PlayAnimation(true);
                AudioManager.Instance.PlaySound("ui_activate_liquid");
            }
            else
            {
                TriggerOutOfResources(FLUIDPOWERUP, TriggerFluidPowerup, m_FluidCost);
            }
        }
    }

    /// <summary>
    /// m_IgnoreMinimum is always set. The hard flag is true only when the difficulty name is
    /// exactly "Hard", and this needs CurrentLevelData to be present.
    /// </summary>
    void TriggerOutOfResources(string itemID, System.Action func, int count, bool showAds = true)
    {
        OORData menuData = new OORData();
        menuData.m_CompleteCallback = func;
        menuData.m_ItemID = itemID;
        menuData.m_RequiredCount = count;
        menuData.m_IncludeAds = showAds;
        menuData.m_IgnoreMinimum = true;
        menuData.isHard = GameStateManager.Instance.CurrentLevelData.Difficulty == "Hard";
        StaticManager<MenuManager>.Instance.OpenMenu<MenuOutOfResources, OORData>(menuData);
    }

    /// <summary>
    /// Turns the regular banner on and the square banner off; Reset calls it.
    /// </summary>
    public void SetBannerAdState()
    {
        CoffeeAdManager.SetBannerAdState(true);
        CoffeeAdManager.SetSquareBannerAdState(false);
    }

    /// <summary>
    /// Both branches hide the ink bar background and first star panel and then zoop them back with
    /// true. They differ in colours, the first star's label and the flag given to the zoop on stars
    /// 2 and 3.
    /// </summary>
    void SetOverfillState(bool state)
    {
        if (state)
        {
            m_InkPowerupBG.ChangeColor("InkOverfillInner");
            m_InkPowerupOutline.ChangeColor("InkOverfillOuter");
            m_InkBarBG.gameObject.SetActive(false);
            ZoopAnimation.StartZoop(m_InkBarBG.gameObject, true);
            m_Star1Parent.gameObject.SetActive(false);
            ZoopAnimation.StartZoop(m_Star1Parent.gameObject, true);
            ZoopAnimation.StartZoop(m_Star2Parent.gameObject, false);
            ZoopAnimation.StartZoop(m_Star3Parent.gameObject, false);
            m_Star1Text.text = "3";
            m_InkBarFG.ChangeColor("InkOverfillInner");
            m_InkBarBG.ChangeColor("InkOverfillOuter");
        }
        else
        {
            // This branch also ends the ink powerup for the level: the button greys out and
            // m_InkActive stays false until Reset.
            m_InkActive = false;
            m_InkPowerupBG.ChangeColor("InactiveGrey");
            m_InkPowerupOutline.ChangeColor("White");
            m_InkWasTriggered = false;
            m_InkBarBG.gameObject.SetActive(false);
            ZoopAnimation.StartZoop(m_InkBarBG.gameObject, true);
            m_Star1Parent.gameObject.SetActive(false);
            ZoopAnimation.StartZoop(m_Star1Parent.gameObject, true);
            ZoopAnimation.StartZoop(m_Star2Parent.gameObject, true);
            ZoopAnimation.StartZoop(m_Star3Parent.gameObject, true);
            m_Star1Text.text = "1";
            m_InkBarFG.ChangeColor("ButtonYellow");
            m_InkBarBG.ChangeColor("White");
        }

    }

    public override void HandleEscape()
    {
        ReturnHome();
    }

    /// <summary>
    /// Shows the hint suggestion with a bloop; ShowHint and the first OnSetup hide it again.
    /// </summary>
    public void SuggestHint()
    {
        m_HintSuggestion.gameObject.SetActive(true);
        BloopAnimation.StartBloop(m_HintSuggestion);
    }

    public void HideSuggestHint()
    {
        m_HintSuggestion.gameObject.SetActive(false);
    }
    /// <summary>
    /// Restores the sugar star colour, the banner ads and only the fluid and ink buttons. The cup,
    /// slo-mo and hint buttons keep their used look, and m_InkWasTriggered and the ink bar colours
    /// are not changed here.
    /// </summary>
    public void Reset()
    {
        m_SugarStar.color = ColorManager.GetColor("UnselectedDarkBlue");
        m_HasStar = false;
        SetBannerAdState();

        m_FluidPowerupBlooper.enabled = true;
        m_FluidPowerupBlooper.m_InheritInteractableFrom.enabled = true;
        m_FluidPowerupBG.ChangeColor("PowerUps");
        m_FluidPowerupOutline.ChangeColor("White");
        m_FluidActiveHighlight.SetActive(false);

        m_InkPowerupBlooper.enabled = true;
        m_InkActive = true;
        m_InkPowerupBlooper.m_InheritInteractableFrom.enabled = true;
        m_InkPowerupBG.ChangeColor("PowerUps");
        m_InkPowerupOutline.ChangeColor("White");
        m_InkActiveHighlight.SetActive(false);
    }

}
