/*
 * Non-generic pickup that uses PickupData as its data type.
 */
namespace PocketPonies.Challenge.GamePieces
{
    public class Pickup : Pickup<PickupData>
    {
    }
}
