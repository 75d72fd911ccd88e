/*
 * Tracks server time so daily items in the wallet reset at local midnight. Each time the app gains
 * focus, it requests UTC time from the server. The reply is cached together with
 * Time.realtimeSinceStartup, and the daily check runs. The current time is worked out as server
 * time, plus the seconds elapsed since that reply, plus the user's time-zone offset in hours.
 * Until a reply arrives, the check and the countdown log an error and do nothing useful.
 */
using System;
using UnityEngine;

public class DailyResetManager : Singleton<DailyResetManager>
{
    DateTime? m_TimeFromServer;
    float m_CachedRealTimeSinceStartup;

    public void CheckDailyTime()
    {
        if(m_TimeFromServer == null)
        {
            Debug.LogError("No Date time from server");
            return;
        }

        DateTime now = CurrentServerTimeInLocal();
        DateTime time = new DateTime(Player.UserWallet.NextResetTime);

        // When the reset time has passed, dailies are reset and the next reset is set to midnight
        // after the current local date. For example, at 05:30 the next reset is the following
        // 00:00.
        if(now >= time)
        {
            Player.UserWallet.ResetDailies();

            Player.UserWallet.UpdateResetTime(now.Date.AddDays(1));
        }
    }

    public TimeSpan TimeUntilReset()
    {
        if(m_TimeFromServer == null)
        {
            Debug.LogError("No Date time from server");
            // Without server time this returns a zero span. Once the reset time has passed, the
            // result is negative.
            return new TimeSpan();
        }

        DateTime now = CurrentServerTimeInLocal();
        DateTime time = new DateTime(Player.UserWallet.NextResetTime);

        return time - now;
    }

    public DateTime CurrentServerTimeInLocal()
    {
        // int.MaxValue marks an offset that has not been set. The offset is then taken from the
        // device's time zone and stored on the user.
        if(Player.CurrentUser.m_timeZoneOffest == int.MaxValue)
        {
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            Player.CurrentUser.m_timeZoneOffest = localZone.GetUtcOffset(DateTime.Now).TotalHours;
        }
        
        float timePast = Time.realtimeSinceStartup - m_CachedRealTimeSinceStartup;

        // For example, a server time of 10:00:00 read 30 seconds ago, with an offset of -5, gives
        // 05:00:30.
        DateTime localDate = m_TimeFromServer.Value.AddSeconds(timePast).AddHours(Player.CurrentUser.m_timeZoneOffest);

        return localDate;
    }

    // Use this if logic doesn't have to be exactly accurate
    public void GetTime()
    {
        ServerMessage msg = new ServerMessage("clock.get_utc_time");
        Singleton<ServerManager>.Instance.Send<ServerDatePayload>(msg, GotTime); 
    }

    void GotTime(ServerDatePayload payload)
    {
        if(payload != null && payload.success)
        {
            // Both values are stored together, so the elapsed-time arithmetic measures from the
            // moment of this reply.
            m_CachedRealTimeSinceStartup = Time.realtimeSinceStartup;
            m_TimeFromServer = DateTime.Parse(payload.time);
            CheckDailyTime();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // Get the localized time of our server.
            GetTime();
        }
    }
}
