namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// The challenge is over: the turn clock stops.
    /// </summary>
    public class EndTurnState : TurnState
    {
        protected override eTurnStateId Id { get { return eTurnStateId.END_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            if (m_TurnContext.GameBoard.BoardTimer != null)
            {
                m_TurnContext.GameBoard.BoardTimer.StopTimer();
            }
        }
    }
}
