using UnityEngine;

/// <summary>
/// A boost pack of the store tab.
/// </summary>
public class BoostStorePack : MonoBehaviour
{
    /// <summary>
    /// Whether the store shows its boost packs at a discount; the store tab's packs set it as they load their prices.
    /// </summary>
    public static bool AreOnSale { get; set; }
}
