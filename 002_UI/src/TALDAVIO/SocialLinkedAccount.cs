namespace TALDAVIO
{
    /// <summary>
    /// A signed-in social account: the platform ("FB"), the player's id there and a user name,
    /// sent with user.create to recover the player's save.
    /// </summary>
    public class SocialLinkedAccount
    {
        public string m_PlatformString;
        public string m_PlatformID;
        public string m_UserName;
    }
}
