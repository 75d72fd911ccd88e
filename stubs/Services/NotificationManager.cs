// Stand-in for the maker's local-notification wrapper NotificationManager over the device's
// notification service (not on this machine): nothing is shown. Init keeps the scheduler, which
// queues its notifications each time the game goes to the background; Queued keeps them.
using System.Collections.Generic;
using Core;
using UnityEngine;

public class NotificationManager : Singleton<NotificationManager>
{
    BaseScheduler m_Scheduler;
    readonly List<Notification> m_Queued = new List<Notification>();

    /// <summary>The notifications queued, for the host to read.</summary>
    public IReadOnlyList<Notification> Queued { get { return m_Queued; } }

    /// <summary>The channel settings the game passed, for the host to read.</summary>
    public Color32 Color { get; private set; }
    public int RestrictedStartHour { get; private set; }
    public int RestrictedEndHour { get; private set; }
    public string ChannelId { get; private set; }
    public string ChannelName { get; private set; }

    /// <summary>option is the game's fourth argument (0); its meaning is not known and it is unused.</summary>
    public void Init(Color32 color, int restrictedStartHour, int restrictedEndHour, int option, string channelId, string channelName, BaseScheduler scheduler)
    {
        Color = color;
        RestrictedStartHour = restrictedStartHour;
        RestrictedEndHour = restrictedEndHour;
        ChannelId = channelId;
        ChannelName = channelName;
        m_Scheduler = scheduler;
    }

    /// <summary>replace drops a notification queued earlier with the same id.</summary>
    public void QueueNotification(Notification notification, bool replace)
    {
        if (replace)
            m_Queued.RemoveAll(n => n.m_Id == notification.m_Id);
        m_Queued.Add(notification);
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused && m_Scheduler != null)
            m_Scheduler.ScheduleAll();
    }
}
