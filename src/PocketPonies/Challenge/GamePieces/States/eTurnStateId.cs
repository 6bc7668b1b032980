namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// The turn states of a challenge: the start, the waves spawning and moving down, the player's turn,
    /// and the end.
    /// </summary>
    public class eTurnStateId : TypeSafeEnum
    {
        public static readonly eTurnStateId START_STATE = new eTurnStateId();
        public static readonly eTurnStateId SPAWN_STATE = new eTurnStateId();
        public static readonly eTurnStateId PLAYER_TURN_STATE = new eTurnStateId();
        public static readonly eTurnStateId END_STATE = new eTurnStateId();

        public static implicit operator eTurnStateId(string value)
        {
            return CastedImplicitOperator<eTurnStateId>(value);
        }

        public static implicit operator string(eTurnStateId typeSafeEnum)
        {
            return typeSafeEnum.Value;
        }
    }
}
