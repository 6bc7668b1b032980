namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// A state of the payoff screen's PayoffContext, under the context's object.
    /// </summary>
    public abstract class PayoffState : FlowState
    {
        protected PayoffContext m_PayoffContext;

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
    }
}
