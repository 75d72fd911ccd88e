/*
 * Toggles a bottom panel and opens the level end, level select and title menus through the menu
 * manager, each with fixed sample data.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTest : MonoBehaviour
{
    [SerializeField]
    GameObject m_BottomPanel;
    [SerializeField]
    Text m_ButtonText;

    int windowsOpened = 0;

    public void ChangeBottomVisiblilty()
    {
        m_BottomPanel.SetActive(!m_BottomPanel.activeSelf);
        // Reads activeSelf after the toggle, so the label shows X while the panel is visible and -
        // while it is hidden.
        m_ButtonText.text = (m_BottomPanel.activeSelf) ? "X" : "-";
    }

    public void OpenLevelEnd(bool success)
    {
        LevelEndMenuData data = new LevelEndMenuData();
        data.m_Victory = success;
        data.m_Level = 50;
        data.m_Stars = 2;

        StaticManager<MenuManager>.Instance.OpenMenu<MenuLevelEnd, LevelEndMenuData>(data);
    }

    public void OpenLevelSelect()
    {
        LevelSelectData data = new LevelSelectData();
        // The literal 01 is just the integer 1.
        data.m_WorldID = 01;

        StaticManager<MenuManager>.Instance.OpenMenu<MenuLevelSelect, LevelSelectData>(data);
    }

    public void OpenTitle()
    {
        MenuMainData data = new MenuMainData();

        StaticManager<MenuManager>.Instance.OpenMenu<MenuMain, MenuMainData>(data);
    }
}
