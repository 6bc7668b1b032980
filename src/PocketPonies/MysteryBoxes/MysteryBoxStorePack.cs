using UnityEngine;

namespace PocketPonies.MysteryBoxes
{
    /// <summary>
    /// A mystery box pack of the store tab.
    /// </summary>
    public class MysteryBoxStorePack : MonoBehaviour
    {
        /// <summary>
        /// Whether the store shows its mystery box packs at a discount; the store tab's packs set it as they load their prices.
        /// </summary>
        public static bool AreOnSale { get; set; }
    }
}
