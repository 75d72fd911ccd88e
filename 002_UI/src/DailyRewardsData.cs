using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class DailyRewardsData : Data
{
    [JsonProperty("Day")]
    public int Day { get; private set; }

    [JsonProperty("Item")]
    public string Item { get; private set; }

    [JsonProperty("Quantity")]
    public int Quantity { get; private set; }
}

public class DailyRewardsDB : DataBase<DailyRewardsData, DailyRewardsDB>
{
    private Dictionary<int, DailyRewardsData> m_ByDay;

    /// <summary>
    /// Null past the last day in the table.
    /// </summary>
    public static DailyRewardsData ByDay(int day)
    {
        // The day index is built once, on the first call, from the loaded table.
        if (DailyRewardsDB.Instance.m_ByDay == null)
        {
            DailyRewardsDB.Instance.m_ByDay = new Dictionary<int, DailyRewardsData>();
            foreach (DailyRewardsData d in DailyRewardsDB.GetValues())
            {
                // For a day listed twice, the first record in file order wins.
                if (!DailyRewardsDB.Instance.m_ByDay.ContainsKey(d.Day))
                {
                    DailyRewardsDB.Instance.m_ByDay.Add(d.Day, d);
                }
            }
        }

        DailyRewardsData result = null;
        // TryGetValue leaves result null for a day not in the table, past the end or before the
        // start.
        DailyRewardsDB.Instance.m_ByDay.TryGetValue(day, out result);
        return result;
    }
}
