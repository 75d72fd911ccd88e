/*
 * Wraps the Facebook SDK in a singleton that initializes it and runs a login asking for profile
 * and email read permissions, then hands the logged-in user's id to AccountManager for social
 * account linking. Login stores the caller's callback, which FacebookAuthCallback invokes with the
 * final login state.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBManager : Singleton<FBManager>
{
    /// <summary>
    /// Holds only the callback from the latest Login call, since a later call replaces it.
    /// </summary>
    System.Action<bool> m_OnLoginFinished = null;
    public FBManager() {}

    public void Init()
    {
        if(!FB.IsInitialized)
        {
            // Until the SDK is initialized, InitCallback does the ActivateApp step once setup
            // completes.
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    public bool IsInitialized()
    {
        return FB.IsInitialized;
    }

    void InitCallback()
    {
        if(FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Facebook SDK Initialized");
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
    }

    public void Login(System.Action<bool> onLogin = null)
    {
        m_OnLoginFinished = onLogin;
        if (!FB.IsLoggedIn)
        {
            Debug.Log("Starting FB login");
            Init();
            //Scopes: https://developers.facebook.com/docs/facebook-login/permissions
            FB.LogInWithReadPermissions(new List<string>(){"public_profile", "email"}, FacebookAuthCallback);
        }
    }

    void FacebookAuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            Debug.Log("FB Login: " + token.UserId);

            // The Facebook user id fills both the platform id and the user name.
            TALDAVIO.SocialLinkedAccount linkedAccount = new TALDAVIO.SocialLinkedAccount();
            linkedAccount.m_PlatformString = "FB";
            linkedAccount.m_PlatformID = token.UserId;
            linkedAccount.m_UserName = token.UserId;

            //Auto check for account linking
            Singleton<AccountManager>.Instance.OnSocialLink(linkedAccount);
        }
        else
        {
            Debug.Log("FB Login failed: " + result.Error);
        }

        if (m_OnLoginFinished != null)
        {
            // Invoked on success and failure alike, with true only when a session exists.
            m_OnLoginFinished(FB.IsLoggedIn);
        }
    }
}
