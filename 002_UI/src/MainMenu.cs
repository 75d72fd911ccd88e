/*
 * Opens the main menu one frame after starting, then, when the internet is reachable and
 * GameStateManager's m_OpenMenu is empty, also opens the daily login menu if the current user
 * qualifies.
 */
using System.Collections;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    System.Collections.IEnumerator Start()
    {
        yield return null;

        MenuMainData data = new MenuMainData();
        StaticManager<MenuManager>.Instance.OpenMenu<MenuMain, MenuMainData>(data);

        if (Application.internetReachability != NetworkReachability.NotReachable && string.IsNullOrEmpty(Singleton<GameStateManager>.Instance.m_OpenMenu))
        {
            if (Player.CurrentUser.ShowDailyLogin())
            {
                StaticManager<MenuManager>.Instance.OpenMenu<MenuDailyLogin, NullMenuData>(null);
            }
        }
    }
}
