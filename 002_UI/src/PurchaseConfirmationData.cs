using System;
using TMPro;

///////////////////////////////////
public class PurchaseConfirmationData : IMenuData
{
    // Contains the store data.
    public StoreData m_Data;

    // Callback
    public System.Action m_Callback;
}
