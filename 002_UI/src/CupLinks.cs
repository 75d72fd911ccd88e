/*
 * JSON-mapped records that link a left cup, a right cup and a material by string, plus the
 * database type that holds them.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class CupLinkData : Data
{
    [JsonProperty("LeftCup")]
    public string LeftCup { get; private set; }

    [JsonProperty("RightCup")]
    public string RightCup { get; private set; }

    [JsonProperty("Material")]
    public string Material { get; private set; }
}

public class CupLinkDB : DataBase<CupLinkData, CupLinkDB>
{

}
