/*
 * Shows the popup offering the no-ads purchase. OnSetup fills in text, colour and price from the
 * store entry under PlayerWallet.NOADSID. The purchase callback grants the items and closes the
 * popup.
 */
using TALDAVIO;
using UnityEngine;
using UnityEngine.UI;

public class MenuNoAds : PopupMenu<NullMenuData>, IMenuAdController {
	[SerializeField] private Text m_Body;
	[SerializeField] private Text m_Header;
	[SerializeField] private Image m_Image;
	[SerializeField] private Text m_Cost;
	[SerializeField] private SpriteColorer m_Colorer;

	private StoreData m_Item;

	// Use this for initialization
	protected override void OnSetup(NullMenuData menuData) {
		m_Item = StoreDataDB.Get(PlayerWallet.NOADSID);

		string body = LocUtil.Localize(m_Item.Description);
		string header = LocUtil.Localize(m_Item.Name);

		m_Body.text = body;
		m_Header.text = header;
		m_Colorer.ChangeColor(m_Item.BGColor);

		// The price falls back in order: a cash cost above zero, then the store price for the IAP
		// ID with CostUSD passed as a default string, otherwise the localized "Free".
		string cost = LocUtil.Localize("Sheet1/Free");

		if (m_Item.CostCash > 0) {
			cost = m_Item.CostCash.ToString();
		}
		else if (!string.IsNullOrEmpty(m_Item.IAPID)) {
			cost = Singleton<IAPPurchaseManager>.Instance.GetProductCost(m_Item.IAPID, m_Item.CostUSD.ToString());
		}

		m_Cost.text = cost;
	}

	public void ClickBuy() {
		Singleton<PurchaseManager>.Instance.PurchaseItem(m_Item, BuyComplete, true, "Menu_NoAds");
	}

	/// <summary>
	/// Records the purchase, then grants each GiveItems entry with the amount at the same index
	/// before closing.
	/// </summary>
	private void BuyComplete() {
		Player.UserWallet.ItemPurchased(m_Item.ID);

		for (int i = 0; i < m_Item.GiveItems.Count; ++i) {
			Player.UserWallet.AddItemToInventory(m_Item.GiveItems[i], m_Item.GiveAmounts[i], string.Empty, null);
			Singleton<AudioManager>.Instance.PlayItemCollectSound(m_Item.GiveItems[i]);
		}

		CloseMenu();
	}

	// IMenuAd Controller
	public void SetBannerAdState() {
		CoffeeAdManager.SetBannerAdState(false);
		CoffeeAdManager.SetSquareBannerAdState(false);
	}
}
