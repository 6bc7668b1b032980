namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A game piece that takes damage through its health bar (one without a bar takes none), with the
    /// damage data of its level.
    /// </summary>
    public interface IDamageable
    {
        DamageableProgressionData DamageableData { get; }
        int CurrentHealth { get; }
        bool IsDead { get; }
        /// <summary>
        /// Whether the hit that killed it came from a pony's shot.
        /// </summary>
        bool WasRemovedByProjectile { get; }

        void AssignHealthBar(HealthBar healthBar);
        /// <summary>
        /// Damage that reaches the piece whatever hits it would otherwise meet (specials, bombs, poison).
        /// </summary>
        void TakeDirectDamage(eElementId elementId, ePocketPonyRarity rarity, int damage);
        /// <summary>
        /// Heals up to its full health, or past it with overHeal: true when it gained health.
        /// </summary>
        bool Heal(int amount, bool overHeal);
    }
}
