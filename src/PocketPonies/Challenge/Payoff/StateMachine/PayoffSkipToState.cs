namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// A skip: the timeline jumps to its end, its events showing their end, and the rewards are given at
    /// once.
    /// </summary>
    public class PayoffSkipToState : PayoffState
    {
        protected override ePayoffStateId Id { get { return ePayoffStateId.SKIP_TO_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();

            float endTime = (float)m_PayoffContext.MainTimeline.duration;
            m_PayoffContext.MainTimeline.time = endTime;
            m_PayoffContext.MainTimeline.Evaluate();
            for (int i = 0; i < m_PayoffContext.TimelineEvents.Count; i++)
            {
                m_PayoffContext.TimelineEvents[i].OnTimelineUpdated(endTime);
            }

            GoTo(ePayoffStateId.REWARDS_STATE);
        }
    }
}
