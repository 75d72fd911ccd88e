using Newtonsoft.Json;
using System;

/// <summary>
/// Which liquids a level asks for; Any marks a level-end line that fits every level.
/// </summary>
public enum RequirementType
{
    Coffee,
    Milk,
    Both,
    Any
}

/// <summary>
/// A line shown and voiced at the end of a level, by goal type and star count.
/// </summary>
[Serializable]
public class LevelEndData : Data
{
    [JsonProperty("RequirementType")]
    public RequirementType RequirementType { get; private set; }

    [JsonProperty("Stars")]
    public int Stars { get; private set; }

    [JsonProperty("Loc")]
    public string Loc { get; private set; }

    [JsonProperty("Sound")]
    public string Sound { get; private set; }
}
