using UnityEngine;

/// <summary>
/// A bit pack of the store tab.
/// </summary>
public class BitStorePack : MonoBehaviour
{
    /// <summary>
    /// Whether the store shows its bit packs at a discount; the store tab's packs set it as they load their prices.
    /// </summary>
    public static bool AreOnSale { get; set; }
}
