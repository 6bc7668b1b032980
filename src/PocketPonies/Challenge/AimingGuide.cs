using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The guide line a pony aims along; the aim hint follows its position and angle.
    /// </summary>
    public class AimingGuide : MonoBehaviour
    {
    }
}
