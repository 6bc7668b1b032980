namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A game piece that takes damage, with the damage data of its level.
    /// </summary>
    public interface IDamageable
    {
        DamageableProgressionData DamageableData { get; }
    }
}
