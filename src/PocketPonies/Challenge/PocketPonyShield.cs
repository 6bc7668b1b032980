using System.Collections.Generic;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A shield that takes a number of hits for the ponies it protects (one shield may cover several):
    /// each hit or deflected freeze uses one, and it is destroyed when none are left.
    /// </summary>
    public class PocketPonyShield
    {
        private int m_HitsLeft;

        public PocketPonyShield(int nbHits)
        {
            m_HitsLeft = nbHits;
        }

        public bool IsDestroyed { get { return m_HitsLeft <= 0; } }

        /// <summary>
        /// Takes a hit meant for the pony at the target position: true while the shield held.
        /// </summary>
        public bool TakeHit(PonyController pony, IList<UnityEngine.Vector2Int> target)
        {
            return UseHit();
        }

        /// <summary>
        /// Turns away a freeze meant for the pony at the target position: true while the shield held.
        /// </summary>
        public bool Deflect(PonyController pony, IList<UnityEngine.Vector2Int> target)
        {
            return UseHit();
        }

        private bool UseHit()
        {
            if (IsDestroyed)
            {
                return false;
            }

            --m_HitsLeft;
            return true;
        }
    }
}
