using System;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A hidden item of a location.
    /// </summary>
    [Serializable]
    public class HiddenItemEntityData : EntityData
    {
    }
}
