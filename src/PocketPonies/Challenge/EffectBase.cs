using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A visual effect on a game piece or pony, on its own object below it, switched on and off through
    /// game events by its type (and its Id, when one is asked for). Effects waiting for their turn are kept
    /// switched off.
    /// </summary>
    public abstract class EffectBase : MonoBehaviour
    {
        [SerializeField]
        private string m_Id = string.Empty;

        public string Id { get { return m_Id; } }

        /// <summary>
        /// Switches the effect on or off, with the parameters of the event that did it (may be null).
        /// </summary>
        public virtual void IsEnabled(bool isEnabled, Dictionary<string, object> parameters)
        {
            gameObject.SetActive(isEnabled);
        }
    }
}
