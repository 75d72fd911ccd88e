using Newtonsoft.Json;
using System;

/// <summary>
/// Base of every static data record: an id, and a hook that runs once the record is filled.
/// </summary>
[Serializable]
public class Data
{
    [JsonProperty("ID")]
    public string ID { get; private set; }

    /// <summary>
    /// Called by the table loader on each record after it is read, for fields that are built from
    /// other fields.
    /// </summary>
    public virtual void PostEditorFill()
    {
    }
}
