// Stand-in for the Facebook SDK for Unity's AccessToken and login result (Facebook.Unity; not on
// this machine). ToString lists the token's fields, as the SDK does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    /// <summary>
    /// Unlike the SDK's AccessToken, this stub has no TokenString; a token keeps only user id,
    /// expiry, permissions and last refresh.
    /// </summary>
    public class AccessToken
    {
        internal AccessToken(string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions.ToList();
            LastRefresh = lastRefresh;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        public override string ToString()
        {
            return "AccessToken(ExpirationTime: " + ExpirationTime.ToString() + ", Permissions: " + string.Join(",", Permissions)
                + ", UserId: " + UserId + ", LastRefresh: " + (LastRefresh?.ToString() ?? "null") + ")";
        }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    internal class LoginResult : ILoginResult
    {
        public string Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        public AccessToken AccessToken { get; internal set; }
    }
}
