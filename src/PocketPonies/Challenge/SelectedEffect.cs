namespace PocketPonies.Challenge
{
    /// <summary>
    /// Highlights the game pieces while a pony is selected to shoot at them.
    /// </summary>
    public class SelectedEffect : EffectBase
    {
    }
}
