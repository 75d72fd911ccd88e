/*
 * Drives the settings screen. On setup it mirrors the player's stored sound, music and vibration
 * flags into paired on/off indicator objects and decides which network-dependent buttons are
 * usable. Its public Click and Button methods serve as UI button handlers. Each toggle flips its
 * flag on Player.CurrentUser.Settings and swaps the two indicators, and the sound and music
 * toggles also tell the AudioManager. The other buttons open menus through the MenuManager or hand
 * off to the IAP manager, the social-link manager or a URL.
 */
using UnityEngine;
using UnityEngine.UI;

using TALDAVIO;

//Don't need to pass in data for this menu
public class SettingsMenuData : IMenuData
{
    public SettingsMenuData()
    {

    }
}

public class MenuSettings : FullscreenMenu<SettingsMenuData>
{
    /// <summary>
    /// Each setting has an Off object and an On object, and OnSetup and the toggles keep exactly
    /// one of each pair active.
    /// </summary>
    [SerializeField]
    private GameObject m_FXOff;
    [SerializeField]
    private GameObject m_MusicOff;
    [SerializeField]
    private GameObject m_VibrationOff;
    [SerializeField]
    private GameObject m_FXOn;
    [SerializeField]
    private GameObject m_MusicOn;
    [SerializeField]
    private GameObject m_VibrationOn;
    [SerializeField]
    private GameObject m_CheatButton;
    [SerializeField]
    private GameObject m_RestorePurchasesContainer;
    [SerializeField]
    private UIButtonBloop m_DailyBloop;
    [SerializeField]
    private SpriteColorer m_DailyColor;
    [SerializeField]
    private UIButtonBloop m_FBBloop;
    [SerializeField]
    private SpriteColorer m_FBColor;

    //--------------
    protected override void OnSetup(SettingsMenuData menuData)
    {
        m_FXOff.SetActive(!Player.CurrentUser.Settings.m_FXOn);
        m_MusicOff.SetActive(!Player.CurrentUser.Settings.m_MusicOn);
        m_VibrationOff.SetActive(!Player.CurrentUser.Settings.m_VibrationOn);
        m_FXOn.SetActive(Player.CurrentUser.Settings.m_FXOn);
        m_MusicOn.SetActive(Player.CurrentUser.Settings.m_MusicOn);
        m_VibrationOn.SetActive(Player.CurrentUser.Settings.m_VibrationOn);

        m_RestorePurchasesContainer.SetActive(Application.platform == RuntimePlatform.IPhonePlayer); //Restore purchases only available on iOS

        // Daily login needs stars on the level given by the DailyRewardMinLevel property (a float
        // cast to int) and a network connection. Otherwise the bloop and the component it inherits
        // interactability from are disabled and the button turns grey.
        bool canDailyLogin = Player.CurrentUser.GetStarsForLevel((int)FloatPropertyDB.GetFloat("DailyRewardMinLevel")) > 0 && Application.internetReachability != NetworkReachability.NotReachable;
        m_DailyBloop.enabled = canDailyLogin;
        m_DailyBloop.m_InheritInteractableFrom.enabled = canDailyLogin;
        m_DailyColor.ChangeColor(canDailyLogin ? "ButtonOrange" : "InactiveGrey");

        // The cheat button is always hidden on setup.
        m_CheatButton.SetActive(false);

        // Facebook login counts as available only when online and while the wallet lacks
        // MenuFacebook's first-time key. The button's parent object is deactivated at the end
        // either way.
        bool canFBLogin = Application.internetReachability != NetworkReachability.NotReachable && !Player.UserWallet.HasKey(MenuFacebook.s_FirstTimeProperty);
        m_FBBloop.enabled = canFBLogin;
        m_FBBloop.m_InheritInteractableFrom.enabled = canFBLogin;
        m_FBColor.ChangeColor(canDailyLogin ? "ButtonOrange" : "InactiveGrey");
        m_FBBloop.transform.parent.gameObject.SetActive(false);
    }
    public void ClickFX()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        // The flag is flipped first so that the indicators and the audio call below both read the
        // new value.
        Player.CurrentUser.Settings.m_FXOn = !Player.CurrentUser.Settings.m_FXOn;

        m_FXOff.SetActive(!Player.CurrentUser.Settings.m_FXOn);
        m_FXOn.SetActive(Player.CurrentUser.Settings.m_FXOn);

        Singleton<AudioManager>.Instance.SetSFXEnabled(Player.CurrentUser.Settings.m_FXOn);
    }
    public void ClickMusic()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Player.CurrentUser.Settings.m_MusicOn = !Player.CurrentUser.Settings.m_MusicOn;

        m_MusicOff.SetActive(!Player.CurrentUser.Settings.m_MusicOn);
        m_MusicOn.SetActive(Player.CurrentUser.Settings.m_MusicOn);

        Singleton<AudioManager>.Instance.SetMusicEnabled(Player.CurrentUser.Settings.m_MusicOn);
    }
    public void ClickVibrate()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        // Vibration has no AudioManager call, so only the stored flag and its indicators change.
        Player.CurrentUser.Settings.m_VibrationOn = !Player.CurrentUser.Settings.m_VibrationOn;

        m_VibrationOff.SetActive(!Player.CurrentUser.Settings.m_VibrationOn);
        m_VibrationOn.SetActive(Player.CurrentUser.Settings.m_VibrationOn);
    }
    public void ClickLanguages()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        LanguagesMenuData data = new LanguagesMenuData();
        StaticManager<MenuManager>.Instance.OpenMenu<MenuLanguages, LanguagesMenuData>(data);
    }
    public void ButtonFacebook()
    {
        StaticManager<MenuManager>.Instance.OpenMenu<MenuFacebook, NullMenuData>(new NullMenuData());
    }
    public void ButtonRate()
    {
        StaticManager<MenuManager>.Instance.OpenMenu<MenuRateUs, NullMenuData>(new NullMenuData());
    }
    public void ButtonSocialLink()
    {
        Singleton<SocialLinkManager>.Instance.TryLink();
    }
    public void ButtonRestorePurchases()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Singleton<IAPPurchaseManager>.Instance.RestorePurchases();
    }
    public void ButtonPrivacyPolicy()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        Application.OpenURL("https://studio.example/privacy-policy/");
    }
    public void ButtonEmail()
    {
        string email = "MyCoffee@studio.example";
        // Both query values go through MyEscapeURL so that names with spaces or symbols don't
        // break the mailto link.
        string subject = MyEscapeURL("Support USERID:" + Singleton<AccountManager>.Instance.UserName); 
        string body = MyEscapeURL("Platform:" + Singleton<SocialLinkManager>.Instance.PlatformString());
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }
    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }
    public void ButtonCheat()
    {
        StaticManager<MenuManager>.Instance.OpenMenu<MenuCheat,CheatData>(new CheatData());
    }
    public void ButtonDailyLogin()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

        // Connectivity is checked again at click time because it can change after OnSetup set the
        // button's state. Offline players get the not-connected menu instead, and both menus open
        // with null data.
        bool check = Application.internetReachability == NetworkReachability.NotReachable;

        if(check)
        {
            StaticManager<MenuManager>.Instance.OpenMenu<MenuNotConnected, NullMenuData>(null);
        }
        else
        {
            StaticManager<MenuManager>.Instance.OpenMenu<MenuDailyLogin, NullMenuData>(null);
        }
    }
}
