namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// The payoff screen's states: its timeline playing, a skip to the timeline's end, the team's XP and
    /// the currencies paid, and the end waiting for Next.
    /// </summary>
    public class ePayoffStateId : TypeSafeEnum
    {
        public static readonly ePayoffStateId MAIN_TIMELINE_STATE = new ePayoffStateId();
        public static readonly ePayoffStateId SKIP_TO_STATE = new ePayoffStateId();
        public static readonly ePayoffStateId REWARDS_STATE = new ePayoffStateId();
        public static readonly ePayoffStateId END_STATE = new ePayoffStateId();

        public static implicit operator ePayoffStateId(string value)
        {
            return CastedImplicitOperator<ePayoffStateId>(value);
        }

        public static implicit operator string(ePayoffStateId typeSafeEnum)
        {
            return typeSafeEnum.Value;
        }
    }
}
