/*
 * Store entry for a bundle. When the bundle gives more than one item, it fills a pack container
 * with one BundleObject per item, reusing entries from earlier Init calls and cloning the hidden
 * template only when more are needed. It then runs the base StoreItem setup. A click on a bundle
 * that contains the no-ads item opens the no-ads menu instead of the normal purchase path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BundleStoreItem : StoreItem
{
	[SerializeField]
	BundleObject m_ObjectPrefab;

	[SerializeField]
	GameObject m_PackContainer;

	[SerializeField]
	Transform m_Container;

	List<BundleObject> m_Entries = new List<BundleObject>();


	public override void Init(StoreData data, Action action, string source, bool ignoreConfirm = false)
	{
		bool moreThanOne = data.GiveItems.Count > 1;
		m_PackContainer.SetActive(moreThanOne);
		// The template stays hidden because clones made from it are switched on only through
		// BundleObject.Init.
		m_ObjectPrefab.gameObject.SetActive(false);

		// Entries past this bundle's items stay hidden.
		foreach (BundleObject entry in m_Entries)
		{
			entry.gameObject.SetActive(false);
		}

		if (moreThanOne)
		{
			int i = 0;
			foreach (string itemID in data.GiveItems)
			{
				ItemData item = ItemDataDB.Get(itemID);

				BundleObject obj = null;
				// Reuses the entry at this index when one exists, so repeated Init calls add
				// entries only when the bundle has more items than any earlier one.
				if (m_Entries.Count > i)
				{
					obj = m_Entries[i];
				}
				else
				{
					obj = Instantiate(m_ObjectPrefab);
					m_Entries.Add(obj);
				}

				obj.transform.SetParent(m_Container, false);
				Sprite image = Resources.Load<Sprite>("Art/" + item.Image);
				// GiveAmounts is read at the same index as GiveItems, so it needs at least as many
				// entries.
				obj.Init(image, data.GiveAmounts[i]);
				i++;
			}
		}

		base.Init(data, action, source, ignoreConfirm);
		// Runs after base.Init, which sets the name text that is then uppercased here.
		m_NameText.text = m_NameText.text.ToUpper();
	}

    public override void ClickItem()
    {
	    if(m_Data.GiveItems.Contains(PlayerWallet.NOADSID))
	    {
		    StaticManager<MenuManager>.Instance.OpenMenu<MenuNoAds, NullMenuData>(null);
	    }
		else
		{
			base.ClickItem();
		}

    }
}
