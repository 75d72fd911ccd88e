// Stand-in for the ip-api.com geo lookup (http://ip-api.com/json; not reachable here), answered in
// process through UnityWebRequest.Handlers once the host calls Start with the country code that the
// device's address is in. The other location fields are blank. While Held, the lookup gets no
// answer yet, as on a slow network.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

public static class GeoLookupStandIn
{
    static GeoLookupStandIn()
    {
        UnityEngine.EngineHost.Resetting += () => Held = false;
    }

    /// <summary>For tests: while true, a lookup stays unanswered.</summary>
    public static bool Held { get; set; }

    public static void Start(string countryCode)
    {
        UnityWebRequest.Handlers["ip-api.com"] = request => Held ? (0, null) : (200, new JObject
        {
            ["status"] = "success",
            ["country"] = countryCode,
            ["countryCode"] = countryCode,
            ["region"] = "",
            ["regionName"] = "",
            ["city"] = "",
            ["zip"] = "",
            ["lat"] = 0.0,
            ["lon"] = 0.0,
            ["timezone"] = TimeZoneInfo.Local.Id,
            ["isp"] = "",
            ["as"] = "",
            ["query"] = "127.0.0.1",
        }.ToString(Formatting.None));
    }
}
