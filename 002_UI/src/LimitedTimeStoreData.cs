/*
 * Describes limited-time stores loaded from JSON, each opened by a trigger type and value. It lets
 * callers find and register the first matching store that has not yet been triggered for the
 * player.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public enum StoreTriggers
{
    NONE,
    PlayerLevel
}

[Serializable]
public class LimitedTimeStoreData : Data
{
    [JsonProperty("StoreID")]
    public string StoreID { get; private set; }

    [JsonProperty("Trigger")]
    public StoreTriggers Trigger { get; private set; }

    [JsonProperty("TriggerValue")]
    public float TriggerValue { get; private set; }

    [JsonProperty("Duration")]
    public float Duration { get; private set; }
}

public class LimitedTimeStoreDataDB : DataBase<LimitedTimeStoreData, LimitedTimeStoreDataDB>
{
    public static LimitedTimeStoreData CheckTrigger(StoreTriggers trigger, float value)
    {
        LimitedTimeStoreData returnStore = null;
        foreach (LimitedTimeStoreData store in LimitedTimeStoreDataDB.GetValues())
        {
            // The value must equal TriggerValue exactly, and stores that the wallet reports as
            // already triggered are skipped.
            if(store.Trigger == trigger && store.TriggerValue == value && !Player.UserWallet.LimitedShopTriggered(store.ID))
            {
                Player.UserWallet.AddToLimitedShop(store);
                returnStore = store;
                // Stops at the first match, so at most one store is added per call; null is
                // returned when nothing matches.
                break;
            }
        }

        return returnStore;
    }
}
