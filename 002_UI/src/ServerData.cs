using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Core;

public class ServerData : Singleton<ServerData>
{
    public static readonly float SERVER_SEND_INTERVAL = 300;	// 5 min

    private bool m_Sending = false;

    private void Start()
    {
        // The method is found by name, so renaming SendData silently stops the timer. The first
        // send is immediate, then every 300 seconds.
        InvokeRepeating("SendData", 0, SERVER_SEND_INTERVAL);
    }

    /// <summary>
    /// Unity calls this on both pause and resume, so each one tries a send.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        SendData();
    }

    private void SendData()
    {
        // Only one request is in flight at a time; changes made meanwhile go to the backup queue.
        if (!Singleton<AccountManager>.Instance.AccountFound() || m_Sending)
            return;

        ServerDataQueue queue = ServerDataQueueManager.getQueue(false);

        if (queue == null || !queue.HasDataToSend())
            return;

        ServerMessage message = new ServerMessage("user.save");
        message.AddField("u", Singleton<AccountManager>.Instance.UserName);

        MD5 md5Hash = MD5.Create();
        // The hash is 32 lowercase hex characters, MD5 over UserName followed directly by Password
        // with no separator.
        string hash = GetMd5Hash(md5Hash, Singleton<AccountManager>.Instance.UserName + Singleton<AccountManager>.Instance.Password);

        message.AddField("h", hash);

        string json = JsonConvert.SerializeObject(queue, Newtonsoft.Json.Formatting.Indented);

        message.AddField("data", json);

        m_Sending = true;

        Singleton<ServerManager>.Instance.Send(message, new Action<BaseServerPayload>(OnSendData));
    }

    private void OnSendData(BaseServerPayload response)
    {
        m_Sending = false;

        // On success the backup, holding only what arrived during the send, becomes the main queue
        // and is sent next. On failure the main queue stays for the next attempt.
        if (response != null)
        {
            ServerDataQueueManager.promoteBackup();
            SendData();
        }
    }

    static string GetMd5Hash(MD5 md5Hash, string input)
    {

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    public void LevelComplete(ServerDataLevel level)
    {
        // will get main queue or backup queue if sending
        ServerDataQueue queue = ServerDataQueueManager.getQueue(m_Sending);
        // Keyed "lvl" plus the level number, e.g. level 7 is "lvl7", so a newer result replaces
        // the queued one.
        queue.levels["lvl" + level.level] = level;
        ServerDataQueueManager.saveQueue(queue, m_Sending);

        SendData();
    }

    public void SetCurrentUserDirty()
    {
        // will get main queue or backup queue if sending
        ServerDataQueue queue = ServerDataQueueManager.getQueue(m_Sending);
        queue.wallet = Player.UserWallet;
        ServerDataQueueManager.saveQueue(queue, m_Sending);

        SendData();
    }
}
