using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A pony's shot as the things it hits see it: its element, the shooter's rarity, its damage and
    /// position; it can be told it bounced, or be killed.
    /// </summary>
    public interface IProjectile
    {
        eElementId ElementId { get; }
        ePocketPonyRarity Rarity { get; }
        int Damage { get; }
        Vector2 Position { get; }

        void Bounce();
        void Kill(Object killer);
    }
}
