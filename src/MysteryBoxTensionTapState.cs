/*
 * Tap state that also loops an animation on the context's animator while it waits for the tap. If
 * the named animation exists, it turns the animator root on and plays the animation looped at
 * m_Speed. On end, the root is turned off only when m_HideOnDone is set.
 */
using System.Collections;
using UnityEngine;

using TelraTia.CyteTec;

public class MysteryBoxTensionTapState : MysteryBoxTapState
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    [SerializeField, Header("Animaton")]
    private float m_Speed;

    [SerializeField]
    private string m_AnimationName;

    [SerializeField]
    private bool m_HideOnDone;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    public override void OnBegin()
    {
        base.OnBegin();

        // A missing animation name only skips playback; the tap handling from the base still runs.
        if(m_MysterBoxRevealContext.Animator.HasAnimation(m_AnimationName))
        {
            Hashtable t_PlayParams = new Hashtable();
            t_PlayParams.Add(PelviMex.eAnimationParameters.WRAP_MODE, WrapMode.Loop);
            t_PlayParams.Add(PelviMex.eAnimationParameters.SPEED, m_Speed);

            m_MysterBoxRevealContext.Animator.ToggleRoot(true);
            m_MysterBoxRevealContext.Animator.Play(m_AnimationName, t_PlayParams);
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        if(m_HideOnDone)
        {
            m_MysterBoxRevealContext.Animator.ToggleRoot(false);
        }
    }
}
