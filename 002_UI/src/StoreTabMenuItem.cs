/*
 * Builds one store tab from the StoreData records of its category, reusing a pool of StoreItem
 * copies made from a prefab and placing them in a container. Init decides whether the tab has
 * content, SetState shows it only when it does, and each purchase refreshes the optional alert
 * counter and every pooled entry's price color.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreTabMenuItem : MonoBehaviour
{
  [SerializeField]
  private StoreCategories m_StoreCategory;
  [SerializeField]
  private StoreItem m_ItemPrefab;
  [SerializeField]
  private GameObject m_Alert;
  [SerializeField]
  private Text m_AlertText;
  [SerializeField]
  private Transform m_Container;
  [SerializeField]
  private string m_AlertItemId;
  [SerializeField]
  private int m_TabIndex;
  private List<StoreItem> m_Entries = new List<StoreItem>();
  private bool m_HasValidContent = true;

  public StoreTabMenuItem()
  {
  }

  public int TabIndex
  {
    get
    {
      return this.m_TabIndex;
    }
  }

  public void Init()
  {
    List<StoreData> storeDataList = StoreDataDB.ByCategory(this.m_StoreCategory);
    // A missing or empty category marks the tab as having no content, so SetState keeps it hidden.
    if (storeDataList == null || storeDataList.Count <= 0)
    {
      this.m_HasValidContent = false;
    }
    else
    {
      int index = 0;
      bool flag = !string.IsNullOrEmpty(this.m_AlertItemId);
      this.m_Alert.SetActive(flag);
      if (flag)
        this.m_AlertText.text = Player.UserWallet.GetItemCount(this.m_AlertItemId).ToString();
      ((Component) this.m_ItemPrefab).gameObject.SetActive(false);
      // Pooled entries are hidden first, so one left over when the list shrinks (NoAds once bought)
      // does not stay as a stale copy.
      foreach (StoreItem entry in this.m_Entries)
        entry.gameObject.SetActive(false);
      foreach (StoreData data in storeDataList)
      {
        // NoAds is left out once bought, and records not visible in the store are skipped without
        // using a pool slot.
        if ((!Player.UserWallet.PurchasedNoAds || !(data.ID == "NoAds")) && data.VisibleInStore)
        {
          StoreItem storeItem = (StoreItem) null;
          // index counts shown entries only, so slot n holds the nth visible record, e.g. five
          // records with two skipped use slots 0 to 2.
          if (this.m_Entries.Count > index)
          {
            storeItem = this.m_Entries[index];
          }
          else
          {
            storeItem = UnityEngine.Object.Instantiate<StoreItem>(this.m_ItemPrefab);
            this.m_Entries.Add(storeItem);
          }
          ((Component) storeItem).transform.SetParent(this.m_Container, false);
          // Each entry reports purchases back here so the whole tab can refresh, and its source is
          // "store_" plus the record's name.
          storeItem.Init(data, new Action(this.OnPurchase), "store_" + data.Name, false);
          ++index;
        }
      }
    }
  }

  public void SetState(bool active)
  {
    this.gameObject.SetActive(active && this.m_HasValidContent);
  }

  private void OnPurchase()
  {
    this.TriggerReInits();
  }

  private void TriggerReInits()
  {
    bool flag = !string.IsNullOrEmpty(this.m_AlertItemId);
    this.m_Alert.SetActive(flag);
    if (flag)
      this.m_AlertText.text = Player.UserWallet.GetItemCount(this.m_AlertItemId).ToString();
    foreach (StoreItem storeItem in this.m_Entries)
      storeItem.ReInit();
  }

  public void InfoHit()
  {
  }
}
