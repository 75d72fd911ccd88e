/*
 * Plays optional open and close animations through serialized handlers, then polls each frame in
 * Update until a handler's animation tree stops and runs the stored callback; with no handler
 * assigned, the callback runs at once.
 */
using System;
using UnityEngine;
using UI;

public class MenuAnimation : MonoBehaviour
{
	[SerializeField] private UIBaseAnimationHandler m_OpenAnim;
	[SerializeField] private UIBaseAnimationHandler m_CloseAnim;

	private bool m_OpenTriggered = false;
	private bool m_CloseTriggered = false;

	private Action m_OpenComplete;
	private Action m_CloseComplete;

	public void PlayOpen(Action openCompleteAction)
	{
		if (m_OpenAnim != null)
		{
			// The flag makes Update start polling this handler, and stays set until the tree stops
			// playing.
			m_OpenTriggered = true;
			m_OpenComplete = openCompleteAction;
			m_OpenAnim.PlayAnimation(true);
		}
		else
		{
			if (openCompleteAction != null)
			{
				openCompleteAction();
			}
		}
	}
	
	public void PlayClose(Action closeCompleteAction)
	{
		if (m_CloseAnim != null)
		{
			m_CloseTriggered = true;
			m_CloseComplete = closeCompleteAction;
			m_CloseAnim.PlayAnimation(true);
		}
		else
		{
			if (closeCompleteAction != null)
			{
				closeCompleteAction();
			}
		}
	}

	private void Update()
	{
		if (m_OpenTriggered)
		{
			if (!m_OpenAnim.IsTreePlaying())
			{
				m_OpenTriggered = false;
				if (m_OpenComplete != null)
				{
					m_OpenComplete();
				}
			}
		}

		// This condition governs the following if statement, so close completion is polled only
		// while a close callback is stored.
		if (m_CloseComplete != null)

		if (m_CloseTriggered)
		{
			if (!m_CloseAnim.IsTreePlaying())
			{
				m_CloseTriggered = false;
				m_CloseComplete();
			}
		}
	}
}
