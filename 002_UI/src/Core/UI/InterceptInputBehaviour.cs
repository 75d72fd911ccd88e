namespace Core.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Put on a UI element that takes touches (a HUD button, a panel): while it is enabled, a press
    /// inside its rectangle belongs to the UI, so LineDrawer starts no line under it.
    /// </summary>
    public class InterceptInputBehaviour : MonoBehaviour
    {
        private static List<InterceptInputBehaviour> s_Active = new List<InterceptInputBehaviour>();

        void OnEnable()
        {
            s_Active.Add(this);
        }

        void OnDisable()
        {
            s_Active.Remove(this);
        }

        /// <summary>
        /// True when the screen point falls inside an enabled intercepting element. A screen-space
        /// camera canvas is seen through its camera; an overlay canvas is in pixels.
        /// </summary>
        public static bool IgnoreInput(Vector3 screenPos)
        {
            foreach (InterceptInputBehaviour intercept in s_Active)
            {
                Canvas canvas = intercept.GetComponentInParent<Canvas>();
                Camera cam = (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera) ? canvas.worldCamera : null;
                if (RectTransformUtility.RectangleContainsScreenPoint(intercept.transform as RectTransform, screenPos, cam))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
