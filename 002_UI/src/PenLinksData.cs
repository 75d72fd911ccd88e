using Newtonsoft.Json;
using System;

/// <summary>
/// The ink and pen effects that go with a pen model, under the pen model's customization id.
/// </summary>
[Serializable]
public class PenLinksData : Data
{
    [JsonProperty("Ink")]
    public string Ink { get; private set; }

    [JsonProperty("InFX")]
    public string InFX { get; private set; }

    [JsonProperty("OutFX")]
    public string OutFX { get; private set; }
}

public class PenLinkDB : DataBase<PenLinksData, PenLinkDB>
{

}
