namespace PocketPonies.Challenge
{
    /// <summary>
    /// A piece that only blocks: a board holding nothing else is cleared.
    /// </summary>
    public interface IWall
    {
    }
}
