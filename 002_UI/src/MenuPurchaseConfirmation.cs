/*
 * Fills a confirmation popup for one store entry and, when the buy button is pressed, either runs
 * the caller's purchase callback or opens the out-of-resources menu. OnSetup reads the entry's
 * text, price and art, and records in m_CanPurchase whether the buy can go ahead. ClickBuy later
 * reads that flag, so OnSetup must run before the button can act. Cash prices are checked against
 * the wallet, while IAP entries always count as purchasable and show the price string from the IAP
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDAVIO;

/// <summary>
/// Asks the player to confirm buying an item
/// </summary>
public class MenuPurchaseConfirmation : PopupMenu<PurchaseConfirmationData>
{
    [SerializeField]
    private Text        m_Body_Small;

    [SerializeField]
    private GameObject  m_BodyContainer_Small;

    [SerializeField]
    private Text        m_Body_Large;

    [SerializeField]
    private GameObject  m_BodyContainer_Large;
    
    [SerializeField]
    private Text        m_Header;

    [SerializeField]
    private Image       m_Foreground;

    [SerializeField]
    private Image       m_SecondaryImage;

    [SerializeField]
    protected Text      m_Cost;

    private Shadow      m_CostShadow;

    [SerializeField]
    private Image       m_CostIcon;

    [SerializeField]
    private SpriteColorer  m_Colorer;

    protected bool      m_CanPurchase;

    //----------------
    protected override void OnSetup(PurchaseConfirmationData menuData)
    {
        string body = LocUtil.Localize(menuData.m_Data.Description);
        string name = LocUtil.Localize(menuData.m_Data.Name);
        // Cached here so that the last lines of OnSetup can switch off the price shadow along with
        // the red colour.
        m_CostShadow = m_Cost.GetComponent<Shadow>();

        // If this gives a single item, use that item's info for a better description and name
        if(menuData.m_Data.GiveItems.Count == 1)
        {
            ItemData itemData = DataBase<ItemData,ItemDataDB>.Get(menuData.m_Data.GiveItems[0]);
            body = LocUtil.Localize( itemData.Description );
            name = LocUtil.Localize( itemData.Name );
        }

        m_Header.text = name; 
        m_Colorer.ChangeColor(menuData.m_Data.BGColor);

        // An empty IAPID means the entry is paid for with in-game cash. Otherwise the real-money
        // price comes from the IAP manager and the cash icon is hidden.
        if(string.IsNullOrEmpty(MenuData.m_Data.IAPID))
        {
            m_Cost.text = MenuData.m_Data.CostCash.ToString(); 
            m_CostIcon.gameObject.SetActive(true);
            m_CanPurchase = Player.UserWallet.CanAffordItem(MenuData.m_Data.CostCash);
        }
        else
        {
            // Only the IAP path fills the large body text, and its container is hidden just below
            // in both cases.
            if (m_Body_Large != null)
            {
                m_Body_Large.text = body;
            }
            m_Cost.text = Singleton<IAPPurchaseManager>.Instance.GetProductCost(MenuData.m_Data.IAPID, string.Empty);
            m_CostIcon.gameObject.SetActive(false);
            m_CanPurchase = true;
        }

        m_Body_Small.text = body;

        if (m_BodyContainer_Large != null)
        {
            m_BodyContainer_Large.gameObject.SetActive(false);
        }
       
        m_BodyContainer_Small.gameObject.SetActive(true);

        // Cup and Face items are shown layered with the player's current other half, which needs
        // the second image.
        bool swapImages = MenuData.m_Data.Tab == StoreCategories.Cup || MenuData.m_Data.Tab == StoreCategories.Face;

        m_Foreground.sprite = Resources.Load<Sprite>("Art/" + menuData.m_Data.Image);
        m_Foreground.gameObject.SetActive(true);
        m_SecondaryImage.gameObject.SetActive(swapImages);

        if (swapImages)
        {
            string customLookKey = null;

            switch(MenuData.m_Data.Tab)
            {
                // For a cup, the new cup moves to the secondary image and the foreground shows the
                // face the player is wearing, found through its store asset.
                case StoreCategories.Cup:
                    m_SecondaryImage.sprite = m_Foreground.sprite;
                    customLookKey = Player.UserWallet.GetCustomizationItem(CustomizationManager.CustomizationType.CupFace);
                    customLookKey = StoreDataDB.GetStoreAssetForCustomizationItem(customLookKey);
                    m_Foreground.sprite = Resources.Load<Sprite>("Art/" + customLookKey);
                    break;
                // For a face, the foreground keeps the new face and the secondary image shows the
                // player's current cup.
                case StoreCategories.Face:
                    customLookKey = Player.UserWallet.GetCustomizationItem(CustomizationManager.CustomizationType.Cup); 
                    customLookKey = StoreDataDB.GetStoreAssetForCustomizationItem(customLookKey);
                    m_SecondaryImage.sprite = Resources.Load<Sprite>("Art/" + customLookKey);
                    break;
            }
        }

        // A price the player can't afford turns red and loses its shadow.
        m_Cost.color = m_CanPurchase ? Color.white : ColorManager.GetColor("RejectRed");
        m_CostShadow.enabled = m_CanPurchase;
    }
    //----------------
    public void ClickBuy()
    {
        // A menu still shown is never Closed, so the guard checks Closing: a second press during
        // the close animation ran the purchase again.
        if (m_MenuState == MenuStateEnum.Closing) return;    // Block multiple button presses

        if(m_CanPurchase)
        {
            MenuData.m_Callback();      // CALLBACK
            CloseMenu();
        }
        else // Open the OOR menu, give it what we just try to purchase
        {
            // Asks for exactly the shortfall: a cost of 500 with 320 cash gives a required count
            // of 180. The original callback is passed on so the purchase can finish after the
            // player tops up.
            OORData data = new OORData();
            data.m_CompleteCallback = MenuData.m_Callback;
            data.m_ItemID = PlayerWallet.CASHITEMID;
            data.m_RequiredCount = MenuData.m_Data.CostCash - Player.UserWallet.GetCashAmount();

            StaticManager<MenuManager>.Instance.OpenMenu<MenuOutOfResources, OORData>(data);
        }
    }
}
