/*
 * Purchase confirmation that, for items with a cash cost, shows a discounted price and a discount
 * banner and checks affordability against that price; Equip looks up the first granted item as a
 * customization, tries to equip it, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTempItemPurchaseConfirmation : MenuPurchaseConfirmation
{
    [SerializeField] Text m_BannerText;

    protected override void OnSetup(PurchaseConfirmationData menuData)
    {
        base.OnSetup(menuData);
        if (menuData.m_Data.CostCash > 0)
        {
            float tempRate = FloatPropertyDB.GetFloat("TempItemDiscount");
            // The cast truncates toward zero, so a cost of 99 at a rate of 0.5 gives 49.5 and
            // shows as 49.
            int itemDisc = (int)(menuData.m_Data.CostCash * tempRate);
            m_Cost.text = itemDisc.ToString();
            m_BannerText.text = LocUtil.Localize("Discount", (tempRate * 100).ToString());
            // Affordability is judged on the discounted price, not the item's listed cost.
            m_CanPurchase = Player.UserWallet.CanAffordItem(itemDisc);
            m_Cost.color = m_CanPurchase ? Color.white : ColorManager.GetColor("RejectRed");
        }
    }

    public void Equip()
    {
        // Needs GiveItems to hold at least one entry, and only the first one is equipped.
        CustomizationData customization = DataBase<CustomizationData, CustomizationDataDb>.Get(MenuData.m_Data.GiveItems[0]);
        CustomizationManager.Instance.TryEquip(customization);
        CloseMenu();
    }
}
