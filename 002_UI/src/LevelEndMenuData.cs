/*
 * Plain data with fields only: outcome, level number (defaulting to 4), stars and bonus flags.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class LevelEndMenuData : IMenuData
{
    public bool m_Victory;

    public int m_Level = 4;

    public int m_Stars;

    public bool m_Bonus;

    public bool m_BonusInLevel;

    public bool m_FirstTime;
}
