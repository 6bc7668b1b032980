namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// A state of the challenge's TurnContext, under the context's object.
    /// </summary>
    public abstract class TurnState : State
    {
        protected TurnContext m_TurnContext;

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
    }
}
