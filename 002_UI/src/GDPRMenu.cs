using System;
using UnityEngine;

public class GDPRMenuData : IMenuData
{
    public Action OnAccepted;
}

/// <summary>
/// The data-consent popup of the first launch. Accepting runs OnAccepted; whoever opened the menu
/// closes it (the boot waits for the acceptance, then closes it).
/// </summary>
public class GDPRMenu : PopupMenu<GDPRMenuData>
{
    public void ButtonAccept()
    {
        if (MenuData.OnAccepted != null)
        {
            MenuData.OnAccepted();
        }
    }

    /// <summary>
    /// Left empty: the back key cannot dismiss the consent, which the boot waits for.
    /// </summary>
    public override void HandleEscape()
    {
    }
}
