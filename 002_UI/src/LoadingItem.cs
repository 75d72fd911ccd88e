/*
 * Loading screen piece that plays optional in and out animations. Hide starts the out animation,
 * and Update polls until it ends. Only then is the object switched off and LoadingManager told to
 * clear this screen by m_ScreenName. Without an out animation, Hide does both at once. Update only
 * runs while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;


public class LoadingItem : MonoBehaviour 
{
    [SerializeField]
    UI.UIBaseAnimationHandler m_InAnim;

    [SerializeField]
    UI.UIBaseAnimationHandler m_OutAnim;

	[SerializeField]
	Image m_LoadFill;

    public string m_ScreenName;
    bool m_ClosePlaying;
    bool m_OpenPlaying;

    public void Update()
    {
        if(m_OutAnim != null)
        {
            // The close finishes only after the whole animation tree has stopped, so clearing the
            // load screen waits for the out animation.
            if ((m_ClosePlaying) && (!m_OutAnim.IsTreePlaying()))
            {
                m_ClosePlaying = false;
                gameObject.SetActive(false);
                LoadingManager.Instance.ClearCurrentLoadScreen(m_ScreenName);
            }
        }  

        if(m_InAnim != null)
        {
            // Only clears the flag that PlayingOpen reports. Nothing else waits on it here.
            if (m_OpenPlaying && (!m_InAnim.IsTreePlaying()))
            {
                m_OpenPlaying = false;
            }
        }
    }

	public void SetLoadPercent(float Perc)
	{
		if(m_LoadFill != null)
		{
			m_LoadFill.fillAmount = Perc;
		}
    }

    public void Show()
    {
        // A close still pending from an earlier Hide must not turn the screen off again.
        m_ClosePlaying = false;
        if(m_InAnim != null)
        {
            m_OpenPlaying = true;
            m_InAnim.PlayAnimation(true);
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Hide on an inactive object does nothing, so LoadingManager is not told to clear a screen
        // that is not showing.
        if(gameObject.activeSelf)
        {
            if(m_OutAnim == null)
            {
                gameObject.SetActive(false);
                LoadingManager.Instance.ClearCurrentLoadScreen(m_ScreenName);
            }
            else
            {
                m_OutAnim.PlayAnimation(true);
                m_ClosePlaying = true;
            }
        }
    }

    /// <summary>
    /// Switches off without the out animation and without notifying LoadingManager.
    /// </summary>
    public void TurnOff()
    {
        gameObject.SetActive(false);
    }

    public bool PlayingOpen()
    {
        return m_OpenPlaying;
    }
}
