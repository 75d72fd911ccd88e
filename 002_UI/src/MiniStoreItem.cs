public class MiniStoreItem : StoreItem
{
  public MiniStoreItem()
  {
  }

  public override void ClickItem()
  {
    // Read by AdCallback, so rewarded-ad particles never play for this compact entry.
    this.m_IgnoreParticles = true;
    if (this.m_Data.CostCash > 0 && !Player.UserWallet.CanAffordItem(this.m_Data.CostCash))
    {
      OORData normalData = new OORData();
      // No completion callback: the menu for the cash is this same MenuOutOfResources set up
      // again, and handing it m_PostPurchaseAction (its own PurchaseComplete) made it call itself
      // without end once the cash came in. It now closes then.
      normalData.m_ItemID = PlayerWallet.CASHITEMID;
      // Asks only for the shortfall, e.g. cost 500 with 320 held asks for 180.
      normalData.m_RequiredCount = this.m_Data.CostCash - Player.UserWallet.GetCashAmount();
      MenuManager.Instance.OpenMenu<MenuOutOfResources, OORData>(normalData);
    }
    else
      base.ClickItem();
  }

  private void Callback()
  {
  }
}
