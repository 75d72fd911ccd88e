/*
 * Picks a random level-end record for a requirement type and star count. The first GetData call
 * builds a type-to-stars-to-records index from GetValues and stores it on the singleton. Later
 * calls reuse that index, so they never rescan the database. Each lookup pools the records
 * matching the requested type with those under RequirementType.Any at the same star count. It then
 * draws one of them uniformly, or returns null when the pool is empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Database for LevelEndData
/// </summary>
public class LevelEndDataDB : DataBase<LevelEndData, LevelEndDataDB>
{
    /// <summary>
    /// A null value means the index has not been built yet, and GetData fills it on first use.
    /// </summary>
    protected Dictionary<RequirementType, Dictionary<int, List<LevelEndData>>> m_ByGroup;

    public static LevelEndData GetData(RequirementType type, int stars)
    {
        if (LevelEndDataDB.Instance.m_ByGroup == null)
        {
            LevelEndDataDB.Instance.m_ByGroup = new Dictionary<RequirementType, Dictionary<int, List<LevelEndData>>>();
            foreach (LevelEndData d in LevelEndDataDB.GetValues())
            {
                if (!LevelEndDataDB.Instance.m_ByGroup.ContainsKey(d.RequirementType))
                {
                    LevelEndDataDB.Instance.m_ByGroup.Add(d.RequirementType, new Dictionary<int, List<LevelEndData>>());
                }
                if (!LevelEndDataDB.Instance.m_ByGroup[d.RequirementType].ContainsKey(d.Stars))
                {
                    LevelEndDataDB.Instance.m_ByGroup[d.RequirementType].Add(d.Stars, new List<LevelEndData>());
                }
                LevelEndDataDB.Instance.m_ByGroup[d.RequirementType][d.Stars].Add(d);
            }
        }

        LevelEndData ret = null;

        List<LevelEndData> specificData = new List<LevelEndData>();

        Dictionary<int, List<LevelEndData>> d1;
        List<LevelEndData> d2;

        // Both levels must exist, so a missing type or star count simply adds nothing.
        if (LevelEndDataDB.Instance.m_ByGroup.TryGetValue(type, out d1) && d1.TryGetValue(stars, out d2))
        {
            specificData.AddRange(d2);
        }
        // Generic records always join the pool. For example, two records for the type and one for
        // Any give three candidates, each chosen one time in three.
        if (LevelEndDataDB.Instance.m_ByGroup.TryGetValue(RequirementType.Any, out d1) && d1.TryGetValue(stars, out d2))
        {
            specificData.AddRange(d2);
        }

        if (specificData.Count > 0)
        {
            // Unity's integer Random.Range excludes its upper bound, so the index stays within 0
            // to Count - 1.
            ret = specificData[Random.Range(0, specificData.Count)];
        }

        return ret;
    }
}
