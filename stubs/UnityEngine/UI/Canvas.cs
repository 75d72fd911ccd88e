// Stand-in for Unity's UnityEngine.Canvas and RectTransformUtility (the engine is not on this machine): keeps the sorting and
// render mode that the game sets and reads; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Camera m_WorldCamera;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the ray from the camera through a screen point meets the plane of the rectangle.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.forward;
            float along = Vector3.Dot(ray.direction, normal);
            worldPoint = Vector2.zero;
            if (Mathf.Abs(along) < 1e-6f)
                return false;
            worldPoint = ray.origin + ray.direction * (Vector3.Dot(rect.position - ray.origin, normal) / along);
            return true;
        }

        /// <summary>Whether the screen point, seen through the camera (null for an overlay canvas), falls inside the rectangle.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world;
            return ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world) && rect.rect.Contains(rect.InverseTransformPoint(world));
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
        }
    }
}
