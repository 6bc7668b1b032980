namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// The end of the payoff: the Next button shows and the screen waits for it (the context handles it).
    /// </summary>
    public class PayoffEndState : PayoffState
    {
        protected override ePayoffStateId Id { get { return ePayoffStateId.END_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            m_PayoffContext.ShowButtons();
        }
    }
}
