namespace PocketPonies.Utilities
{
    /// <summary>
    /// The pony upsell offers; UpsellUtilities.UpsellType holds one of these names as a string.
    /// </summary>
    public enum eUpsellType
    {
        BUY_NOW,
        DISCOUNT,
        DISCOUNT_25,
        DISCOUNT_50,
        DISCOUNT_75
    }
}
