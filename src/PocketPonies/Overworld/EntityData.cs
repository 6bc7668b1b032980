using System;
using System.Collections;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The data of one entity of a location; its lifetime says when the entity is there.
    /// </summary>
    [Serializable]
    public abstract class EntityData
    {
        private const string KEY_LIFETIME = "Lifetime";

        public enum eEntityLifetime
        {
            ALL,
            FTUX,
            DISCORD
        }

        [SerializeField]
        private eEntityLifetime m_Lifetime = eEntityLifetime.ALL;

        protected EntityData()
        {
        }

        /// <summary>
        /// Reads the lifetime by name; without one the entity is there at all times.
        /// </summary>
        protected EntityData(Hashtable table)
        {
            string lifetime = null;
            if (table.TryGetValue(KEY_LIFETIME, ref lifetime))
            {
                m_Lifetime = (eEntityLifetime)Enum.Parse(typeof(eEntityLifetime), lifetime);
            }
        }

        public eEntityLifetime Lifetime { get { return m_Lifetime; } }
    }
}
