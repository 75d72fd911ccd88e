using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The player's items, keys, daily counts, rentals, customization slots, chests and limited shops.
/// Saved inside PlayerSaveData under "wallet", and sent to and restored from the server as it is.
/// Rental and limited shop times are UTC ticks.
/// </summary>
public class PlayerWallet
{
    public const string CASHITEMID = "Cash";
    public const string STARITEMID = "Star";
    public const string NOADSID = "NoAds";

    /// <summary>
    /// Raised on every cash change.
    /// </summary>
    public static event Action s_UpdateCash;

    /// <summary>
    /// The item each slot shows until another is equipped; every player owns these.
    /// </summary>
    static readonly Dictionary<CustomizationManager.CustomizationType, string> s_DefaultCustomization = new Dictionary<CustomizationManager.CustomizationType, string>()
    {
        { CustomizationManager.CustomizationType.Cup, "Cup_Default" },
        { CustomizationManager.CustomizationType.CupFace, "Face_Default" },
        { CustomizationManager.CustomizationType.PenModel, "Pen_Default" },
        { CustomizationManager.CustomizationType.Ink, "Ink_Default" },
        { CustomizationManager.CustomizationType.PenFxIn, "PenFxIn_Default" },
        { CustomizationManager.CustomizationType.PenFxOut, "PenFxOut_Default" },
    };

    [JsonProperty("items")]
    private Dictionary<string, int> m_Items = new Dictionary<string, int>();

    [JsonProperty("keys")]
    private List<string> m_Keys = new List<string>();

    [JsonProperty("dailyActions")]
    private Dictionary<string, int> m_DailyActions = new Dictionary<string, int>();

    [JsonProperty("nextReset")]
    private long m_NextResetTime = 0;

    [JsonProperty("dailyLogins")]
    private int m_DailyLogins = 0;

    [JsonProperty("purchases")]
    private Dictionary<string, int> m_Purchases = new Dictionary<string, int>();

    [JsonProperty("tempItems")]
    private Dictionary<string, long> m_TempItems = new Dictionary<string, long>();

    [JsonProperty("customization")]
    private Dictionary<CustomizationManager.CustomizationType, string> m_Customization = new Dictionary<CustomizationManager.CustomizationType, string>();

    [JsonProperty("chests", ItemTypeNameHandling = TypeNameHandling.Auto)]
    private List<BaseChest> m_Chests = new List<BaseChest>();

    [JsonProperty("starChestCount")]
    private int m_StarChestCount = 0;

    [JsonProperty("limitedShops")]
    private Dictionary<string, long> m_LimitedShops = new Dictionary<string, long>();

    [JsonProperty("bankedStars")]
    public int m_BankedStars = 0;

    [JsonProperty("banned")]
    public bool m_BannedUser = false;

    public PlayerWallet()
    {
        // A loaded wallet keeps these, since Json.NET fills the existing dictionary.
        foreach (string id in s_DefaultCustomization.Values)
        {
            m_Items[id] = 1;
        }
    }

    [JsonIgnore]
    public bool PurchasedNoAds { get { return GetItemCount(NOADSID) > 0; } }

    [JsonIgnore]
    public long NextResetTime { get { return m_NextResetTime; } }

    [JsonIgnore]
    public int DailyLogins { get { return m_DailyLogins; } }

    public void AddItemToInventory(string itemId, int amount, string source = "", object data = null)
    {
        m_Items[itemId] = GetItemCount(itemId) + amount;
        if (itemId == CASHITEMID && s_UpdateCash != null)
        {
            s_UpdateCash();
        }
    }

    /// <summary>
    /// Takes nothing and returns false when the player has fewer than amount.
    /// </summary>
    public bool SubtractItemFromInventory(string itemId, int amount)
    {
        if (GetItemCount(itemId) < amount)
        {
            return false;
        }
        AddItemToInventory(itemId, -amount);
        return true;
    }

    public bool RemoveCash(int amount, string source)
    {
        return SubtractItemFromInventory(CASHITEMID, amount);
    }

    public int GetItemCount(string itemId)
    {
        int count;
        m_Items.TryGetValue(itemId, out count);
        return count;
    }

    public int GetCashAmount()
    {
        return GetItemCount(CASHITEMID);
    }

    public int GetStarCount()
    {
        return GetItemCount(STARITEMID);
    }

    public bool CanAffordItem(int cost)
    {
        return GetCashAmount() >= cost;
    }

    public void ItemPurchased(string storeId)
    {
        int count;
        m_Purchases.TryGetValue(storeId, out count);
        m_Purchases[storeId] = count + 1;
    }

    public bool NotAtPurchaseLimit(string storeId, int limit)
    {
        int count;
        m_Purchases.TryGetValue(storeId, out count);
        return count < limit;
    }

    public bool HasKey(string key)
    {
        return m_Keys.Contains(key);
    }

    public void AddKey(string key)
    {
        if (!m_Keys.Contains(key))
        {
            m_Keys.Add(key);
        }
    }

    public int GetDailyActionCount(string id)
    {
        int count;
        m_DailyActions.TryGetValue(id, out count);
        return count;
    }

    public void ClaimDailyAction(string id)
    {
        m_DailyActions[id] = GetDailyActionCount(id) + 1;
    }

    public void ResetDailies()
    {
        m_DailyActions.Clear();
    }

    public void UpdateResetTime(DateTime time)
    {
        m_NextResetTime = time.Ticks;
    }

    public void ResetDailyLogins()
    {
        m_DailyLogins = 0;
    }

    public void IncrementDailyLogins()
    {
        m_DailyLogins++;
    }

    /// <summary>
    /// Rents the item for its ItemData.Duration hours, added to any rental time still left.
    /// </summary>
    public void AddTemporaryItem(string itemId, string source)
    {
        long start = Math.Max(DateTime.UtcNow.Ticks, m_TempItems.ContainsKey(itemId) ? m_TempItems[itemId] : 0);
        m_TempItems[itemId] = new DateTime(start).AddHours(ItemDataDB.Get(itemId).Duration).Ticks;
    }

    /// <summary>
    /// Seconds of rental left: -1 when never rented, 0 once the rental has run out.
    /// </summary>
    public long TempItemTime(string itemId)
    {
        if (!m_TempItems.ContainsKey(itemId))
        {
            return -1;
        }
        return Math.Max(0, (m_TempItems[itemId] - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond);
    }

    /// <summary>
    /// The slot's default while nothing is equipped.
    /// </summary>
    public string GetCustomizationItem(CustomizationManager.CustomizationType type)
    {
        string id;
        if (!m_Customization.TryGetValue(type, out id))
        {
            id = GetDefaultCustomizationItem(type);
        }
        return id;
    }

    /// <summary>
    /// The item every player owns for the slot.
    /// </summary>
    public static string GetDefaultCustomizationItem(CustomizationManager.CustomizationType type)
    {
        string id;
        s_DefaultCustomization.TryGetValue(type, out id);
        return id;
    }

    public void SetCustomizationItem(CustomizationManager.CustomizationType type, string itemId)
    {
        m_Customization[type] = itemId;
    }

    public bool IsItemEquiped(CustomizationData data)
    {
        return GetCustomizationItem(data.Type) == data.ID;
    }

    /// <summary>
    /// Star chests in ChestDataDB order, one after another.
    /// </summary>
    public ChestData GetNextChestData()
    {
        List<ChestData> starChests = ChestDataDB.GetValues().FindAll(c => c.Type == ChestType.Star);
        return starChests[m_StarChestCount % starChests.Count];
    }

    /// <summary>
    /// A new star chest takes the banked stars first.
    /// </summary>
    public void AddChest(ChestData data)
    {
        BaseChest chest = (data.Type == ChestType.Star) ? (BaseChest)new StarChest(data) : new TimeChest(data);
        m_Chests.Add(chest);
        if (data.Type == ChestType.Star)
        {
            m_StarChestCount++;
            if (m_BankedStars > 0)
            {
                int banked = m_BankedStars;
                m_BankedStars = 0;
                chest.DeductPoints(banked);
            }
        }
    }

    public List<BaseChest> GetChestsOfType(ChestType type)
    {
        return m_Chests.FindAll(c => c.ChestType == type);
    }

    public bool RemoveChest(BaseChest chest)
    {
        return m_Chests.Remove(chest);
    }

    public void AddToLimitedShop(LimitedTimeStoreData store)
    {
        m_LimitedShops[store.ID] = DateTime.UtcNow.AddHours(store.Duration).Ticks;
    }

    public bool LimitedShopTriggered(string id)
    {
        return m_LimitedShops.ContainsKey(id);
    }

    /// <summary>
    /// Seconds left on the triggered limited shop that sells this StoreData id, 0 when none.
    /// </summary>
    public double LimitedShopTime(string storeId)
    {
        foreach (LimitedTimeStoreData store in LimitedTimeStoreDataDB.GetValues())
        {
            if (store.StoreID == storeId && m_LimitedShops.ContainsKey(store.ID))
            {
                return Math.Max(0, TimeSpan.FromTicks(m_LimitedShops[store.ID] - DateTime.UtcNow.Ticks).TotalSeconds);
            }
        }
        return 0;
    }

    /// <summary>
    /// Replaces what a save or server reply gave as null, and unequips rentals that ran out.
    /// </summary>
    public void Validate()
    {
        if (m_Items == null) m_Items = new Dictionary<string, int>();
        if (m_Keys == null) m_Keys = new List<string>();
        if (m_DailyActions == null) m_DailyActions = new Dictionary<string, int>();
        if (m_Purchases == null) m_Purchases = new Dictionary<string, int>();
        if (m_TempItems == null) m_TempItems = new Dictionary<string, long>();
        if (m_Customization == null) m_Customization = new Dictionary<CustomizationManager.CustomizationType, string>();
        if (m_Chests == null) m_Chests = new List<BaseChest>();
        if (m_LimitedShops == null) m_LimitedShops = new Dictionary<string, long>();

        // A rental that ran out leaves its slot to the default, and a pen also its linked ink and
        // effects.
        foreach (KeyValuePair<CustomizationManager.CustomizationType, string> slot in new List<KeyValuePair<CustomizationManager.CustomizationType, string>>(m_Customization))
        {
            if (GetItemCount(slot.Value) <= 0 && TempItemTime(slot.Value) == 0)
            {
                m_Customization.Remove(slot.Key);
                if (slot.Key == CustomizationManager.CustomizationType.PenModel)
                {
                    m_Customization.Remove(CustomizationManager.CustomizationType.Ink);
                    m_Customization.Remove(CustomizationManager.CustomizationType.PenFxIn);
                    m_Customization.Remove(CustomizationManager.CustomizationType.PenFxOut);
                }
            }
        }
    }
}
