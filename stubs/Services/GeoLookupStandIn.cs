// Stand-in for the ip-api.com geo lookup (http://ip-api.com/json; not reachable here), answered in
// process through UnityWebRequest.Handlers once the host calls Start with the country code that the
// device's address is in. The other location fields are blank.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

public static class GeoLookupStandIn
{
    public static void Start(string countryCode)
    {
        UnityWebRequest.Handlers["ip-api.com"] = request => (200, new JObject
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
