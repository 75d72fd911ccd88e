/*
 * Rocks its object about z between its rotation at enable time and m_MovementAmount degrees beyond
 * it, and sets an Image's fill from a fraction passed to UpdateFill.
 */
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine;

public class MissingLiquid : MonoBehaviour
{
    [SerializeField] private Image m_Fill;

    [SerializeField, FormerlySerializedAs("movement_amount")] public float m_MovementAmount = 20.0f;

    [SerializeField, FormerlySerializedAs("speed")] public float m_Speed = 3.333f;

    private Transform m_Transform;
    private Vector3 m_StartRot;
    private Vector3 m_EndRot;
    private float m_CurrentTime = 0.0f;
    private bool m_Increasing = false;

    private void OnEnable()
    {
        m_Transform = transform;
        m_StartRot = m_Transform.eulerAngles;
        m_EndRot = m_StartRot;
        m_EndRot.z += m_MovementAmount;
    }

    public void UpdateFill(float perc)
    {
        m_Fill.fillAmount = perc;
    }

    void Update()
    {
        // m_CurrentTime moves between about 0 and 1 at m_Speed per second, so at 3.333 one sweep
        // takes about 0.3 seconds. It overshoots slightly before turning, and Lerp clamps the
        // overshoot.
        if (m_CurrentTime > 1)
        {
            m_Increasing = false;
        }
        else if (m_CurrentTime < 0)
        {
            m_Increasing = true;
        }

        m_CurrentTime += m_Increasing ? Time.deltaTime * m_Speed : Time.deltaTime * -1 * m_Speed;
        m_Transform.eulerAngles = Vector3.Lerp(m_StartRot, m_EndRot, m_CurrentTime);
    }
}
