using Core;
using UnityEngine;

/// <summary>
/// Insets its menu's rectangle by the safe zone of the screen's aspect (SafeZoneAspects), so the
/// content stays clear of the notch and the home bar. MenuManager applies the zones to every
/// registered menu.
/// </summary>
public class SafeZoneLayout : MonoBehaviour
{
    private ISafeZoneInfo m_Info;

    public void Apply(ISafeZoneInfo info)
    {
        m_Info = info;
        SafeZoneAspects aspect = MenuManager.IsIphoneX() ? SafeZoneAspects.IphoneX : SafeZoneAspects.Default;
        SafeZone zone = info.GetSafeZone((int)aspect);
        RectTransform rect = transform as RectTransform;
        if (zone == null || rect == null)
        {
            return;
        }

        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = new Vector2(zone.left, zone.bottom);
        rect.offsetMax = new Vector2(-zone.right, -zone.top);
    }

    /// <summary>
    /// Applies the safe zones again to the layouts under root, so that positions read right after
    /// are final.
    /// </summary>
    public static void ForceRebuildLayout(GameObject root)
    {
        foreach (SafeZoneLayout layout in root.GetComponentsInChildren<SafeZoneLayout>(true))
        {
            if (layout.m_Info != null)
            {
                layout.Apply(layout.m_Info);
            }
        }
    }
}
