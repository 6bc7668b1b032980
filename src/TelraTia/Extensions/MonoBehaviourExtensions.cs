using System.Collections;
using UnityEngine;

namespace TelraTia.Extensions
{
    /// <summary>
    /// Coroutines that their starter can stop.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour owner, IEnumerator routine)
        {
            return new StoppableCoroutine(owner, routine);
        }
    }
}
