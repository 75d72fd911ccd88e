/*
 * Popup for a limited-time store pack. Setup fills in the title, description, icon, remaining time
 * and price, and adds one icon per granted item; the buy button starts an in-app purchase. When
 * the purchase callback fires, the pack is marked purchased, each item goes into the inventory
 * with its sound or equip effect, the caller's action runs and the menu closes.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LimitedPackData : IMenuData
{
    public StoreData m_Pack;
    public Action m_PurchaseAction;
}

public class MenuLimitedPack : PopupMenu<LimitedPackData>
{
    [SerializeField]
    private Text m_Price;
    [SerializeField]
    private Text m_Title;
    [SerializeField]
    private Text m_Desc;
    [SerializeField]
    private Text m_Timer;
    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private Transform m_Container;
    [SerializeField]
    private ChestOpenItem m_ItemPrefab;

    protected override void OnSetup(LimitedPackData menuData)
    {
        // Setup fills the menu only while m_Entries is empty, so setting up the same instance
        // again neither duplicates item icons nor refreshes the text.
        if (m_Entries.Count <= 0)
        {
            // The template object is hidden; only its clones are shown.
            m_ItemPrefab.gameObject.SetActive(false);
            m_Title.text = LocUtil.Localize(menuData.m_Pack.Name);
            m_Desc.text = LocUtil.Localize(menuData.m_Pack.Description);
            m_Icon.sprite = Resources.Load<Sprite>("Art/" + menuData.m_Pack.Image);
            TimeSpan time = TimeSpan.FromSeconds(Player.UserWallet.LimitedShopTime(menuData.m_Pack.ID));

            // Hours use TotalHours so spans longer than a day keep counting; for example, 93,780
            // seconds gives 26 hours and 3 minutes.
            m_Timer.text = LocUtil.Localize("LimitedTimeTimer", ((int)time.TotalHours).ToString(), time.Minutes.ToString());

            string currency = "";
            // A cash price takes precedence over an IAP ID; if neither applies, the price text
            // stays empty.
            if (menuData.m_Pack.CostCash > 0)
            {
                currency = menuData.m_Pack.CostCash.ToString();

                if (!Player.UserWallet.CanAffordItem(menuData.m_Pack.CostCash))
                    m_Price.color = ColorManager.GetColor("RejectRed");
            }
            else if (!string.IsNullOrEmpty(menuData.m_Pack.IAPID))
            {
                currency = TALDAVIO.IAPPurchaseManager.Instance.GetProductCost(menuData.m_Pack.IAPID, "");
            }

            // When offline, the localized offline label replaces any price.
            if ((Application.internetReachability == NetworkReachability.NotReachable))
            {
                currency = LocUtil.Localize("Offline");
            }
            m_Price.text = currency;

            for (int i = 0; i < menuData.m_Pack.GiveItems.Count; i++)
            {
                ItemData item = ItemDataDB.Get(menuData.m_Pack.GiveItems[i]);
                var itemIcon = Instantiate(m_ItemPrefab);

                // GiveItems and GiveAmounts are read with the same index, so GiveAmounts needs at
                // least as many entries as GiveItems.
                itemIcon.Init(item, menuData.m_Pack.GiveAmounts[i]);

                itemIcon.transform.SetParent(m_Container, false);
                itemIcon.gameObject.SetActive(true);

                m_Entries.Add(itemIcon);
            }
        }
    }

    public void ClickBuy()
    {
        // Only packs with an IAP ID can be bought here; for cash-priced packs the click does
        // nothing.
        if (!string.IsNullOrEmpty(MenuData.m_Pack.IAPID))
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MenuManager.Instance.OpenMenu<MenuNotConnected, NullMenuData>(null);
                return;
            }
            PurchaseManager.Instance.PurchaseItem(MenuData.m_Pack, FinishPurchase, true, "LimitedBundlePopup");
        }
    }

    private void FinishPurchase()
    {
        GiveItem();

        if (MenuData.m_PurchaseAction != null)
            MenuData.m_PurchaseAction();
        CloseMenu();
    }

    private void GiveItem()
    {
        Player.UserWallet.ItemPurchased(MenuData.m_Pack.ID);

        for (int i = 0; i < MenuData.m_Pack.GiveItems.Count; i++)
        {
            Player.UserWallet.AddItemToInventory(MenuData.m_Pack.GiveItems[i], MenuData.m_Pack.GiveAmounts[i], "store_item", MenuData.m_Pack);
            ItemData item = ItemDataDB.Get(MenuData.m_Pack.GiveItems[i]);

            if (MenuData.m_Pack.GiveItems[i] == PlayerWallet.CASHITEMID)
            {
                AudioManager.Instance.PlaySound("ui_collect_cash", -1f);
                // Integer division, then clamped into the range 3 to 100: 50,000 cash evaluates
                // the curve at 25, and 1,000 cash at 3.
                CurrencyExplosionManager.Get().m_CurrencyCurve.Evaluate(Mathf.Min(Mathf.Max(3, MenuData.m_Pack.GiveAmounts[i]/2000), 100f));
            }
            else if (item.Type == ItemType.Customization)
            {
                // Granted customization items are equipped immediately.
                CustomizationData customization = CustomizationDataDb.Get(item.ID);
                CustomizationManager.Instance.TryEquip(customization);
            }

            AudioManager.Instance.PlayItemCollectSound(MenuData.m_Pack.GiveItems[i]);
        }
    }

    /// <summary>
    /// Item icons spawned by setup; a non-empty list means the menu has already been filled.
    /// </summary>
    List<ChestOpenItem> m_Entries = new List<ChestOpenItem>();
}
