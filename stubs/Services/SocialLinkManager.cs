// Stand-in for the maker's sign-in wrapper TALDAVIO.SocialLinkManager over the platform's game
// services (not on this machine): no account is linked unless the host sets LinkedAccount; sign-in
// answers at once with it (null: none).
using System;
using UnityEngine;

namespace TALDAVIO
{
    public class SocialLinkManager : Singleton<SocialLinkManager>
    {
        static SocialLinkManager()
        {
            EngineHost.Resetting += () => LinkedAccount = null;
        }

        /// <summary>The account the platform is signed in with (null: none), set by the host.</summary>
        public static SocialLinkedAccount LinkedAccount { get; set; }

        Action<SocialLinkedAccount> m_OnDone;
        SocialLinkedAccount m_Account;
        bool m_Complete;

        public void Init(Action<SocialLinkedAccount> onDone)
        {
            m_OnDone = onDone;
            TryLink();
        }

        /// <summary>Signs in again and reports the account to the Init callback.</summary>
        public void TryLink()
        {
            m_Account = LinkedAccount;
            m_Complete = true;
            m_OnDone?.Invoke(m_Account);
        }

        public bool IsComplete()
        {
            return m_Complete;
        }

        public SocialLinkedAccount GetAccount()
        {
            return m_Account;
        }

        public string PlatformString()
        {
            return m_Account != null ? m_Account.m_PlatformString : string.Empty;
        }
    }
}
