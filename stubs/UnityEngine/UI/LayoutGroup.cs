// Stand-in for Unity's UnityEngine.UI.HorizontalOrVerticalLayoutGroup and HorizontalLayoutGroup (the
// engine is not on this machine): keeps the spacing; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
