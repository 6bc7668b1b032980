using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// An entity placed in a location (challenge, door, hidden item): the prefab instance that
    /// OverworldUtilities.CreateEntity makes from a template for each entity data.
    /// </summary>
    public class EntityBase : MonoBehaviour
    {
    }
}
