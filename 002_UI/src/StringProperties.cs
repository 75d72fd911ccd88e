/*
 * JSON-backed string values looked up by ID; GetString returns the value, or an empty string when
 * the lookup returns null.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class StringProperties : Data
{
    [JsonProperty("Val")]
    public string Val { get; private set; }
}

public class StringPropertyDB : DataBase<StringProperties, StringPropertyDB>
{
    public static string GetString(string id)
    {
        StringProperties data = StringPropertyDB.Get(id);

        if(data != null)
        {
            return data.Val;
        }

        return "";
    }
}
