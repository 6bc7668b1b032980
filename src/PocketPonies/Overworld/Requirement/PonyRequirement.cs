namespace PocketPonies.Overworld.Requirement
{
    /// <summary>
    /// A condition a pony must meet to take a mission's slot.
    /// </summary>
    public abstract class PonyRequirement
    {
    }
}
