namespace PocketPonies.Challenge
{
    /// <summary>
    /// Shows a game piece stunned while the board is frozen.
    /// </summary>
    public class StunEffect : EffectBase
    {
    }
}
