namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Blends the colour of the object's graphic from m_From to m_To.
    /// </summary>
    public class UIColorAnimation : UIAnimation
    {
        public Color m_From = Color.white;
        public Color m_To = Color.white;

        public override void Apply(GameObject target, float t)
        {
            Graphic graphic = target.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = Color.Lerp(m_From, m_To, t);
            }
        }
    }
}
