/*
 * Plays the payoff's main timeline on from its current time with the context marked as playing,
 * moves it on through the context each frame, and goes to the rewards once its time reaches its
 * duration.
 */
namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// The payoff's timeline plays (from where it stands) to its end, then the rewards come.
    /// </summary>
    public class PayoffMainTimelineState : PayoffState
    {
        protected override ePayoffStateId Id { get { return ePayoffStateId.MAIN_TIMELINE_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            m_PayoffContext.IsPlaying = true;
            m_PayoffContext.MainTimeline.Play();
        }

        public override void UpdateState()
        {
            m_PayoffContext.UpdateMainTimeline();
            if (m_PayoffContext.MainTimeline.time >= m_PayoffContext.MainTimeline.duration)
            {
                GoTo(ePayoffStateId.REWARDS_STATE);
            }
        }

        public override void OnEnd()
        {
            // The flag is cleared on any exit from this state, not only when the timeline reaches
            // its end.
            m_PayoffContext.IsPlaying = false;
            base.OnEnd();
        }
    }
}
