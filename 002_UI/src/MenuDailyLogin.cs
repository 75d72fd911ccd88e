/*
 * Shows a week-aligned strip of daily login rewards and lets the player claim today's one. OnSetup
 * works out today's day number from the wallet's login count, fills each day slot from
 * DailyRewardsDB and remembers today's slot. ClickClaim records the claim and grants the item. It
 * then closes the menu once all cash flyers have landed, through UpdateCurrency, or after
 * m_CloseTime seconds counted down in Update. OnClosed restores the look of slots marked
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class MenuDailyLogin : PopupMenu<NullMenuData>
{
    [SerializeField] private List<DailyLoginItem> m_DayObjects = new List<DailyLoginItem>();
    [SerializeField] private Image m_CashTarget = null;
    [SerializeField] private GameObject m_Button = null;
    [SerializeField] private Text m_ResetTime = null;
    /// <summary>
    /// Seconds to wait after claiming a non-cash reward before the menu closes; copied into
    /// m_CloseTimer on each setup.
    /// </summary>
    [SerializeField] private float m_CloseTime = 1.5f;

    private DailyRewardsData m_CurrentDayData = null;
    private int m_CurrentDay = 0;
    private DailyLoginItem m_CurrentDayObj = null;
    /// <summary>
    /// Number of currency flyers not yet reported through UpdateCurrency; the menu closes when it
    /// reaches zero.
    /// </summary>
    private int m_FlyersActive = 0;
    private bool m_StartTimer = false;
    private float m_CloseTimer = 0f;

    private Action m_OnMenuCloseAction;

    protected override void OnSetup(NullMenuData menuData)
    {
        // Get the amount of days the player has logged in it.
        int currentDay = Player.UserWallet.DailyLogins;
        bool showRewards = false;
        // Increment if they need to collect todays reward.
        if (Player.CurrentUser.ShowDailyLogin())
        {
            currentDay++;
            showRewards = true;
        }
        // Example: 9 logins with today unclaimed give day 10, whose reward is looked up here.
        m_CurrentDayData = DailyRewardsDB.ByDay(currentDay);
        // If we donthave a reward, the user has collected them all, reset and claim day 1.
        if (m_CurrentDayData == null)
        {
            Player.UserWallet.ResetDailyLogins();
            currentDay = 1;
            m_CurrentDayData = DailyRewardsDB.ByDay(currentDay);
        }
        // Round down to the first day of the current week.
        int showFrom = Player.UserWallet.DailyLogins;
        showFrom = showFrom / 7;
        showFrom = showFrom * 7;
        ++showFrom;
		
		m_CloseTimer = m_CloseTime;
        m_Button.SetActive(showRewards);
        // The reset countdown is shown only when nothing is left to claim and the player has stars
        // on the level named by DailyRewardMinLevel.
        m_ResetTime.transform.parent.gameObject.SetActive(Player.CurrentUser.GetStarsForLevel((int)FloatPropertyDB.GetFloat("DailyRewardMinLevel")) > 0 && !showRewards);
        TimeSpan timeUntilReset = Singleton<DailyResetManager>.Instance.TimeUntilReset();
        m_ResetTime.text = LocUtil.Localize("ResetTime", timeUntilReset.Hours.ToString(), timeUntilReset.Minutes.ToString());
        m_StartTimer = false;
        for (int i = 0; i < m_DayObjects.Count; ++i)
        {
            int day = showFrom + i;
            DailyLoginItem dayObj = m_DayObjects[i];
            DailyRewardsData currentDayData = DailyRewardsDB.ByDay(day);
            // Slots past the last configured day are left as they were.
            if (currentDayData != null)
            {
                ItemData currentDay_Item = DataBase<ItemData, ItemDataDB>.Get(currentDayData.Item);
                dayObj.m_Icon.sprite = Resources.Load<Sprite>("Art/" + currentDay_Item.Image);
                dayObj.m_Count.text = LocUtil.Localize("Sheet1/Multiplier", currentDayData.Quantity.ToString());
                bool isCurrentDay = (day == currentDay && showRewards);
                dayObj.m_CurrentObject.SetActive(isCurrentDay);
                dayObj.m_CollectedObj.SetActive(false);
                dayObj.m_Day.color = (isCurrentDay ? (Color.white) : (Color.black));
                // Earlier days are ticked, and today is ticked too once its reward has been
                // collected.
                bool showCheckmark = (day < currentDay || (day == currentDay && !showRewards));
                dayObj.m_Checkmark.SetActive(showCheckmark);
                dayObj.m_BackgroundTint.enabled = showCheckmark;
                if (isCurrentDay)
                {
                    m_CurrentDayObj = dayObj;
                    dayObj.m_Border.color = ColorManager.GetColor("CurrentDayYellow");
                }
            }
        }
    }

    public void ClickClaim()
    {
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        // With no reward pending, the button only closes the menu.
        if (Player.CurrentUser.ShowDailyLogin() == false)
        {
            CloseMenu();
            return;
        }
        if (m_CurrentDayData != null)
        {
            Player.CurrentUser.MarkDailyReward();
            Player.UserWallet.IncrementDailyLogins();
            Player.UserWallet.AddItemToInventory(m_CurrentDayData.Item, m_CurrentDayData.Quantity, "collect_daily_reward");
            m_CurrentDayObj.m_CollectedObj.SetActive(true);
            m_CurrentDayObj.m_Collected = true;
            if (m_CurrentDayData.Item == PlayerWallet.CASHITEMID)
            {
                m_Button.SetActive(false);
                // The flyer count comes from the curve at Quantity / 100, clamped to 3..100. For
                // example, 500 cash evaluates at 5, 100 cash at 3 and 20000 cash at 100.
                int flyerCount = (int)CurrencyExplosionManager.Get().m_CurrencyCurve.Evaluate(Mathf.Min(Mathf.Max(3, m_CurrentDayData.Quantity / 100), 100));
                CurrencyExplosionManager.Get().SpawnCurrencyExplosion(m_CurrentDayObj.m_Icon.rectTransform, m_CashTarget.rectTransform, m_CashTarget.sprite, flyerCount, UpdateCurrency);
                m_FlyersActive = flyerCount;
            }
            else
            {
                m_StartTimer = true;
            }
            AudioManager.Instance.PlayItemCollectSound(m_CurrentDayData.Item);
        }
    }

    void Update()
    {
        // The m_CloseTimer > 0 test stops CloseMenu from firing again on later frames.
        if (m_StartTimer && m_CloseTimer > 0)
        {
            m_CloseTimer -= Time.deltaTime;
            if (m_CloseTimer <= 0f)
            {
                CloseMenu();
            }
        }
    }

    /// <summary>
    /// Passed to SpawnCurrencyExplosion as its callback. Each call counts one flyer down, and the
    /// call that reaches zero closes the menu.
    /// </summary>
    void UpdateCurrency()
    {
        m_FlyersActive--;
        if (m_FlyersActive <= 0)
        {
            CloseMenu();
        }
    }

    protected override void OnClosed()
    {
        for (int i = 0; i < m_DayObjects.Count; ++i)
        {
            // m_Collected is set only by ClickClaim and is not cleared here.
            if (m_DayObjects[i].m_Collected)
            {
                m_DayObjects[i].m_Border.color = Color.white;
                m_DayObjects[i].m_BackgroundTint.enabled = false;
            }
        }
	}
}
