namespace Core
{
    /// <summary>
    /// Gives the safe-zone insets for a screen aspect, by its SafeZoneAspects index.
    /// </summary>
    public interface ISafeZoneInfo
    {
        SafeZone GetSafeZone(int index);
    }
}
