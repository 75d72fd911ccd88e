using Newtonsoft.Json;
using System;

[Serializable]
public class DifficultyData : Data
{
    /// <summary>
    /// Each JsonProperty name must match its key in Data/DifficultyDataDB exactly. The C# name can
    /// change freely.
    /// </summary>
    [JsonProperty("HintCost")]
    public int HintCost { get; private set; }

    [JsonProperty("InkCost")]
    public int InkCost { get; private set; }

    [JsonProperty("SloCost")]
    public int SloCost { get; private set; }

    [JsonProperty("CupCost")]
    public int CupCost { get; private set; }

    [JsonProperty("FluidCost")]
    public int FluidCost { get; private set; }

    [JsonProperty("ChestStarMultiplier")]
    public float ChestStarMultiplier { get; private set; }

    /// <summary>
    /// A ColorData id.
    /// </summary>
    [JsonProperty("DifficultyColor")]
    public string DifficultyColor { get; private set; }

    [JsonProperty("LoadScreen")]
    public string LoadScreen { get; private set; }

    [JsonProperty("MachineBGMaterial")]
    public string MachineBGMaterial { get; private set; }

    [JsonProperty("MachineMaterial")]
    public string MachineMaterial { get; private set; }
}

/// <summary>
/// Its file is Data/DifficultyDataDB, after this class's name, so renaming the class changes the
/// file it reads.
/// </summary>
public class DifficultyDataDB : DataBase<DifficultyData, DifficultyDataDB>
{

}
