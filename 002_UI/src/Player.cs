/*
 * Holds the single PlayerSaveData for the session. It is loaded from PlayerPrefs as JSON the first
 * time CurrentUser is read and written back by SavePlayer, which also marks ServerData as changed.
 * A missing or unreadable save is replaced by a new PlayerSaveData.
 */
using System;
using Core;
using Newtonsoft.Json;

using UnityEngine;

public class Player
{
	public const string USER_PLAYER_PREF = "USER";

	private static PlayerSaveData s_CurrentUser = null;

	public static PlayerSaveData CurrentUser 
	{
		get
		{
			if(s_CurrentUser == null)
			{
				string json = PlayerPrefs.GetString(USER_PLAYER_PREF, null);
				if (Str.IsEmpty(json))
				{
					Debug.Log("Player.CurrentUser: No save data found in storage");
				}
				else
				{
					Debug.Log("Player.CurrentUser: Load save data from from storage:\n" + json);
                    try
                    {
                        // A parse failure is only logged, so s_CurrentUser stays null and default
                        // data is created below. The next SavePlayer then overwrites the stored
                        // text.
                        s_CurrentUser = JsonConvert.DeserializeObject<PlayerSaveData>(json);

                    }catch(Exception e)
                    {
                        Debug.LogError("Player.CurrentUser: Failed to deserialize local save " + e + "\n" + json);
                    }
				}
				
				if (s_CurrentUser == null) 
				{
					Debug.Log("Player.CurrentUser: Creating default player data");
					s_CurrentUser = new PlayerSaveData();
				}
				else 
				{
					// Only data loaded from storage is validated; new default data is not.
					s_CurrentUser.Validate();
				}
			}
			return s_CurrentUser;
		}
	}

	public static PlayerWallet UserWallet
	{
		get
		{
			return CurrentUser.Wallet;
		}
	}

	/// <summary>
	/// Replaces the cached data without writing it to storage; SavePlayer must be called to keep
	/// it.
	/// </summary>
	public static void SetPlayerData(PlayerSaveData playerSaveData)
	{
		s_CurrentUser = playerSaveData;
	}

	/// <summary>
	/// Replaces the stored save with new default data at once.
	/// </summary>
	public static void DebugMakeNewUser()
	{
		s_CurrentUser = new PlayerSaveData();
		SavePlayer();
        AnalyticsManager.Instance.SaveAnalyticsData();
	}

	/// <summary>
	/// Reads the field directly, so saving never triggers a load from storage. The wallet is then
	/// queued for the server.
	/// </summary>
	public static void SavePlayer()
	{
        string json = JsonConvert.SerializeObject(s_CurrentUser, Formatting.Indented);
        Debug.Log("PlayerDataManager.SavePlayer()\n" + json);
        PlayerPrefs.SetString(USER_PLAYER_PREF, json);
        Singleton<ServerData>.Instance.SetCurrentUserDirty();
	}
}
