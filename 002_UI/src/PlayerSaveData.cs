/*
 * Holds player progress, settings and wallet for Newtonsoft JSON, with private fields included
 * through JsonProperty names. MarkLevelComplete keeps the best star result per level, credits only
 * star gains to the wallet and sends improved results to the server. SetFromServer replaces the
 * wallet and level results with server copies, runs Validate, then fires and clears a one-shot
 * callback set through OnLink.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class PlayerSaveSettings
{
    public bool m_FXOn = true;
    public bool m_MusicOn = true;
    public bool m_VibrationOn = true;
    public string m_Language = "En";
}

[Serializable()]
public class LevelResults
{
    public int m_Stars = 0;
    public float m_InkUsed = 0f;
    public bool m_Bonus = false;
    public int m_Duration = 0;
    public int m_playCount = 0;
    public bool m_UsedInkPow = false;
    public bool m_UsedFluidPow = false;
    public int m_usedHintPow = 0;
}

public class PlayerSaveData
{
    [JsonProperty("results")]
    private Dictionary<int, LevelResults> m_LevelResults = new Dictionary<int, LevelResults>();

    [JsonProperty("lastLevelFinished")]
    public int m_LastLevel = -1;

    [JsonProperty("timeZone")]
    public double m_timeZoneOffest = int.MaxValue;

    [JsonProperty("settings")]
    private PlayerSaveSettings m_Settings = new PlayerSaveSettings();
    [JsonIgnore]
    public PlayerSaveSettings Settings { get { return m_Settings; } }

    [JsonProperty("wallet")]
    private PlayerWallet m_Wallet = new PlayerWallet();
    [JsonIgnore]
    public PlayerWallet Wallet { get { return m_Wallet; } }

    /// <summary>
    /// Private with no JsonProperty, so Newtonsoft leaves it out of the saved data, as it does the
    /// Linked callback.
    /// </summary>
    private int m_AdTriggerCount = 0;

    private System.Action Linked;

    /// <summary>
    /// First completion stores the result and credits all its stars. A stored 2 stars beaten by 3
    /// replaces the result and credits 1. Equal or fewer stars change nothing and send nothing.
    /// </summary>
    public void MarkLevelComplete(int level, LevelResults result)
    {
        bool sendToServer = false;

        if (!m_LevelResults.ContainsKey(level))
        {
            m_LevelResults.Add(level, result);
            m_Wallet.AddItemToInventory(PlayerWallet.STARITEMID, result.m_Stars);
            sendToServer = true;
        }
        else if (m_LevelResults[level].m_Stars < result.m_Stars)
        {
            int increase = result.m_Stars - m_LevelResults[level].m_Stars;
            m_LevelResults[level] = result;
            m_Wallet.AddItemToInventory(PlayerWallet.STARITEMID, increase);
            sendToServer = true;
        }
        if (sendToServer)
        {
            // Ink used is truncated to an int and bonus is sent as 1 or 0.
            ServerDataLevel sendresult = new ServerDataLevel(level, result.m_Stars, (int)result.m_InkUsed, result.m_Bonus ? 1 : 0);

            var serverData = Singleton<ServerData>.Instance;
            serverData.LevelComplete(sendresult);
        }
    }

    public int GetStarsForLevel(int level)
    {
        int stars = 0;
        if (m_LevelResults != null && m_LevelResults.ContainsKey(level))
            stars = m_LevelResults[level].m_Stars;
        return stars;
    }

    /// <summary>
    /// Returns the largest level key that has a result, or 0 if there are none.
    /// </summary>
    public int GetHighestLevel()
    {
        int level = 0;
        if (m_LevelResults != null)
            foreach (int i in m_LevelResults.Keys)
                if (i > level)
                    level = i;
        return level;
    }

    public bool ShowDailyLogin()
    {

        // Requires no daily login claimed yet and a stored result for exactly the level given by
        // DailyRewardMinLevel.
        return m_Wallet.GetDailyActionCount("DailyLoginReward") <= 0 && m_LevelResults.ContainsKey((int)FloatPropertyDB.GetFloat("DailyRewardMinLevel"));
    }

    public void MarkDailyReward()
    {
        m_Wallet.ClaimDailyAction("DailyLoginReward");
    }

    public void SetFromServer(ServerUserDataPayload serverData)
    {
        if (serverData.wallet != null)
        {
            Debug.Log("PlayerSaveData.SetFromServer() Overwriting players wallet from server");
            m_Wallet = serverData.wallet;
        }

        if (serverData.levels != null)
        {
            Debug.Log("PlayerSaveData.SetFromServer() Overwriting players level progress from server");
            // Only bonus, ink and stars are copied; the other fields keep their defaults. A level
            // number repeated in the server list makes Add throw.
            m_LevelResults.Clear();
            foreach (ServerDataLevel level in serverData.levels)
            {
                LevelResults newResult = new LevelResults();
                newResult.m_Bonus = level.bonus > 0;
                newResult.m_InkUsed = level.ink_pct;
                newResult.m_Stars = level.stars;

                m_LevelResults.Add(level.level, newResult);
            }
        }

        Validate();

        // The callback runs at most once per assignment because it is cleared after use.
        if(Linked!=null)
        {
            Linked();
            Linked = null;
        }
    }

    /// <summary>
    /// Replaces any null wallet, settings or results table with fresh defaults, and always lets the
    /// wallet validate itself.
    /// </summary>
    public void Validate()
    {
        if (m_Wallet == null)
        {
            Debug.LogWarning("PlayerSaveData.Validate() Player wallet is null");
            m_Wallet = new PlayerWallet();
        }
        m_Wallet.Validate();

        if (m_Settings == null)
        {
            Debug.LogWarning("PlayerSaveData.Validate() Settings is null");
            m_Settings = new PlayerSaveSettings();
        }

        if (m_LevelResults == null)
        {
            Debug.LogWarning("PlayerSaveData.Validate() Level results is null");
            m_LevelResults = new Dictionary<int, LevelResults>();
        }
    }


    public System.Action OnLink
    {
        set { Linked = value; }
    }
}
