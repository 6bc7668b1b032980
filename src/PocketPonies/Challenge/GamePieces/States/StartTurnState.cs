namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// The start of a challenge: the first wave comes in.
    /// </summary>
    public class StartTurnState : TurnState
    {
        protected override eTurnStateId Id { get { return eTurnStateId.START_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            GoTo(eTurnStateId.SPAWN_STATE);
        }
    }
}
