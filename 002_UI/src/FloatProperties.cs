using Newtonsoft.Json;
using System;

[Serializable]
public class FloatProperties : Data
{
    [JsonProperty("Val")]
    public float Val { get; private set; }
}

public class FloatPropertyDB : DataBase<FloatProperties, FloatPropertyDB>
{
    /// <summary>
    /// A missing id gives 0.
    /// </summary>
    public static float GetFloat(string id)
    {
        FloatProperties data = FloatPropertyDB.Get(id);

        if (data != null)
        {
            return data.Val;
        }

        // A stored 0 also returns 0, so it cannot be told apart from a missing id.
        return 0.0f;
    }
}
