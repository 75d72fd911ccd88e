/*
 * Store entry for a cup, cup face or pen customization. Init looks up the customization from the
 * first given item and shows the price only while none is owned. It marks the entry green when
 * equipped and previews the other equipped cup part alongside it. Timed items switch to a
 * countdown or a hidden placeholder. The static equipment-changed event drives ReInit, which
 * refreshes all of this. A click buys when the item is not yet owned and equips otherwise; a
 * purchase made this way is equipped once the item shows up in the wallet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationStoreItem : StoreItem
{
    [SerializeField]
    GameObject m_SelectedObject;

    [SerializeField]
    Image m_SecondaryImage;

	[SerializeField]
	SpriteColorer m_Border;

	[SerializeField]
	SpriteColorer m_FillColor;

	[SerializeField]
	Image m_TimerFill;
	

    CustomizationData m_CustData;
    ItemData m_Item;
    bool m_PurchaseAttempt = false;


    public override void Init(StoreData data, Action action, string source, bool ignoreConfirm = false)
    {
        base.Init(data, action, source, ignoreConfirm);
        m_CustData = CustomizationDataDb.Get(data.GiveItems[0]);
        if (m_CustData == null)
        {
            Debug.LogError("Store item assigned to a customization object but doesnt have a customizationItem");
            return;
        }

        ChangeSelectedState();

        // The price is hidden as soon as the wallet holds one or more of the item.
        m_PriceObject.SetActive(Player.UserWallet.GetItemCount(m_CustData.ID) <= 0);

        ConfigureSecondary();

        // Static event, removed again in OnDestroy. Every equipment change anywhere re-runs ReInit
        // on this entry.
        CustomizationManager.m_EquipmentChanged += HandleEquipChanged;

	    long time = Player.UserWallet.TempItemTime(m_CustData.ID);
	    m_Item = ItemDataDB.Get(m_CustData.ID);


	    // The timed display is used only when the wallet reports a non-zero time and the item has
	    // a positive duration. Otherwise the normal art and the secondary preview stay.
	    if(time != 0 && m_Item.Duration > 0.0f)
	    {
		    SetupAsTemp(time);
	    }

	    // A BonusTag of exactly "Rare" gives the orange flag; any other tag gives purple.
	    m_Flag.ChangeColor(data.BonusTag == "Rare" ? "RareOrange" : "EpicPurple");
    }

    void SetupAsTemp(long time)
    {
        // A negative time shows the hidden state: no price or icon, grey fill, the "Hidden" label
        // and placeholder art for the three types.
        if(time < 0)
        {
	        m_SecondaryImage.gameObject.SetActive(false);
	        m_CashIcon.SetActive(false);
	        m_Cost.text = LocUtil.Localize("Hidden");
	        m_Cost.color = Color.white;
	        m_FillColor.ChangeColor("InactiveGrey");
	        switch(m_CustData.Type)
	        {
              
		        case CustomizationManager.CustomizationType.Cup:
			        m_Image.sprite = Resources.Load<Sprite>("Art/Cup_PorcelainHidden");
			        break;
		        case CustomizationManager.CustomizationType.PenModel:
			        m_Image.sprite = Resources.Load<Sprite>("Art/Drawing_PenHidden");
			        break;
		        case CustomizationManager.CustomizationType.CupFace:
			        m_Image.sprite = Resources.Load<Sprite>("Art/Cup_FaceHidden");
			        break;

	        }
	        

        }
        else
        {
	        TimeSpan dT = TimeSpan.FromSeconds(time);

	        m_CashIcon.SetActive(false);
	        // TotalHours is cast rather than Hours, so a stay past one day keeps its full hour
	        // count. For example, 90000 seconds gives "25" hours and "0" minutes.
	        m_Cost.text = LocUtil.Localize("Time", ((int)dT.TotalHours).ToString(),  dT.Minutes.ToString());
	        m_Cost.color = Color.white;
        }
    }

    void ChangeSelectedState()
    {
	    // The border is green and the selected marker is shown only while the wallet reports this
	    // item as equipped.
	    m_Border.ChangeColor(Player.UserWallet.IsItemEquiped(m_CustData) ? "SelectedGreen" : "White");
	    m_SelectedObject.SetActive(Player.UserWallet.IsItemEquiped(m_CustData));
    }

    void HandleEquipChanged(object o, EventArgs args)
    {
        ReInit();
    }

    void ConfigureSecondary()
    {
        if (m_SecondaryImage == null)
        {
            return;
        }

        // A cup previews the equipped face, and any type not listed also falls back to the face.
        var secondaryType = CustomizationManager.CustomizationType.CupFace;
        switch (m_CustData.Type)
        {
            case CustomizationManager.CustomizationType.PenModel:
                m_SecondaryImage.gameObject.SetActive(false);
                return;

            case CustomizationManager.CustomizationType.CupFace:
                secondaryType = CustomizationManager.CustomizationType.Cup;
                // A lower sibling index draws first, so for a face item the equipped cup sits
                // behind it. For a cup item, at index 1, the equipped face draws over it.
                m_SecondaryImage.transform.SetSiblingIndex(0);
                break;
            case CustomizationManager.CustomizationType.Cup:
                m_SecondaryImage.transform.SetSiblingIndex(1);
                break;
        }

        string customItemID = Player.UserWallet.GetCustomizationItem(secondaryType);
        // The equipped item ID is mapped to its store asset name, which names the sprite under
        // Art/.
        customItemID = StoreDataDB.GetStoreAssetForCustomizationItem(customItemID);

        m_SecondaryImage.gameObject.SetActive(true);
        m_SecondaryImage.sprite = Resources.Load<Sprite>("Art/"+ customItemID);
    }

    public override void ReInit()
    {
        if(m_CustData != null)
        {
            // A purchase started in ClickItem is equipped, once only, on the first refresh that
            // finds it owned: the refresh for the cash taken comes before the item is given.
            if (m_PurchaseAttempt && Player.UserWallet.GetItemCount(m_CustData.ID) > 0)
            {
                CustomizationManager.Instance.TryEquip(m_CustData);
                m_PurchaseAttempt = false;
            }

	        long time = Player.UserWallet.TempItemTime(m_CustData.ID);
	        // Uses m_Item cached in Init, so this needs Init to have reached that lookup.
	        if (time != 0 && m_Item.Duration > 0.0f)
	        {
		        SetupAsTemp(time);
	        }
	        else
	        {
		        ConfigureSecondary();
	        }

	        ChangeSelectedState();
        }   
    }

    public override void ClickItem()
    {
        if (m_CustData == null)
        {
            return;
        }

        // Buys when nothing is owned and the item is either permanent or a timed item whose time
        // is not negative. An owned item, or an unowned timed item in the hidden state, goes to
        // the equip attempt below.
        if ((Player.UserWallet.GetItemCount(m_CustData.ID) <= 0 && m_Item.Duration <= 0.0f) ||
            (Player.UserWallet.GetItemCount(m_CustData.ID) <= 0 && m_Item.Duration > 0.0f && Player.UserWallet.TempItemTime(m_CustData.ID) >= 0))
        {
            base.ClickItem();

            // Set after starting the purchase so the next ReInit that finds the item owned equips
            // it.
            m_PurchaseAttempt = true;
            return;
        }       

        CustomizationManager.Instance.TryEquip(m_CustData);
    }

    void PostPurchase()
    {
        bool foundItem = Player.UserWallet.GetItemCount(m_CustData.ID) > 0;
        m_PriceObject.SetActive(!foundItem);
    }

    void OnDestroy()
    {
        CustomizationManager.m_EquipmentChanged -= HandleEquipChanged;
    }
}
