/*
 * Shows a popup, opened when the player lacks an item, that pauses the game and offers up to four
 * store offers giving that item. Each purchase calls PurchaseComplete. It keeps the popup open
 * until the owned count reaches the requirement, then runs the caller's callback and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OORData : IMenuData {
	public string m_ItemID;
	public int m_RequiredCount;
	public bool m_IgnoreMinimum;
	/// <summary>
	/// Defaults to true, so ad-based offers are included unless the caller turns them off.
	/// </summary>
	public bool m_IncludeAds = true;
	public bool isHard;
	public Action m_CompleteCallback;
}

public class MenuOutOfResources : PopupMenu<OORData> {
	[SerializeField] private Text m_NameText;
	[SerializeField] private Image m_ItemIcon;
	[SerializeField] private Text m_Description;
	[SerializeField] private Transform m_Container;
	[SerializeField] private MiniStoreItem m_Prefab;
	[SerializeField] private Text m_OwnedCount;
	[SerializeField] private Image m_CashReadout;
	[SerializeField] private SpriteColorer m_BackgronudColorer;
	[SerializeField] private SpriteColorer m_HeaderColorer;

	/// <summary>
	/// A pool of offer rows reused across openings; rows that are not needed are hidden rather than
	/// destroyed.
	/// </summary>
	private List<MiniStoreItem> m_Entries = new List<MiniStoreItem>();

	// Use this for initialization
	protected override void OnSetup(OORData menuData) {
		Time.timeScale = 0f;

		ItemData item = ItemDataDB.Get(menuData.m_ItemID);
		// An unknown item ID leaves the popup unfilled, with time still paused.
		if (item == null) {
			return;
		}

		// Hard-difficulty hints get red styling and their own text. The minimum is ignored when
		// exactly one hint is missing: a cost of 3 with 2 owned gives 1, so offers giving a single
		// hint qualify.
		if (MenuData.isHard && MenuData.m_ItemID.Contains("Hint")) {
			DifficultyData data = DifficultyDataDB.Get("Hard");
			m_BackgronudColorer.ChangeColor("HardBGRed");
			m_HeaderColorer.ChangeColor("HardHeaderRed");
			m_ItemIcon.sprite = Resources.Load<Sprite>("Art/Ico_Hint_Hard");
			MenuData.m_IgnoreMinimum = (data.HintCost - Player.UserWallet.GetItemCount("Powerup_Hint")) == 1;
			m_Description.text = LocUtil.Localize("UI_OOR_HARDHINT_DESC", data.HintCost, Player.UserWallet.GetItemCount("Powerup_Hint"));
			m_NameText.text = LocUtil.Localize("UI_OOR_HARDHINT_TITLE");
			Player.UserWallet.AddKey("HardHint");
		}
		else {
			m_ItemIcon.sprite = Resources.Load<Sprite>("Art/" + item.Image);
			m_NameText.text = LocUtil.Localize(item.Name);
			m_Description.text = LocUtil.Localize(item.Description);
			m_BackgronudColorer.ChangeColor("LevelBG");
			m_HeaderColorer.ChangeColor("HeaderBlue");
		}

		m_OwnedCount.text = Player.UserWallet.GetItemCount(menuData.m_ItemID).ToString();

		CurrencyExplosionManager.Get().m_DefaultImageObj = m_CashReadout;

		// The minimum amount an offer must give is 1 when the minimum is ignored, otherwise the
		// required count.
		List<StoreData> toPresent = StoreDataDB.ByGiveAndAmount(menuData.m_ItemID, menuData.m_IgnoreMinimum ? 1 : menuData.m_RequiredCount, menuData.m_IncludeAds);
		m_Prefab.gameObject.SetActive(false);

		// Used to limit the number of menu items we open
		int iter = 0;

		// Disable all entries
		for (int i = 0; i < m_Entries.Count; ++i) {
			m_Entries[i].gameObject.SetActive(false);
		}

		foreach (StoreData data in toPresent) {
			MiniStoreItem newItem = null;
			if (m_Entries.Count > iter) {
				newItem = m_Entries[iter];
			}
			else {
				newItem = Instantiate(m_Prefab);
				m_Entries.Add(newItem);
			}

			newItem.transform.SetParent(m_Container, false);
			newItem.Init(data, PurchaseComplete, "out_of_resources_" + data.Name, true);

			++iter;
			// Stops after the fourth row, so any further matching offers are not shown.
			if (iter >= 4) {
				return;
			}
		}
	}

	protected override void OnClosed() {
		Time.timeScale = LevelManager.s_MaxTimeScale;
	}

	private void PurchaseComplete() {
		// E.g. 3 required and 2 owned after a purchase: the count updates and the popup stays
		// open.
		int count = Player.UserWallet.GetItemCount(MenuData.m_ItemID);
		if (count < MenuData.m_RequiredCount) {
			m_OwnedCount.text = count.ToString();
		}
		else {
			if (MenuData.m_CompleteCallback != null) {
				MenuData.m_CompleteCallback();
			}

			CloseMenu();
		}
	}
}
