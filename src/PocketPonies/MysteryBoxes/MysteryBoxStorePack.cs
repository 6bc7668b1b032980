namespace PocketPonies.MysteryBoxes
{
    /// <summary>
    /// A mystery box pack of the store tab; the mystery box section holds these.
    /// </summary>
    public abstract class MysteryBoxStorePack : SaddleBagStorePack
    {
        /// <summary>
        /// Whether the store shows its mystery box packs at a discount; the store tab's packs set it as they load their prices.
        /// </summary>
        public static bool AreOnSale { get; set; }

        protected override string ConfigurationId { get { return "MysteryBoxPacks"; } }

        protected override void Start()
        {
            base.Start();
            AreOnSale = IsDiscountActive;
        }
    }
}
