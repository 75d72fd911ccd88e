/*
 * Holds a physics object frozen from scene start until a countdown after level start runs out,
 * then fires an optional animator trigger and calls setBody on it. LevelStart arms the timer,
 * Update advances it and shows the rounded seconds left, and Reset returns everything to the
 * frozen, unarmed state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Clamp : LevelObject
{
    [SerializeField]
    private DelayPhysics m_HeldObject;
    [SerializeField]
    private Text m_TimerText;
    [SerializeField]
    private GameObject m_TimerObject;
    [SerializeField]
    private Animator m_Anim;
    [SerializeField]
    private string m_TriggerName;
    [SerializeField]
    private float m_ReleaseDelay;

    private bool m_StartTriggered;
    private float m_Timer;

    // Start is called before the first frame update
    void Start()
    {
        m_HeldObject.Freeze();
    }

    public void LevelStart()
    {
        m_StartTriggered = true;
        // LevelManager releases every DelayPhysics just before this call, so the held object is
        // locked again until the delay runs out.
        m_HeldObject.Freeze();
    }

    private void Update()
    {
        // The countdown shows even before LevelStart; for example, with a delay of 3 and a timer
        // of 0.6 it displays 2, because 2.4 rounds down.
        m_TimerObject.SetActive(m_Timer < m_ReleaseDelay);
        m_TimerText.text = Mathf.Round(m_ReleaseDelay - m_Timer).ToString();
        if (m_StartTriggered)
        {
            m_Timer += Time.deltaTime;
            if(m_Timer >= m_ReleaseDelay)
            {
                if(m_Anim != null && !string.IsNullOrEmpty(m_TriggerName))
                {
                    m_Anim.SetTrigger(m_TriggerName);
                }

                m_HeldObject.setBody();
                // Clearing the flag stops the release from repeating, and the timer stays at or
                // above the delay, so the display stays hidden.
                m_StartTriggered = false;
            }
        }
    }

    public override void Reset()
    {
        if(m_Anim != null && !string.IsNullOrEmpty(m_TriggerName))
        {
            m_Anim.ResetTrigger(m_TriggerName);
        }

        m_Timer = 0;
        m_StartTriggered = false;
        m_HeldObject.Freeze();
        base.Reset();
    }
}
