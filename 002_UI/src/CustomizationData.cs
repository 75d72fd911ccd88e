using Newtonsoft.Json;
using System;

/// <summary>
/// A customization, under the same id as its ItemData.
/// </summary>
[Serializable]
public class CustomizationData : Data
{
    [JsonProperty("Type")]
    public CustomizationManager.CustomizationType Type { get; private set; }

    /// <summary>
    /// The asset under Resources/Customization/ (Cup/, Face/ or Drawing/ by type).
    /// </summary>
    [JsonProperty("AssetName")]
    public string AssetName { get; private set; }
}

public class CustomizationDataDb : DataBase<CustomizationData, CustomizationDataDb>
{

}
