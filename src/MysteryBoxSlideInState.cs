/*
 * Plays a slide-in timeline and marks itself done when the timeline reaches its end.
 * InitializeTimeline must run before OnBegin. It either flags the state to be skipped, so OnBegin
 * ends it at once, or it evaluates and pauses the director so the first pose is shown while
 * waiting.
 */
using UnityEngine;
using UnityEngine.Playables;
using PocketPonies;

public class MysteryBoxSlideInState : MysterBoxRevealState
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    [SerializeField, Header("Panel")]
    private PlayableDirector m_Director;

    private bool m_SkipState;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    public override void OnBegin()
    {
        base.OnBegin();

        if(m_SkipState)
        { // If we're skipping this, end our state
            m_IsDone = true;
        }
        else
        {
            // Rewinds to the director's initial time so each entry plays the whole timeline.
            m_Director.time = m_Director.initialTime;
            m_Director.Play();
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Completion is polled every update by comparing time with duration, rather than taken
        // from a director event.
        if(m_Director.time >= m_Director.duration)
        {
            m_IsDone = true;
        }
    }

    // ---------------------------------------------------
    // Public Methods
    // ---------------------------------------------------

    public void InitializeTimeline(bool skipState)
    {
        m_SkipState = skipState;

        if(!skipState)
        {
            m_Director.Evaluate();
            m_Director.Pause();
        }
    }
}
