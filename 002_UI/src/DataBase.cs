using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of TData records, read once per session from Resources "Data/&lt;TDB class name&gt;", a JSON
/// array of records. GetValues keeps the file's order; Get looks a record up by ID.
/// </summary>
public class DataBase<TData, TDB> : DBSingleton<TDB> where TData : Data where TDB : DataBase<TData, TDB>, new()
{
    List<TData> m_Values;
    Dictionary<string, TData> m_ByID;

    /// <summary>
    /// Null for an unknown or null id.
    /// </summary>
    public static TData Get(string id)
    {
        TData data = null;
        if (id != null)
        {
            Load().m_ByID.TryGetValue(id, out data);
        }
        return data;
    }

    public static List<TData> GetValues()
    {
        return Load().m_Values;
    }

    static DataBase<TData, TDB> Load()
    {
        DataBase<TData, TDB> db = Instance;
        if (db.m_Values == null)
        {
            string name = typeof(TDB).Name;
            TextAsset asset = Resources.Load<TextAsset>("Data/" + name);
            if (asset == null)
            {
                Debug.LogError("No data file Data/" + name);
            }
            db.m_Values = asset != null ? JsonConvert.DeserializeObject<List<TData>>(asset.text) : new List<TData>();
            db.m_ByID = new Dictionary<string, TData>();
            foreach (TData d in db.m_Values)
            {
                d.PostEditorFill();
                if (!db.m_ByID.ContainsKey(d.ID))
                {
                    db.m_ByID.Add(d.ID, d);
                }
            }
        }
        return db;
    }
}
