/*
 * Defines a chest backed by serialized ChestData, with progress and the claim rule left to
 * subclasses. Claim checks CanClaim, removes the chest from the current user's wallet, rolls one
 * reward per rank, grants each reward to the wallet, then opens the chest-open menu with the
 * results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Random = UnityEngine.Random;

[Serializable]
public abstract class BaseChest
{
	#region Variable

	[JsonProperty("Data")] protected ChestData m_Data;

	#endregion

	#region Propriety

	public string ID => m_Data.ID;
	public string ChestImage => m_Data.Image;
	public string Title => m_Data.Name;
	public ChestType ChestType => m_Data.Type;
	public int Requirement => m_Data.OpenAmount;

	#endregion

	#region Method

	public abstract bool CanClaim();
	public abstract float Progress();

	public abstract int CurrentVal();
	public abstract string CurrentValueString();

	public abstract void DeductPoints(int val);

	public virtual bool Claim()
	{
		if (!CanClaim())
		{
			return false;
		}

		// The chest is removed before any roll, so a failed removal grants nothing.
		if (!Player.CurrentUser.Wallet.RemoveChest(this))
		{
			return false;
		}

		List<ChestContent> reward = new List<ChestContent>();

		bool newCustomization = false;
		foreach (KeyValuePair<int, List<ChestContent>> rank in m_Data.Contents)
		{
			// The first content whose running chance total reaches the roll wins: chances 0.5 and
			// 0.3 with a roll of 0.6 give the second, and a roll of 0.9 gives nothing for this
			// rank.
			float random = Random.Range(0f, 1f);
			float currentChance = 0f;

			foreach (ChestContent content in rank.Value)
			{
				currentChance += content.m_Chance;
				if (random <= currentChance)
				{
					ItemData itemData = DataBase<ItemData, ItemDataDB>.Get(content.m_Item);
					// A customization the user already owns is turned into the cash item, with the
					// quantity read from DuplicateCash.
					if (itemData.Type == ItemType.Customization && Player.UserWallet.GetItemCount(itemData.ID) > 0)
					{
						itemData = DataBase<ItemData, ItemDataDB>.Get(PlayerWallet.CASHITEMID);
						content.m_Item = PlayerWallet.CASHITEMID;
						content.m_Quantity = (int) FloatPropertyDB.GetFloat("DuplicateCash");
					}

					reward.Add(content);

					if (itemData.Duration > 0)
					{
						//Send as temp item
						if (Player.UserWallet.TempItemTime(content.m_Item) == -1)
						{
							newCustomization = true;
						}

						Player.UserWallet.AddTemporaryItem(content.m_Item, string.Empty);
					}
					else
					{
						Player.UserWallet.AddItemToInventory(content.m_Item, content.m_Quantity, string.Empty, null);
					}

					break;
				}
			}
		}

		ChestOpenData data = new ChestOpenData();
		data.m_Rewards = reward;
		data.m_Chest = this;
		data.m_NewCustomization = newCustomization;

		StaticManager<MenuManager>.Instance.OpenMenu<MenuChestOpen, ChestOpenData>(data);

		return true;
	}

	#endregion
}
