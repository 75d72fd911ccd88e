/*
 * A popup that sends the player to a store page when it closes. It ignores the escape key, and
 * once setup has run, every update turns off its canvas's override sorting.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuForceUpdate : PopupMenu<NullMenuData>, IMenuUpdateHandler
{
    bool m_PostSetupUpdate = false;

    protected override void OnSetup(NullMenuData menuData)
    {
        m_PostSetupUpdate = true;
    }

    public void OnUpdate()
    {
        if (m_PostSetupUpdate == true)
        {
            Canvas.overrideSorting = false; // force update is special
        }
    }

    protected override void OnClosed()
    {
        Click();
        base.OnClosed();
    }

    public void Click()
    {
        string url = "https://itunes.apple.com/ca/app/wheres-my-coffee/id1451131439?ls=1&mt=8";
    // This second assignment replaces the first, so the Google Play link is the one that opens.
    url = "https://play.google.com/store/apps/details?id=ca.melvario.coffee&hl=en";
        Application.OpenURL(url);
    }
    
    /// <summary>
    /// The empty override gives escape no effect, leaving close as the only route.
    /// </summary>
    public override void HandleEscape()
    {

    }

}
