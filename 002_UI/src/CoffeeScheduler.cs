/*
 * Queues local notifications through NotificationManager, and defines two chest kinds built on
 * BaseChest that Json.NET saves through their JsonProperty fields. ScheduleAll queues the away,
 * daily and chest reminders in that order. Each reminder is built from a NotificationData row
 * looked up by key, with its texts run through LocUtil and its delay given in seconds from now.
 * The chest reminder reads CurrentVal from the wallet's time chests, and for a TimeChest that
 * value is the seconds left until it opens.
 */
using Core;
using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoffeeScheduler : BaseScheduler
{
    public CoffeeScheduler() : base()
    {

    }

    /// <summary>
    /// The one colour given to every notification built here.
    /// </summary>
    Color32 m_NotifColor = new Color32(107, 203, 255, 255);
    public override void ScheduleAll()
    {
        ScheduleAway();

        ScheduleDaily();

        ScheduleChest();
    }

    void ScheduleChest()
    {
        List<BaseChest> chests = Player.UserWallet.GetChestsOfType(ChestType.Time);

        if (chests != null && chests.Count > 0)
        {
            BaseChest lowestChest = null;
            // Keeps the chest with the smallest CurrentVal, the one that opens soonest, so chests
            // with 600 and 3600 seconds left give a 600 second delay. A tie keeps the earlier
            // chest, and a chest already claimable has value 0 and fires at once.
            foreach (BaseChest c in chests)
            {
                if (lowestChest == null || lowestChest.CurrentVal() > c.CurrentVal())
                {
                    lowestChest = c;
                }
            }

            if (lowestChest != null)
            {
                NotificationData data = DataBase<NotificationData, NotificationDataDb>.Get("CityCrate");

                Notification notif = new Notification
                {
                    m_Id = data.ID,
                    m_Header = LocUtil.Localize(data.Title, LocUtil.Localize(lowestChest.Title)),
                    m_Body = LocUtil.Localize(data.Body),
                    m_Delay = lowestChest.CurrentVal(),
                    m_Priority = 1,
                    m_Color = m_NotifColor
                };

                Singleton<NotificationManager>.Instance.QueueNotification(notif, true);
            }

        }
    }

    /// <summary>
    /// Queued only when the Away row exists and has a trigger hour.
    /// </summary>
    void ScheduleAway()
    {
        NotificationData data = DataBase<NotificationData, NotificationDataDb>.Get("Away");
        if (data != null)
        {
            if (data.TriggerTime.HasValue)
            {
                Notification notif = new Notification
                {
                    m_Id = data.ID,
                    m_Header = LocUtil.Localize(data.Title),
                    m_Body = LocUtil.Localize(data.Body),
                    m_Delay = (DateTime.Now.Date.AddDays(1).AddHours(data.TriggerTime.Value) - DateTime.Now).TotalSeconds,
                    m_Priority = 0,
                    m_Repeat = data.Repeating,
                    m_Badges = 1,
                    m_Color = m_NotifColor
                };

                Singleton<NotificationManager>.Instance.QueueNotification(notif, true);
            }
        }
    }

    void ScheduleDaily()
    {
        NotificationData data = DataBase<NotificationData, NotificationDataDb>.Get("Daily");
        if (data != null)
        {
            if (data.TriggerTime.HasValue)
            {
                // Nothing is queued when ShowDailyLogin returns false.
                if (Player.CurrentUser.ShowDailyLogin())
                {
                    Notification notif = new Notification
                    {
                        m_Id = data.ID,
                        m_Header = LocUtil.Localize(data.Title),
                        m_Body = LocUtil.Localize(data.Body),
                        m_Priority = 0,
                        m_Repeat = data.Repeating,
                        m_Color = m_NotifColor
                    };
                    // Before the trigger hour it stays today's, so at 08:00 with hour 9 the delay
                    // is one hour.
                    DateTime nextTime = DateTime.Now.Date;
                    // From the trigger hour on it is tomorrow's, so at 18:40 with hour 18 the
                    // delay is 23 hours 20 minutes.
                    if (DateTime.Now.Hour >= data.TriggerTime.Value)
                    {
                        nextTime = nextTime.AddDays(1).Date;
                    }
                    notif.m_Delay = (nextTime.AddHours(data.TriggerTime.Value) - DateTime.Now).TotalSeconds;
                    Singleton<NotificationManager>.Instance.QueueNotification(notif, true);
                }
            }
        }
    }

    void ScheduleNewLevel()
    {
        NotificationData data = DataBase<NotificationData, NotificationDataDb>.Get("NewLevel");

        // The level after the highest one reached; if the lookup gives null, nothing is queued.
        LevelData level = LevelDataDB.ByLevelIndex(Player.CurrentUser.GetHighestLevel() + 1);

        if (data != null)
        {
            if (data.TriggerTime.HasValue && level != null)
            {
                Notification notif = new Notification
                {
                    m_Id = data.ID,
                    m_Header = LocUtil.Localize(data.Title),
                    m_Body = LocUtil.Localize(data.Body, level.LevelIndex.ToString()),
                    m_Priority = 1,
                    m_Repeat = data.Repeating,
                    m_Color = m_NotifColor
                };
                DateTime nextTime = DateTime.Now.Date;
                // Same rule as the daily reminder: today's trigger hour if it is still ahead,
                // otherwise tomorrow's.
                if (DateTime.Now.Hour >= data.TriggerTime.Value)
                {
                    nextTime = nextTime.AddDays(1).Date;
                }
                notif.m_Delay = (nextTime.AddHours(data.TriggerTime.Value) - DateTime.Now).TotalSeconds;
                Singleton<NotificationManager>.Instance.QueueNotification(notif, true);
            }
        }
    }
}


/// <summary>
/// Opens after a set number of stars. m_StartCount holds the stars still needed, starting at
/// OpenAmount, so CurrentVal is the stars gathered so far.
/// </summary>
[System.Serializable]
public class StarChest : BaseChest
{
    [JsonProperty("StarCount")]
    int m_StartCount;

    public StarChest(ChestData data)
    {
        m_Data = data;
        m_StartCount = m_Data.OpenAmount;
    }

    public override bool CanClaim()
    {
        return m_StartCount <= 0;
    }

    public override string CurrentValueString()
    {
        return LocUtil.Localize("UI_Progress", (m_Data.OpenAmount - m_StartCount).ToString(), m_Data.OpenAmount.ToString());
    }

    public override int CurrentVal()
    {
        return m_Data.OpenAmount - m_StartCount;
    }

    public override void DeductPoints(int val)
    {
        // Analytics gets the count from before this deduction.
        Singleton<AnalyticsManager>.Instance.SendStarChest(ID, CurrentVal(), val, m_Data.OpenAmount);

        if (!CanClaim())
        {
            // Stars beyond what the chest still needs go to the banked stars, so a chest needing 3
            // that receives 5 banks 2 and drops to 0. Once claimable, every star received is
            // banked.
            if (m_StartCount < val)
            {
                Player.UserWallet.m_BankedStars += val - m_StartCount;
            }
            m_StartCount -= (Mathf.Min(val, m_StartCount));

        }
        else
        {
            Player.UserWallet.m_BankedStars += val;
        }
    }

    public override float Progress()
    {
        float progress = 0;

            // With OpenAmount 10 and 4 stars still needed this gives 0.6.
            progress = (m_Data.OpenAmount - m_StartCount) / (float)m_Data.OpenAmount;

        return progress;
    }
}

/// <summary>
/// Opens once a server time in local seconds is reached; m_OpenTime holds that moment and is saved.
/// </summary>
[System.Serializable]
public class TimeChest : BaseChest
{
    [JsonProperty("OpenTime")]
    double m_OpenTime;

    /// <summary>
    /// Loading keeps the saved open time and needs no server time.
    /// </summary>
    [JsonConstructor]
    TimeChest()
    {
    }

    public TimeChest(ChestData data)
    {
        m_Data = data;
        // Set once, OpenAmount hours ahead, so OpenAmount 4 opens 14400 seconds after creation.
        m_OpenTime = (Singleton<DailyResetManager>.Instance.CurrentServerTimeInLocal().AddHours(data.OpenAmount)).TotalSeconds();
    }

    public override bool CanClaim()
    {
        return Singleton<DailyResetManager>.Instance.CurrentServerTimeInLocal().TotalSeconds() >= m_OpenTime;
    }

    public override string CurrentValueString()
    {
        int hours = 0;
        int minutes = 0;

        if(!CanClaim())
        {
            // Reached only while the chest is not yet claimable, so the span is positive; minutes
            // is the 0 to 59 part left after whole hours.
            TimeSpan span = TimeSpan.FromSeconds(m_OpenTime - Singleton<DailyResetManager>.Instance.CurrentServerTimeInLocal().TotalSeconds());

            // Whole days count in the hours, so 26 hours show as 26.
            hours = (int)span.TotalHours;
            minutes = span.Minutes;
        }
        return LocUtil.Localize("Time", hours.ToString(), minutes.ToString());
    }

    /// <summary>
    /// Time chests ignore points and open by time alone.
    /// </summary>
    public override void DeductPoints(int val)
    {
    }

    /// <summary>
    /// The share of the OpenAmount hours gone by, from 0 to 1.
    /// </summary>
    public override float Progress()
    {
        // With OpenAmount 4 and 3600 seconds left this is 1 - 3600 / 14400 = 0.75.
        return Mathf.Clamp01(1f - CurrentVal() / (m_Data.OpenAmount * 3600f));
    }

    /// <summary>
    /// Seconds left until the chest opens, 0 once it can be claimed.
    /// </summary>
    public override int CurrentVal()
    {
        // The cast drops any fraction of a second left.
        return Mathf.Max(0, (int)(m_OpenTime - Singleton<DailyResetManager>.Instance.CurrentServerTimeInLocal().TotalSeconds()));
    }
}
