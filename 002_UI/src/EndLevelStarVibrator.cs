using MoreMountains.NiceVibrations;
using UnityEngine;

/// <summary>
/// Vibrates as the level-end animation shows each star, up to the stars earned; the bonus star
/// (the last one) vibrates as a success.
/// </summary>
public class EndLevelStarVibrator : MonoBehaviour
{
    private int m_Stars;
    private bool m_Bonus;
    private int m_Shown;

    /// <summary>
    /// stars counts the bonus star when bonus is set.
    /// </summary>
    public void ResetStarCount(int stars, bool bonus)
    {
        m_Stars = stars;
        m_Bonus = bonus;
        m_Shown = 0;
    }

    /// <summary>
    /// Called by the animation event of each star.
    /// </summary>
    public void StarAppeared()
    {
        m_Shown++;
        if (m_Shown <= m_Stars)
        {
            VibrationHelper.Vibrate(m_Bonus && m_Shown == m_Stars ? HapticTypes.Success : HapticTypes.LightImpact);
        }
    }
}
