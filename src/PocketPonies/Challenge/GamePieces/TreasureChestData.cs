namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Data of a treasure chest: a damageable piece that opens on a pickup when it dies.
    /// </summary>
    [System.Serializable]
    public class TreasureChestData : DamageableData
    {
    }
}
