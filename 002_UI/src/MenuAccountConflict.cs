/*
 * Popup that offers a choice between cloud and local account data. It shows the cloud level, runs
 * the matching callback (the cloud one with the ID, the local one with no argument), then closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AccountConflictData : IMenuData
{
    public string m_Id;
    public int m_Level;

    public Action<string> m_TakeCloudAction;
    public Action m_TakeLocalAction;
}

public class MenuAccountConflict : PopupMenu<AccountConflictData>
{
    [SerializeField]
    private Text m_CloudID;

    protected override void OnSetup(AccountConflictData menuData)
    {
        m_CloudID.text = LocUtil.Localize("Pause_Level", menuData.m_Level.ToString());
    }

    public void CloudClicked()
    {
        if (MenuData.m_TakeCloudAction != null)
            MenuData.m_TakeCloudAction(MenuData.m_Id);

        CloseMenu();
    }

    public void LocalClicked()
    {
        if (MenuData.m_TakeLocalAction != null)
            MenuData.m_TakeLocalAction();
        CloseMenu();
    }

    /// <summary>
    /// Left empty, so escape does nothing here; within this class the popup closes only through the
    /// two buttons.
    /// </summary>
    public override void HandleEscape()
    {
        
    }
}
