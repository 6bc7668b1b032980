using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// One pony place of a challenge: the pony chosen for it first, then each pony swapped in for it,
    /// in order. An empty slot holds no pony.
    /// </summary>
    [System.Serializable]
    public class PonySlot
    {
        [SerializeField]
        private List<string> m_PonyIds = new List<string>();

        public PonySlot()
        {
        }

        public PonySlot(string ponyId)
        {
            m_PonyIds.Add(ponyId);
        }

        public List<string> PonyIds { get { return m_PonyIds; } }

        /// <summary>
        /// The pony chosen before the challenge began; NONE for an empty slot.
        /// </summary>
        public string OriginalPony
        {
            get { return m_PonyIds.Count > 0 ? m_PonyIds[0] : (string)ePocketPonyId.NONE; }
        }

        public void SwapPony(ePocketPonyId ponyId)
        {
            m_PonyIds.Add(ponyId);
        }
    }
}
