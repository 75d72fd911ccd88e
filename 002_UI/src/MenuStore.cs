/*
 * Runs the fullscreen store. OnSetup initialises every tab item and selects the starting tab only
 * for fresh menu data. ChangeTab switches tabs: it highlights the matching tab item and tab image,
 * scrolls to the top and writes the index back into the menu data, so a later setup keeps the
 * current tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuStore : FullscreenMenu<StoreMenuData>, IMenuAdController, IMenuUpdateHandler
{
    #region Inspector
    private const string TABSELECTEDCOLOR = "ShopOrange";
    private const string TABUNSELECTEDCOLOR = "ButtonBlue";

    [SerializeField]
    private List<StoreTabMenuItem> m_Tabs = new List<StoreTabMenuItem>();

    [SerializeField]
    private List<SpriteColorer> m_TabImages = new List<SpriteColorer>();

    [SerializeField]
    private ScrollRect m_Scroll;

    [SerializeField]
    private Image m_CashReadout;
    #endregion

    private int m_CurrentTab;

    //--------------
    protected override void OnSetup(StoreMenuData menuData)
    {
        foreach (StoreTabMenuItem obj in m_Tabs)
        {
            obj.Init();
        }

        CurrencyExplosionManager.Get().m_DefaultImageObj = m_CashReadout;

        // Only change tabs if this is a new instance of the data; don't change tabs if we are just re-inited
        if (!menuData.m_Inited)
        {
            ChangeTab(menuData.m_StartingTab, false);
            menuData.m_Inited = true;
        }
    }
    //--------------
    public void OnUpdate()
    {
    }
    //--------------
    public void ButtonChangeTab(int index)
    {
        ChangeTab(index, true);
    }
    //--------------
    public void ChangeTab(int index, bool useButtonSound = true)
    {
        if (useButtonSound)
        {
            Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        }

        MenuData.m_StartingTab = index;

        foreach (StoreTabMenuItem entry in m_Tabs)
        {
            entry.SetState(entry.TabIndex == index);
        }

        // Vector2.one puts the scroll view at its top end, so each tab starts from its first
        // entries.
        m_Scroll.normalizedPosition = Vector2.one;

        // Tab images are matched by their list position, while tab items are matched by their own
        // TabIndex.
        for (int i = 0; i < m_TabImages.Count; ++i)
        {
            m_TabImages[i].ChangeColor(i == index ? TABSELECTEDCOLOR : TABUNSELECTEDCOLOR);
        }
    }
    //--------------
    public void SetBannerAdState()
    {
        // The store keeps both kinds of banner ad hidden.
        CoffeeAdManager.SetBannerAdState(false);
        CoffeeAdManager.SetSquareBannerAdState(false);
    }
}
