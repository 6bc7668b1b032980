using UnityEngine;

/// <summary>
/// Finds assets in the asset bundles that are loaded.
/// </summary>
public class AssetBundleManager : SingletonComponent<AssetBundleManager>
{
    /// <summary>
    /// The first loaded bundle holding an asset of this name gives it; null when none does.
    /// </summary>
    public T GetAssetFromBundle<T>(string assetName) where T : Object
    {
        foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles())
        {
            if (bundle.Contains(assetName))
            {
                return bundle.LoadAsset<T>(assetName);
            }
        }
        return null;
    }
}
