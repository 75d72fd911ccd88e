/*
 * A popup whose button starts a Facebook login and closes itself. A successful login pays a
 * one-time cash reward guarded by a wallet key. A failed login opens a generic error popup.
 */
using UnityEngine;

public class MenuFacebook : PopupMenu<NullMenuData>
{
	public static string s_FirstTimeProperty = "FacebookFirstLink"; 
	
	public void ButtonFacebook()
	{
		Singleton<FBManager>.Instance.Login(OnLogin);
		CloseMenu();
	}
	
	private void OnLogin(bool result)
	{
		if (result)
		{
			if (!Player.UserWallet.HasKey(s_FirstTimeProperty))
			{
				// The reward amount comes from a float property, and the cast to int drops any
				// fraction.
				int reward = (int)FloatPropertyDB.GetFloat(s_FirstTimeProperty);
				Player.UserWallet.AddItemToInventory(PlayerWallet.CASHITEMID, reward);
				Player.UserWallet.AddKey(s_FirstTimeProperty);
			}
		}
		else
		{
			OkayPopupData m = new OkayPopupData();

			m.m_Desc = "GenErrorBody";
			m.m_Header = "GenErrorHeader";
			m.m_Image = "Ico_NoConnection";
			StaticManager<MenuManager>.Instance.OpenMenu<MenuOkayPopup, OkayPopupData>(m);
		}
	}



}
