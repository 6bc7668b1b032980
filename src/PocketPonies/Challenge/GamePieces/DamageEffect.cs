using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// What a piece shows when it is hit: a burst of its particles, a bigger one for the fatal hit.
    /// </summary>
    public class DamageEffect : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem m_Particles = null;
        [SerializeField]
        private int m_NumParticles = 5;

        public void OnHit(bool isFatal)
        {
            if (m_Particles != null)
            {
                m_Particles.Emit(isFatal ? m_NumParticles * 2 : m_NumParticles);
            }
        }
    }
}
