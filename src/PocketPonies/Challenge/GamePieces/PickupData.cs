namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Data of a pickup piece (bits, gems, boosts, XP orbs, mystery boxes); the currency it gives is
    /// set on the piece when it is spawned.
    /// </summary>
    [System.Serializable]
    public class PickupData : GamePieceData
    {
    }
}
