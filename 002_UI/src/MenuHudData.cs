/*
 * Carries menu data for a HUD: seven callbacks fixed at construction, plus public counters, flags,
 * star thresholds and level details that callers may change at any time.
 */
using System;
using UnityEngine;

public class MenuHudData : IMenuData
{
    public readonly Action m_Cup;
    public readonly Action m_Ink;
    public readonly Action m_Slo;
    public readonly Action m_hint;
    public readonly Action m_Fluid;
    public readonly Action m_Reset;
    public readonly Action m_Quit;

    public int m_CupCount = 0;
    public int m_InkCount = 0;
    public int m_SloCount = 0;

    public bool m_HasCoffee = false;
    public bool m_HasMilk = false;
    public bool m_HasSugar = false;

    public float m_ink2Star = 0;
    public float m_ink3Star = 0;

    public int m_Level = 0;
    public string m_LevelName = "Test";

    /// <summary>
    /// Stores each callback exactly as given, without checking for null.
    /// </summary>
    public MenuHudData(Action cup, Action ink, Action slo, Action hint, Action fluid, Action reset, Action quit)
    {
        m_Cup = cup;
        m_Ink = ink;
        m_Slo = slo;
        m_hint = hint;
        m_Fluid = fluid;
        m_Reset = reset;
        m_Quit = quit;
    }
}
