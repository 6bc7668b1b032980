namespace PocketPonies.Overworld
{
    /// <summary>
    /// A hidden item of a location; navigation icons never point at one.
    /// </summary>
    public class HiddenItemEntity : EntityBase
    {
    }
}
