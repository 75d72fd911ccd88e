/*
 * Holds a notification's title, body, repeat flag and optional trigger time, which stays null when
 * the JSON omits it. NotificationDataDb serves these records.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class NotificationData : Data
{
    [JsonProperty("Title")]
    public string Title { get; private set; }

    [JsonProperty("Body")]
    public string Body { get; private set; }

    [JsonProperty("TriggerTime")]
    public int? TriggerTime { get; private set; }

    [JsonProperty("Repeating")]
    public bool Repeating { get; private set; }
}

public class NotificationDataDb : DataBase<NotificationData, NotificationDataDb>
{

}
