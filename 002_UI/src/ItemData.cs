using Newtonsoft.Json;
using System;

public enum ItemType
{
    Currency,
    Powerup,
    Customization,
    Unlock
}

[Serializable]
public class ItemData : Data
{
    [JsonProperty("Type")]
    public ItemType Type { get; private set; }

    [JsonProperty("Name")]
    public string Name { get; private set; }

    [JsonProperty("Description")]
    public string Description { get; private set; }

    /// <summary>
    /// A sprite under Resources/Art/.
    /// </summary>
    [JsonProperty("Image")]
    public string Image { get; private set; }

    /// <summary>
    /// Hours for a rented item; 0 for one kept for good.
    /// </summary>
    [JsonProperty("Duration")]
    public float Duration { get; private set; }
}

public class ItemDataDB : DataBase<ItemData, ItemDataDB>
{

}
