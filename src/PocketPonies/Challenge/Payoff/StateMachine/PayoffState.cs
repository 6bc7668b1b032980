namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// A state of the payoff screen's PayoffContext, under the context's object; it goes on to the state it
    /// names when done.
    /// </summary>
    public abstract class PayoffState : FlowState
    {
        protected PayoffContext m_PayoffContext;
        private string m_NextStateId;

        protected abstract ePayoffStateId Id { get; }

        protected virtual void Awake()
        {
            StateId = Id;
        }

        public override void AssignContext(Context context)
        {
            m_PayoffContext = (PayoffContext)context;
            StateId = Id;
        }

        public override string GetNextStateId()
        {
            return m_NextStateId;
        }

        protected void GoTo(ePayoffStateId nextStateId)
        {
            m_NextStateId = nextStateId;
            m_IsDone = true;
        }
    }
}
