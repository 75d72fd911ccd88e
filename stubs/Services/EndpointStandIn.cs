// Stand-in for the CDN that serves each build's endpoint.json (cdn-endpoints.example; not reachable
// here), answered in process through UnityWebRequest.Handlers once the host calls Start. Each build
// folder's endpoint.json names the game server; other paths are 404.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

public static class EndpointStandIn
{
    public static void Start(string serverUrl)
    {
        UnityWebRequest.Handlers["cdn-endpoints.example"] = request =>
        {
            if (!request.Url.EndsWith("/endpoint.json"))
                return (404, "Not Found");
            return (200, new JObject { ["server"] = serverUrl }.ToString(Formatting.None));
        };
    }
}
