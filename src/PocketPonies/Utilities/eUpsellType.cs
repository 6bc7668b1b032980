namespace PocketPonies.Utilities
{
    /// <summary>
    /// The upsell offers: the pony upsell's (UpsellUtilities.UpsellType holds one of these names as a string)
    /// and how a call for backup prices a pony (its configuration values name one of these).
    /// </summary>
    public class eUpsellType : TypeSafeEnum
    {
        public static readonly eUpsellType BUY_NOW = new eUpsellType();
        public static readonly eUpsellType DISCOUNT = new eUpsellType();
        public static readonly eUpsellType DISCOUNT_25 = new eUpsellType();
        public static readonly eUpsellType DISCOUNT_50 = new eUpsellType();
        public static readonly eUpsellType DISCOUNT_75 = new eUpsellType();

        /// <summary>
        /// Call for backup: free, an ad only, gems, the first pony of a kind an ad and the rest gems, or off.
        /// </summary>
        public static readonly eUpsellType FREE = new eUpsellType();
        public static readonly eUpsellType AD_ONLY = new eUpsellType();
        public static readonly eUpsellType GEMS = new eUpsellType();
        public static readonly eUpsellType MIXED = new eUpsellType();
        public static readonly eUpsellType DISABLED = new eUpsellType();
        public static readonly eUpsellType NONE = new eUpsellType();

        public static implicit operator eUpsellType(string value)
        {
            return CastedImplicitOperator<eUpsellType>(value);
        }

        public static implicit operator string(eUpsellType typeSafeEnum)
        {
            return typeSafeEnum.Value;
        }
    }
}
