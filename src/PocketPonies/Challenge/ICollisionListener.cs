using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// What a shot hits: it handles the hit and answers whether the shot bounces off it.
    /// </summary>
    public interface ICollisionListener
    {
        bool HandleCollision(IProjectile projectile, Vector2 hit);
    }
}
