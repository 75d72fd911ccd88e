/*
 * Level rows loaded as JSON: each gives a level's index, world, scene, starting ink and two star
 * ink values, liquid requirements, per-source delays and amounts, and an optional prop intro.
 * LevelDataDB adds lookup by LevelIndex. The first lookup builds a dictionary from all rows, and
 * later lookups read from it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class LevelData : Data
{
    [JsonProperty("LevelIndex")]
    public int LevelIndex { get; private set; }

    [JsonProperty("WorldID")]
    public string WorldID { get; private set; }

    [JsonProperty("Difficulty")]
    public string Difficulty { get; private set; }

    [JsonProperty("LevelName")]
    public string LevelName { get; private set; }

    [JsonProperty("SceneName")]
    public string SceneName { get; private set; }

    [JsonProperty("IsTutorial")]
    public bool IsTutorial { get; private set; }

    [JsonProperty("RateUs")]
    public bool RateUs { get; private set; }

    [JsonProperty("PreReque")]
    public int PreReque { get; private set; }

    [JsonProperty("StartingInk")]
    public float StartingInk { get; private set; }

    [JsonProperty("Ink3Star")]
    public float Ink3Star { get; private set; }

    [JsonProperty("Ink2Star")]
    public float Ink2Star { get; private set; }

    /// <summary>
    /// Per cup, by Mug.Index.
    /// </summary>
    [JsonProperty("CoffeeReqs")]
    public List<int> CoffeeReqs { get; private set; }

    [JsonProperty("MilkReqs")]
    public List<int> MilkReqs { get; private set; }

    /// <summary>
    /// Per fluid source, by FluidSource.Index.
    /// </summary>
    [JsonProperty("CoffeeDelays")]
    public List<float> CoffeeDelays { get; private set; }

    [JsonProperty("MilkDelays")]
    public List<float> MilkDelays { get; private set; }

    [JsonProperty("CoffeeAmounts")]
    public List<int> CoffeeAmounts { get; private set; }

    [JsonProperty("MilkAmounts")]
    public List<int> MilkAmounts { get; private set; }

    [JsonProperty("PropIntroImage")]
    public string PropIntroImage { get; private set; }

    [JsonProperty("PropIntroTitle")]
    public string PropIntroTitle { get; private set; }

    [JsonProperty("PropIntroDescription")]
    public string PropIntroDescription { get; private set; }
}

public class LevelDataDB : DataBase<LevelData, LevelDataDB>
{
    /// <summary>
    /// Filled on the first ByLevelIndex call from the rows loaded then. Nothing here clears it, so
    /// rows added afterwards are not found by index.
    /// </summary>
    private Dictionary<int, LevelData> m_ByLevelIndex;

    /// <summary>
    /// Null when there is no level with that index, e.g. past the last level.
    /// </summary>
    public static LevelData ByLevelIndex(int index)
    {
        if (LevelDataDB.Instance.m_ByLevelIndex == null)
        {
            LevelDataDB.Instance.m_ByLevelIndex = new Dictionary<int, LevelData>();
            foreach (LevelData d in LevelDataDB.GetValues())
            {
                // Duplicate indexes keep the first row in GetValues order. For example, with two
                // rows at LevelIndex 3, the earlier one is returned. Without this check,
                // Dictionary.Add would throw on the second row.
                if (!LevelDataDB.Instance.m_ByLevelIndex.ContainsKey(d.LevelIndex))
                {
                    LevelDataDB.Instance.m_ByLevelIndex.Add(d.LevelIndex, d);
                }
            }
        }

        LevelData result = null;
        LevelDataDB.Instance.m_ByLevelIndex.TryGetValue(index, out result);
        return result;
    }
}
