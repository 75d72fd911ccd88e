using UnityEngine;

namespace Core
{
    /// <summary>
    /// One local notification: shown m_Delay seconds after it is queued.
    /// </summary>
    public class Notification
    {
        public string m_Id;
        public string m_Header;
        public string m_Body;
        public double m_Delay;
        public int m_Priority;
        public bool m_Repeat;
        public int m_Badges;
        public Color32 m_Color;
    }
}
