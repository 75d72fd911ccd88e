// Stand-in for Unity's UnityEngine.WWW (the engine is not on this machine): the URL escaping the game calls.
namespace UnityEngine
{
    public static class WWW
    {
        /// <summary>Escapes a string for a URL, spaces as '+', as Unity does.</summary>
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
