namespace PocketPonies.Challenge
{
    /// <summary>
    /// Shakes a game piece while it attacks.
    /// </summary>
    public class ShakeEffect : EffectBase
    {
    }
}
