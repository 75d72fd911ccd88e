using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

//================================================================================================ STORE DATA
[System.Serializable]
public class StoreData : Data {
	/// <summary>
	/// One store entry. Private setters are still filled by Json.NET because each property carries
	/// JsonProperty.
	/// </summary>
	[JsonProperty("Tab")]			public StoreCategories	Tab {	get;	private set;	}
	[JsonProperty("Index")]			public int				Index {	get;	private set;	}
	[JsonProperty("Name")]			public string			Name {	get;	private set;	}
	[JsonProperty("Description")]	public string			Description {	get;	private set;	}
	[JsonProperty("BonusTag")]		public string			BonusTag {	get;	private set;	}
	[JsonProperty("Image")]			public string			Image {	get;	private set;	}
	[JsonProperty("StoreFX")]		public string			StoreFX {	get;	private set;	}
	[JsonProperty("Limit")]			public int				Limit {	get;	private set;	}
	[JsonProperty("DailyLimit")]	public int				DailyLimit {	get;	private set;	}
	[JsonProperty("CostCash")]		public int				CostCash {	get;	private set;	}
	[JsonProperty("CostUSD")]		public float			CostUSD {	get;	private set;	}
	[JsonProperty("IAPID")]			public string			IAPID {	get;	private set;	}
	/// <summary>
	/// GiveItems and GiveAmounts are parallel: GiveAmounts[i] is how many of GiveItems[i] the entry
	/// grants.
	/// </summary>
	[JsonProperty("GiveItems")]		public List<string>		GiveItems {	get;	private set;	}	//ItemRef
	[JsonProperty("GiveItemsString")]	public string		GiveItemsString {	get;	private set;	}	//The json deserializer is inconsistent so i had to do it manually
	[JsonProperty("GiveAmounts")]	public List<int>		GiveAmounts {	get;	private set;	}
	[JsonProperty("GiveAmountsString")]	public string		GiveAmountsString {	get;	private set;	}	

	[JsonProperty("BGColor")]		public string			BGColor {	get;	private set;	}
	[JsonProperty("VisibleInOoR")]	public bool				VisibleInOoR {	get;	private set;	}
	[JsonProperty("VisibleInStore")]	public bool			VisibleInStore {	get;	private set;	}	//this was added later, so we can have the client ads not appear in the store but appear in out of resources.

	//============================================================================================ PUBLIC
	//For some reason the JSON Deserializer doesn't work with my string array so im doing it manually.
	public override void PostEditorFill() {
		// Both strings must hold JSON arrays, e.g. ["A","B"] and [100,5]. The results replace
		// whatever the list properties held.
		GiveItems = JsonConvert.DeserializeObject<List<string>>(GiveItemsString);
		GiveAmounts = JsonConvert.DeserializeObject<List<int>>(GiveAmountsString);
	} // PostEditorFill

} // class StoreData

//================================================================================================ STORE DATA DB
public class StoreDataDB : DataBase<StoreData, StoreDataDB> {
	/// <summary>
	/// Each lookup table is built on first use from GetValues and never rebuilt, so data changed
	/// afterwards is not reflected.
	/// </summary>
	protected Dictionary<StoreCategories, List<StoreData>> m_ByCategory;
	protected Dictionary<string, StoreData> m_ByIAPID;
	protected Dictionary<string, StoreData> m_ByID;

	protected Dictionary<string, string> m_CustomizationAssets; //GiveItem ID, Image Asset Name

	//============================================================================================ PUBLIC
	public static List<StoreData> ByCategory(StoreCategories category) {
		if (DBSingleton<StoreDataDB>.Instance.m_ByCategory == null) {
			DBSingleton<StoreDataDB>.Instance.m_ByCategory = new Dictionary<StoreCategories, List<StoreData>>();
			List<StoreData> data = DataBase<StoreData, StoreDataDB>.GetValues();
			foreach (StoreData c in data) {
				if (!DBSingleton<StoreDataDB>.Instance.m_ByCategory.ContainsKey(c.Tab)) {
					DBSingleton<StoreDataDB>.Instance.m_ByCategory.Add(c.Tab, new List<StoreData>());
				}

				DBSingleton<StoreDataDB>.Instance.m_ByCategory[c.Tab].Add(c);
			}
		}

		List<StoreData> list = null;
		// Returns null for a category with no entries. The returned list is the cached one, so
		// changing it alters later results.
		if (!DBSingleton<StoreDataDB>.Instance.m_ByCategory.TryGetValue(category, out list)) {
			Debug.Log("failed to get Store data for category " + category);
		}

		return list;
	}

	//============================================================================================ PUBLIC
	public static StoreData ByIAPID(string id) {
		if (DBSingleton<StoreDataDB>.Instance.m_ByIAPID == null) {
			DBSingleton<StoreDataDB>.Instance.m_ByIAPID = new Dictionary<string, StoreData>();
			List<StoreData> data = DataBase<StoreData, StoreDataDB>.GetValues();
			foreach (StoreData c in data) {
				// Entries without an IAPID are left out, and for repeated IDs the first entry
				// wins.
				if (string.IsNullOrEmpty(c.IAPID)) {
					continue;
				}

				if (!DBSingleton<StoreDataDB>.Instance.m_ByIAPID.ContainsKey(c.IAPID)) {
					DBSingleton<StoreDataDB>.Instance.m_ByIAPID.Add(c.IAPID, c);
				}
			}                                                     
		}

		StoreData result = null;
		// A null id throws from TryGetValue; an unknown id returns null.
		DBSingleton<StoreDataDB>.Instance.m_ByIAPID.TryGetValue(id, out result);
		if (result == null) {
			Debug.Log("[StoreData] failed to get Store data for iap id " + id);
		}

		return result;
	}

	//============================================================================================ PUBLIC
	public static StoreData ByID(string id) {
		if (DBSingleton<StoreDataDB>.Instance.m_ByID == null) {
			DBSingleton<StoreDataDB>.Instance.m_ByID = new Dictionary<string, StoreData>();
			List<StoreData> data = DataBase<StoreData, StoreDataDB>.GetValues();
			foreach (StoreData c in data) {
				// Repeated IDs keep the first entry.
				if (!DBSingleton<StoreDataDB>.Instance.m_ByID.ContainsKey(c.ID)) {
					DBSingleton<StoreDataDB>.Instance.m_ByID.Add(c.ID, c);
				}
			}
		}

		StoreData result = null;
		DBSingleton<StoreDataDB>.Instance.m_ByID.TryGetValue(id, out result);
		if (result == null) {
			Debug.Log("[StoreData] failed to get Store data for id " + id);
		}

		return result;
	}

	//============================================================================================ PUBLIC
	public static List<StoreData> ByGiveAndAmount(string itemID, int amount, bool includeAds = true) {
		// PostEditorFill must have run first, since GiveItems is read on every entry.
		List<StoreData> storeData = new List<StoreData>();
		List<StoreData> everything = DataBase<StoreData, StoreDataDB>.GetValues();
		foreach (StoreData e in everything) {
			if (e.GiveItems.Contains(itemID) && e.VisibleInOoR) {
				// Only the first occurrence of itemID is checked. Example: asking for 50 matches
				// an entry granting 100 but not one granting 20.
				int index = e.GiveItems.IndexOf(itemID);

				//This is how we make sure you don't get a reward from the out of resources popup
				bool canInclude = true;
				if (!includeAds) {
					canInclude = e.GiveItems.Contains("Reward") ? false : true;	//Ads
				}
				if (e.GiveAmounts[index] >= amount && canInclude) {
					storeData.Add(e);
				}
			}
		}

		return storeData;
	}
	//============================================================================================ PUBLIC
	//For the customization scene, do a reverse lookup to find the image that goes to an item to display
	//in the scene.
	//This assumes the given item only appears once as a giver in the store data. (which is the case)
	public static string GetStoreAssetForCustomizationItem(string item) {
		string asset = null;

		//Build a lookup table the first time
		if (DBSingleton<StoreDataDB>.Instance.m_CustomizationAssets == null) {
			DBSingleton<StoreDataDB>.Instance.m_CustomizationAssets = new Dictionary<string, string>();
			List<StoreData> everything = DataBase<StoreData, StoreDataDB>.GetValues();
			foreach (StoreData sd in everything) {
				if (sd.Tab == StoreCategories.Cup || sd.Tab == StoreCategories.Pen || sd.Tab == StoreCategories.Face) {
					// Only Cup, Pen and Face entries granting exactly one item are indexed; the
					// first entry for an item wins.
					if (sd.GiveItems.Count == 1 && !DBSingleton<StoreDataDB>.Instance.m_CustomizationAssets.ContainsKey(sd.GiveItems[0])) {
						DBSingleton<StoreDataDB>.Instance.m_CustomizationAssets.Add(sd.GiveItems[0], sd.Image);
					}
				}
			}
		}

		//Now get the asset
		DBSingleton<StoreDataDB>.Instance.m_CustomizationAssets.TryGetValue(item, out asset);
		// Returns null for items that were not indexed, so callers must handle null.
		if (asset == null) {
			Debug.Log("[StoreData] failed to get image for Customization Item " + item);
		}

		return asset;
	}

} // class StoreDataDB
