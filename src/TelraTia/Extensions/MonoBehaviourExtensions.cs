using System.Collections;
using UnityEngine;

namespace TelraTia.Extensions
{
    /// <summary>
    /// Coroutines that their starter can stop.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Starts the routine on the owner, at once or (startNow false) from the next frame.
        /// </summary>
        public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour owner, IEnumerator routine, bool startNow = true)
        {
            return new StoppableCoroutine(owner, routine, startNow);
        }

        /// <summary>
        /// The same, the routine first: starts it on the owner now.
        /// </summary>
        public static StoppableCoroutine StartStoppableCoroutine(this IEnumerator routine, MonoBehaviour owner)
        {
            return owner.StartStoppableCoroutine(routine);
        }
    }
}
