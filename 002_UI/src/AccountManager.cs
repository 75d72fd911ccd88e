using TALDAVIO;
using UnityEngine;
using Core;


/// <summary>
/// AccountManager queries the server to compare user account data and update them when ready
/// </summary>
public class AccountManager : Singleton<AccountManager>
{
    /// <summary>
    /// Prepended to every PlayerPrefs key; changing it loses the credentials saved on existing
    /// installs.
    /// </summary>
    public static readonly string PLAYER_PREFS_PREFIX = "b";

    string m_UserName;
    string m_Pass;
    bool m_Initialized = false;

    public string UserName { get { return m_UserName; } }
    public string Password { get { return m_Pass; } }

    public AccountManager()
    {

    }

    public bool AccountFound()
    {
        // Both values are needed; either one alone does not count as an account.
        return !Str.IsEmpty(m_UserName) && !Str.IsEmpty(m_Pass);
    }

    public bool IsInitialized()
    {
        return m_Initialized;
    }

    //try to load a username and password from disk, if succeeds, sync to server
    public void Initialize()
    {
        //attempt to find a user and password from the clients disk
        if (PlayerPrefs.HasKey(PLAYER_PREFS_PREFIX + "username") &&
            PlayerPrefs.HasKey(PLAYER_PREFS_PREFIX + "password"))
        {
            // An account on disk marks initialization done at once without contacting the server.
            m_UserName = PlayerPrefs.GetString(PLAYER_PREFS_PREFIX + "username");
            m_Pass = PlayerPrefs.GetString(PLAYER_PREFS_PREFIX + "password");

            m_Initialized = true;
            Debug.Log("AccountManager.Initialize() Account found on disk " + m_UserName);
        }
        else //no user name found on disk, create a new one.
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Offline: initialized with no account, so OnApplicationFocus can create one
                // later.
                m_Initialized = true;
                Debug.Log("AccountManager.Initialize() No internet available, skipping social linking and account creation.  this device will not be able to social link their saved data");
                return;
            }

            Debug.Log("AccountManager.Initialize() Attempt social linking");
            // m_Initialized stays false until the server reply reaches one of the callbacks.
            Singleton<SocialLinkManager>.Instance.Init(OnSocialLink);
        }
    }

    public void OnSocialLink(SocialLinkedAccount socialAcct)
    {
        //attempt to connect this account to a social network if it is linked
        //check to see if they already have a username they are linked with
        ServerMessage msg = new ServerMessage("user.create");
        // No linked social account means a plain user.create with no social fields.
        if (socialAcct == null)
        {
            Debug.Log("AccountManager.Initialize() No social account found, create a new user");
            Singleton<ServerManager>.Instance.Send<ServerUserDataPayload>(msg, OnInitialize);
        }
        else if (Application.isEditor)
        {
            Debug.Log("AccountManager.Initialize() Ignore social linking in editor");
            Singleton<ServerManager>.Instance.Send<ServerUserDataPayload>(msg, OnInitialize);
        }
        else
        {
            msg.AddField("social_platform", socialAcct.m_PlatformString);
            msg.AddField("social_id", socialAcct.m_PlatformID);
            msg.AddField("social_username", socialAcct.m_UserName);

            Debug.Log("AccountManager.Initialize() Social account found, create a new user and try to recover their saved data");
            // Unlike OnInitialize, this reply also restores the player's data.
            Singleton<ServerManager>.Instance.Send<ServerUserDataPayload>(msg, OnInitializeSocial);
        }
    }

    private void SaveUserToDisk(ServerUserDataPayload payload)
    {
        m_UserName = payload.userid;
        m_Pass = payload.pass;

        PlayerPrefs.SetString(PLAYER_PREFS_PREFIX + "username", m_UserName);
        PlayerPrefs.SetString(PLAYER_PREFS_PREFIX + "password", m_Pass);
    }
    private void OnInitializeSocial(ServerUserDataPayload payload)
    {
        // Set even when the payload is null, so a failed request still ends initialization and
        // leaves account creation to the focus retry.
        m_Initialized = true;
        
        if (payload != null)
        {
            SaveUserToDisk(payload);

            Debug.Log("AccountManager.OnInitializeSocial() Restoring saved data for user " + m_UserName);
            Player.CurrentUser.SetFromServer(payload);
        }
    }

    private void OnInitialize(ServerUserDataPayload payload)
    {
        m_Initialized = true;

        if (payload != null)
        {
            SaveUserToDisk(payload);
        }
    }

    /// <summary>
    /// Used only by the focus retry; m_Initialized is already true on that path.
    /// </summary>
    private void OnCreateUser(ServerUserDataPayload payload)
    {
        if (payload != null)
        {
            SaveUserToDisk(payload);
        }
    }

    //this is a secondary authentication for clients who for some reason paused their game prior to loading correctly.
    private void OnApplicationFocus(bool focus)
    {
        // Retries only on regaining focus, after initialization finished without an account, and
        // while online.
        if(!focus)
        {
            return;
        }

        if (IsInitialized() == false)
        {
            return;
        }

        if(AccountFound())
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // trying to get user id on server for 0 player
        ServerMessage msg = new ServerMessage("user.create");
        Singleton<ServerManager>.Instance.Send<ServerUserDataPayload>(msg, OnCreateUser);
    }
}
