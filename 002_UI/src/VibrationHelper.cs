using MoreMountains.NiceVibrations;

/// <summary>
/// Plays a haptic only when the player has vibration on in the settings.
/// </summary>
public static class VibrationHelper
{
    public static void Vibrate(HapticTypes type)
    {
        if (Player.CurrentUser.Settings.m_VibrationOn)
        {
            MMVibrationManager.Haptic(type);
        }
    }
}
