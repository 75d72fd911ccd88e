namespace UI
{
    using UnityEngine;

    /// <summary>
    /// Keeps a UI rectangle over a 3D object: each frame the target's screen point, seen by the main
    /// camera, is placed on the rectangle's canvas.
    /// </summary>
    public class UIWorldAnchor : MonoBehaviour
    {
        private Transform m_Target;
        private Vector3 m_Offset;

        public void Anchor(Transform target, Vector3 offset)
        {
            m_Target = target;
            m_Offset = offset;
            Follow();
        }

        private void LateUpdate()
        {
            Follow();
        }

        private void Follow()
        {
            RectTransform rect = transform as RectTransform;
            if (m_Target == null || rect == null || Camera.main == null)
            {
                return;
            }

            Vector2 screenPoint = Camera.main.WorldToScreenPoint(m_Target.position + m_Offset);
            Canvas canvas = GetComponentInParent<Canvas>();
            Camera uiCamera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            Vector3 worldPoint;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPoint, uiCamera, out worldPoint))
            {
                rect.position = worldPoint;
            }
        }
    }
}
