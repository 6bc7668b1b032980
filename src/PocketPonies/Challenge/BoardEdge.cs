using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A side of the board shots meet: they bounce off it, or, on the kill zone behind the ponies, are
    /// killed.
    /// </summary>
    public class BoardEdge : MonoBehaviour, ICollisionListener
    {
        [SerializeField]
        private bool m_KillsProjectiles = false;

        public bool HandleCollision(IProjectile projectile, Vector2 hit)
        {
            if (m_KillsProjectiles)
            {
                projectile.Kill(this);
                return false;
            }

            projectile.Bounce();
            return true;
        }
    }
}
