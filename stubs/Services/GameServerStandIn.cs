// Stand-in for the game's server (ServerManager.SERVER; not on this machine), answered in process
// through UnityWebRequest.Handlers once the host calls Start with the server's URL. It keeps users
// and their saves in memory. user.create makes a user with an id and a password; with a social id
// that a user already has, it answers with that user and its saved levels and wallet. user.save
// stores the sent queue for a user whose hash h is the md5 of user id and password, as the game
// computes it. clock.get_utc_time tells the real UTC time. iap.verify_gp accepts only receipts that
// the billing stand-in issued. An unknown command, user or hash answers success false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TALDAVIO;
using UnityEngine.Networking;

public static class GameServerStandIn
{
    /// <summary>A user as the server keeps it: credentials, social link and the last saved data.</summary>
    public class User
    {
        public string m_Id;
        public string m_Password;
        public string m_SocialPlatform;
        public string m_SocialId;
        public string m_SocialUserName;
        public Dictionary<string, JToken> m_Levels = new Dictionary<string, JToken>();
        public JToken m_Wallet;
    }

    static readonly Dictionary<string, User> s_Users = new Dictionary<string, User>();

    /// <summary>The users by id, for the host to read.</summary>
    public static IReadOnlyDictionary<string, User> Users { get { return s_Users; } }

    /// <summary>Answers the requests sent to url, with no users yet.</summary>
    public static void Start(string url)
    {
        s_Users.Clear();
        UnityWebRequest.Handlers[url] = Answer;
    }

    static (long code, string text) Answer(WebRequestInfo request)
    {
        string cmd = Field(request, "cmd");
        JObject payload;
        switch (cmd)
        {
            case "user.create":
                payload = CreateUser(request);
                break;
            case "user.save":
                payload = SaveUser(request);
                break;
            case "clock.get_utc_time":
                payload = new JObject { ["success"] = true, ["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
                break;
            case "iap.verify_gp":
                payload = new JObject { ["success"] = true, ["iap_success"] = IAPPurchaseManager.Issued(Field(request, "receipt")) };
                break;
            default:
                payload = Fail();
                break;
        }
        return (200, new JObject { ["cmd"] = cmd, ["payload"] = payload }.ToString(Formatting.None));
    }

    static JObject CreateUser(WebRequestInfo request)
    {
        string socialId = Field(request, "social_id");
        User user = null;
        if (!string.IsNullOrEmpty(socialId))
        {
            foreach (User u in s_Users.Values)
            {
                if (u.m_SocialId == socialId && u.m_SocialPlatform == Field(request, "social_platform"))
                    user = u;
            }
        }

        if (user == null)
        {
            user = new User
            {
                m_Id = Guid.NewGuid().ToString("N"),
                m_Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
                m_SocialPlatform = Field(request, "social_platform"),
                m_SocialId = socialId,
                m_SocialUserName = Field(request, "social_username"),
            };
            s_Users.Add(user.m_Id, user);
        }

        JObject payload = new JObject { ["success"] = true, ["userid"] = user.m_Id, ["pass"] = user.m_Password };
        // A user with nothing saved sends no levels or wallet, so the client keeps its own.
        if (user.m_Levels.Count > 0)
            payload["levels"] = new JArray(user.m_Levels.Values);
        if (user.m_Wallet != null)
            payload["wallet"] = user.m_Wallet;
        return payload;
    }

    static JObject SaveUser(WebRequestInfo request)
    {
        User user;
        if (!s_Users.TryGetValue(Field(request, "u") ?? "", out user) || Field(request, "h") != Md5Hex(user.m_Id + user.m_Password))
            return Fail();

        JObject data;
        try
        {
            data = JObject.Parse(Field(request, "data") ?? "");
        }
        catch (JsonReaderException)
        {
            return Fail();
        }

        if (data["levels"] is JObject levels)
        {
            foreach (JProperty level in levels.Properties())
                user.m_Levels[level.Name] = level.Value;
        }
        if (data["wallet"] != null && data["wallet"].Type != JTokenType.Null)
            user.m_Wallet = data["wallet"];
        return new JObject { ["success"] = true };
    }

    static string Md5Hex(string text)
    {
        using (MD5 md5 = MD5.Create())
            return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    static string Field(WebRequestInfo request, string name)
    {
        string value;
        return request.Form.TryGetValue(name, out value) ? value : null;
    }

    static JObject Fail()
    {
        return new JObject { ["success"] = false };
    }
}
