/*
 * Keeps two upload queues, main and backup, each cached in a static field after first use and
 * stored as JSON under the persistent data path. ServerData sends the main queue and writes to the
 * backup while a send is in flight. After a successful send, promoteBackup makes the backup the
 * new main and empties the backup, both on disk and in memory.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class ServerDataQueueManager
{
    public static string main_filename = "/main.dat";
    public static string backup_filename = "/backup.dat";

    private static ServerDataQueue mainQueue = null;
    private static ServerDataQueue backupQueue = null;

    private static ServerDataQueue getQueueFromDisk(bool useBackup)
    {
        string filename = (useBackup) ? ServerDataQueueManager.backup_filename : ServerDataQueueManager.main_filename;
        // The stored names begin with a slash, so appending them gives files directly inside
        // persistentDataPath.
        string fileName = Application.persistentDataPath + filename;

        if (File.Exists(fileName))
        {
            try
            {
                ServerDataQueue data = JsonConvert.DeserializeObject<ServerDataQueue>(File.ReadAllText(fileName));

                return data;
            }
            catch (System.Exception exc)
            {
                // An unreadable or malformed file is logged and treated like a missing one,
                // yielding an empty queue.
                Debug.LogError("can't read data " + exc);
            }
        }

        return new ServerDataQueue();
    }

    public static ServerDataQueue getQueue(bool useBackup)
    {
        if (useBackup && backupQueue != null)
            return backupQueue;

        if (!useBackup && mainQueue != null)
            return mainQueue;

        ServerDataQueue queue = getQueueFromDisk(useBackup);

        // Deserializing JSON null yields null, so this step keeps the cached queue non-null.
        if (queue == null)
            queue = new ServerDataQueue();

        if (useBackup)
        {
            backupQueue = queue;
        }
        else
        {
            mainQueue = queue;
        }

        return queue;
    }

    public static void saveQueue(ServerDataQueue q, bool useBackup)
    {
        if (useBackup)
        {
            backupQueue = q;
        }
        else
        {
            mainQueue = q;
        }

        saveQueueToDisk(q, useBackup);
    }

    private static void saveQueueToDisk(ServerDataQueue q, bool useBackup)
    {
        string filename = (useBackup) ? ServerDataQueueManager.backup_filename : ServerDataQueueManager.main_filename;
        string fileName = Application.persistentDataPath + filename;

        try
        {
            File.WriteAllText(fileName, JsonConvert.SerializeObject(q));
        }
        catch (System.Exception)
        {
            Debug.LogError("error writing queue");
        }
    }

    public static void promoteBackup()
    {
        // The sent main queue is discarded and replaced by whatever accumulated in the backup
        // during the send.
        mainQueue = getQueue(true);
        saveQueueToDisk(mainQueue, false);

        backupQueue = new ServerDataQueue();
        saveQueueToDisk(backupQueue, true);
    }
}
