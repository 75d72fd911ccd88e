using System;
using System.Collections.Generic;
using Core;
using UnityEngine;

/// <summary>
/// Opens and closes the registered menus, one instance per menu type. The open menus form a stack:
/// the last opened is in front and the one it covers is backgrounded. When the front menu has
/// closed, the one under it comes back to the front and is set up again with its data. Every frame
/// it updates the open IMenuUpdateHandler menus and hands the back key to the front menu.
/// </summary>
public class MenuManager : StaticManager<MenuManager>
{
    public enum MenuTypes
    {
        Fullscreen,
        Popup
    }

    /// <summary>
    /// Canvas order between stacked menus; a menu's SortCanvas and SortFX children draw at offsets
    /// above its order.
    /// </summary>
    private const int SORT_STEP = 100;

    private class MenuEntry
    {
        public GameMenu m_Menu;
        public IMenuData m_Data;
        /// <summary>Backgrounded with its close animation, so it opens animated when it comes back.</summary>
        public bool m_Hidden;
    }

    private readonly Dictionary<Type, GameMenu> m_Menus = new Dictionary<Type, GameMenu>();
    private readonly List<MenuEntry> m_Open = new List<MenuEntry>();

    private Canvas m_Background;
    private SafeZoneData m_SafeZones;

    /// <summary>
    /// Tall screens (more than 2:1) have a notch and use the IphoneX safe zone and ad spacers.
    /// </summary>
    public static bool IsIphoneX()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return longSide > shortSide * 2f;
    }

    /// <summary>
    /// Keeps the UI scene's popup background, shown behind a popup in front. The menus are already
    /// under menuParent in the scene.
    /// </summary>
    public void BindSceneObjects(IMenuLoader loader, Canvas background, Transform menuParent)
    {
        m_Background = background;
        SortMenus();
    }

    /// <summary>
    /// The menu becomes the one opened for its type; registering it again changes nothing.
    /// </summary>
    public void RegisterMenu(GameMenu menu)
    {
        m_Menus[menu.GetType()] = menu;
        if (m_SafeZones != null)
        {
            menu.GetComponent<SafeZoneLayout>().Apply(m_SafeZones);
        }
    }

    public void SetSafeZones(SafeZoneData safeZones)
    {
        m_SafeZones = safeZones;
        foreach (GameMenu menu in m_Menus.Values)
        {
            if (menu != null)
            {
                menu.GetComponent<SafeZoneLayout>().Apply(safeZones);
            }
        }
    }

    /// <summary>
    /// Sets the menu up with the data in front of the others and returns it, or null when no menu
    /// of the type is registered. A menu already open comes to the front and is set up again.
    /// </summary>
    public TMenu OpenMenu<TMenu, TData>(TData data) where TMenu : GameMenu<TData> where TData : class, IMenuData
    {
        GameMenu menu;
        if (!m_Menus.TryGetValue(typeof(TMenu), out menu) || menu == null)
        {
            Debug.LogError(Str.Build("MenuManager.OpenMenu() ", typeof(TMenu).Name, " is not registered"));
            return null;
        }

        MenuEntry entry = Find(menu);
        bool skipAnim = entry != null && !entry.m_Hidden;
        if (entry != null)
        {
            m_Open.Remove(entry);
        }
        else
        {
            entry = new MenuEntry();
            entry.m_Menu = menu;
        }

        MenuEntry front = Front();
        if (front != null && (front.m_Menu.MenuState == GameMenu.MenuStateEnum.Open || front.m_Menu.MenuState == GameMenu.MenuStateEnum.Opening))
        {
            // A fullscreen menu hides the one it covers; a popup leaves it in view.
            front.m_Hidden = menu.MenuType == MenuTypes.Fullscreen;
            front.m_Menu.MenuBackgrounded(front.m_Hidden);
        }

        entry.m_Data = data;
        entry.m_Hidden = false;
        m_Open.Add(entry);
        SortMenus();
        menu.Setup(data, skipAnim);
        UpdateBannerAds();
        return (TMenu)menu;
    }

    /// <summary>
    /// GameMenu calls this once its close has finished (state Closed): the menu leaves the stack and
    /// is hidden. Called for a menu still open, it starts that menu's own close, which ends here.
    /// </summary>
    public void CloseMenu(Type menuType)
    {
        GameMenu menu;
        if (!m_Menus.TryGetValue(menuType, out menu) || menu == null)
        {
            return;
        }

        if (menu.MenuState != GameMenu.MenuStateEnum.Closed)
        {
            if (menu.MenuState != GameMenu.MenuStateEnum.Closing)
            {
                menu.CloseMenu();
            }
            return;
        }

        MenuEntry entry = Find(menu);
        bool wasFront = entry != null && entry == Front();
        m_Open.Remove(entry);
        menu.gameObject.SetActive(false);
        SortMenus();

        MenuEntry front = Front();
        if (wasFront && front != null && front.m_Menu.MenuState == GameMenu.MenuStateEnum.Background)
        {
            bool hidden = front.m_Hidden;
            front.m_Hidden = false;
            front.m_Menu.Setup(front.m_Data, !hidden);
        }
        UpdateBannerAds();
    }

    /// <summary>
    /// Closes every open menu; none comes back to the front.
    /// </summary>
    public void CloseAll()
    {
        List<MenuEntry> open = new List<MenuEntry>(m_Open);
        m_Open.Clear();
        for (int i = open.Count - 1; i >= 0; i--)
        {
            GameMenu menu = open[i].m_Menu;
            if (menu != null && menu.MenuState != GameMenu.MenuStateEnum.Closing)
            {
                menu.CloseMenu();
            }
        }
        SortMenus();
    }

    public void CloseTop()
    {
        MenuEntry front = Front();
        if (front != null && front.m_Menu.MenuState != GameMenu.MenuStateEnum.Closing)
        {
            front.m_Menu.CloseMenu();
        }
    }

    private void Update()
    {
        foreach (MenuEntry entry in m_Open.ToArray())
        {
            IMenuUpdateHandler handler = entry.m_Menu as IMenuUpdateHandler;
            if (handler != null && entry.m_Menu != null && m_Open.Contains(entry))
            {
                handler.OnUpdate();
            }
        }

        // The back key goes to the front menu once it has opened.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuEntry front = Front();
            if (front != null && front.m_Menu.MenuState == GameMenu.MenuStateEnum.Open)
            {
                front.m_Menu.HandleEscape();
            }
        }
    }

    private MenuEntry Find(GameMenu menu)
    {
        return m_Open.Find(entry => entry.m_Menu == menu);
    }

    /// <summary>
    /// The front menu, after dropping the menus that a scene change destroyed.
    /// </summary>
    private MenuEntry Front()
    {
        m_Open.RemoveAll(entry => entry.m_Menu == null);
        return m_Open.Count > 0 ? m_Open[m_Open.Count - 1] : null;
    }

    /// <summary>
    /// Orders the menus' canvases by their place in the stack and shows the popup background just
    /// under a popup in front.
    /// </summary>
    private void SortMenus()
    {
        MenuEntry front = Front();
        for (int i = 0; i < m_Open.Count; i++)
        {
            Canvas canvas = m_Open[i].m_Menu.Canvas;
            canvas.overrideSorting = true;
            canvas.sortingOrder = (i + 1) * SORT_STEP;
        }

        if (m_Background != null)
        {
            bool popup = front != null && front.m_Menu.MenuType == MenuTypes.Popup;
            m_Background.gameObject.SetActive(popup);
            if (popup)
            {
                m_Background.sortingOrder = front.m_Menu.Canvas.sortingOrder - 1;
            }
        }
    }

    /// <summary>
    /// The frontmost open menu that controls ads sets the banners.
    /// </summary>
    private void UpdateBannerAds()
    {
        for (int i = m_Open.Count - 1; i >= 0; i--)
        {
            IMenuAdController ads = m_Open[i].m_Menu as IMenuAdController;
            if (ads != null && m_Open[i].m_Menu != null)
            {
                ads.SetBannerAdState();
                return;
            }
        }
    }
}
