/*
 * Shows a popup for a newly received item, filling in its name, art and duration from the menu
 * data, and lets the player equip it through the customization database before closing.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////
public class NewItemData : IMenuData
{
    // New item to show.
    public ItemData m_Item;
}

///////////////////////////////////
public class MenuNewItem : PopupMenu<NewItemData>
{
    [SerializeField] private Text  m_ItemName     = null;
    [SerializeField] private Text  m_ItemDuration = null;
    [SerializeField] private Image m_Sprite       = null;

    /////////////////////////////////////
    protected override void OnSetup(NewItemData menuData)
    {
        m_ItemName.text = LocUtil.Localize(menuData.m_Item.Name);
        // Sprite path is "Art/" plus the item's image name, loaded from Resources.
        m_Sprite.sprite = Resources.Load<Sprite>(Str.Build("Art/", menuData.m_Item.Image));
        m_ItemDuration.text = LocUtil.Localize("Duration:", menuData.m_Item.Duration.ToString());

        AudioManager.Instance.PlaySound("ui_starcrate_newitem");
    }

    /////////////////////////////////////
    public void Equip()
    {
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

        // Looks up the customization entry by the item's ID; items with no entry are not equipped,
        // but the menu still closes.
        CustomizationData equip = CustomizationDataDb.Get(MenuData.m_Item.ID);
        if (equip != null)
            CustomizationManager.Instance.TryEquip(equip);

        CloseMenu();
    }
}
