using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A visual effect component on a game piece or pony, switched on and off through game events
    /// by its type.
    /// </summary>
    public abstract class EffectBase : MonoBehaviour
    {
    }
}
