namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// A state of the challenge's TurnContext, under the context's object; it goes on to the state it
    /// names when done.
    /// </summary>
    public abstract class TurnState : State
    {
        protected TurnContext m_TurnContext;
        protected string m_NextStateId;

        protected abstract eTurnStateId Id { get; }

        protected virtual void Awake()
        {
            StateId = Id;
        }

        public override void AssignContext(Context context)
        {
            m_TurnContext = (TurnContext)context;
            StateId = Id;
        }

        public override string GetNextStateId()
        {
            return m_NextStateId;
        }

        /// <summary>
        /// The state is done: the context goes on to that state.
        /// </summary>
        protected void GoTo(eTurnStateId nextStateId)
        {
            m_NextStateId = nextStateId;
            m_IsDone = true;
        }
    }
}
