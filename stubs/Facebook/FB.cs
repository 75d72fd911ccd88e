// Stand-in for the Facebook SDK for Unity (Facebook.Unity; not on this machine). Sign-in is not
// rebuilt: no account is logged in until the game asks to log in, and then the login succeeds with
// the user id that the host set in LoginUserId, or reports cancelled when none is set. As in the
// SDK, logging in before FB.Init throws.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        static FB()
        {
            EngineHost.Resetting += Reset;
        }

        /// <summary>The user id a login succeeds with (null: the player cancels), set by the host.</summary>
        public static string LoginUserId { get; set; }

        /// <summary>How many times the game reported an app activation, for the host to read.</summary>
        public static int Activations { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            if (!IsInitialized)
                throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
            Activations++;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized)
                throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
            LoginResult result = new LoginResult();
            if (LoginUserId == null)
            {
                result.Cancelled = true;
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(LoginUserId, DateTime.UtcNow.AddDays(60), permissions ?? new string[0], DateTime.UtcNow);
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            callback?.Invoke(result);
        }

        static void Reset()
        {
            LoginUserId = null;
            Activations = 0;
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }
    }
}
