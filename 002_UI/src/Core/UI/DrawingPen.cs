namespace Core.UI
{
    using UnityEngine;

    /// <summary>
    /// The pen model that follows a stroke (the PenModel customization prefab). LineDrawer places the
    /// HUD's error marker at m_ErrorPositioner and switches the pen's error look on while the
    /// stroke is off the drawing surface or blocked.
    /// </summary>
    public class DrawingPen : MonoBehaviour
    {
        public GameObject m_ErrorPositioner;
        [SerializeField] private GameObject m_ErrorState;

        public void SetErrorState(bool error)
        {
            m_ErrorState.SetActive(error);
        }
    }
}
