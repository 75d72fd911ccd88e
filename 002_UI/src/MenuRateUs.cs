/*
 * Rate button stores a rating key in the player's wallet, opens this app's store page, then closes
 * the popup.
 */
using UnityEngine;

public class MenuRateUs : PopupMenu<NullMenuData>
{
    public const string RATEKEY = "Rated";

    public void ButtonRate()
    {
        Player.UserWallet.AddKey(RATEKEY);
        Application.OpenURL("market://details?id=" + Application.identifier);
        CloseMenu();
    }
}
