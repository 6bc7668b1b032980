namespace PocketPonies.Challenge.StateMachine
{
    /// <summary>
    /// The flow context of a challenge screen; the board's own turns run in its TurnContext.
    /// </summary>
    public class ChallengeContext : FlowContext
    {
    }
}
