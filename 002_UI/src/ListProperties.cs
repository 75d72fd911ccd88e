using Newtonsoft.Json;
using System;
using System.Collections.Generic;

/// <summary>
/// Data that will hold list values of a single string 
/// </summary>
[Serializable]
public class ListProperties : Data
{
    [JsonProperty("ListVal")]
    public string StringVal { get; private set; }
    public List<string> Vals { get; private set; }

    public override void PostEditorFill()
    {
        // ListVal holds a JSON array encoded as a string, parsed into Vals once the record is
        // filled.
        Vals = JsonConvert.DeserializeObject<List<string>>(StringVal);
    }
}

/// <summary>
/// Database of ListProperties, looked up by id
/// </summary>
public class ListPropertyDB : DataBase<ListProperties, ListPropertyDB>
{
    /// <summary>
    /// Returns a list by id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static List<string> GetList(string id)
    {
        ListProperties val = ListPropertyDB.Get(id);
        return val == null ? null : val.Vals;
    }
}
