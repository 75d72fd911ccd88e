/*
 * Animator state behaviour that plays a sound by id on state entry when startTime is 0, or each
 * time the looping normalized time crosses startTime. It can fade the sound out when the state
 * exits.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
public class PlaySoundBehaviour : StateMachineBehaviour
{
    public string soundId;
    public float startTime;
    public bool stopOnStateExit;

    private float m_lastTime = 0.0f;
    private PlaySoundResult sound;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (startTime == 0f)
        {
            sound = AudioManager.Instance.PlaySound(soundId);
        }
        
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Modulo 1 gives the position within the current loop, so the sound fires once per loop.
        // With startTime 0.5, moving from 0.45 to 0.52 fires it.
        if (stateInfo.normalizedTime % 1f >= startTime && m_lastTime < startTime)
        {
            sound = AudioManager.Instance.PlaySound(soundId);
        }
        m_lastTime = stateInfo.normalizedTime % 1f;
    }


    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (sound != null && stopOnStateExit && sound.ActingVariation != null && sound.ActingVariation.IsPlaying)
        {
            sound.ActingVariation.FadeOutNow();
        }
    }
}
