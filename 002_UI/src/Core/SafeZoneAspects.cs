namespace Core
{
    /// <summary>
    /// Screen aspects with their own safe zone; the order is the index into the safe-zone list.
    /// </summary>
    public enum SafeZoneAspects
    {
        Default,
        IphoneX
    }
}
