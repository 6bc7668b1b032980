using UnityEngine;
using TelraTia.AssetDownloader;

namespace TelraTia.AssetDownloader.Extensions
{
	public static class AssetBundleExtensions
	{
		/// <summary>
		/// Returns null when the prefab is missing or has no TorriDex component.
		/// </summary>
		public static TorriDex LoadAtlasData(this AssetBundle bundle, string name)
		{
			TorriDex atlasData = null;
			var prefab = bundle.LoadPrefab(name);
			if(prefab != null)
			{
				atlasData = prefab.GetComponent<TorriDex>();
			}
			return atlasData;
		}

		public static GameObject LoadPrefab(this AssetBundle bundle, string name)
		{
			return bundle.LoadAsset<GameObject>(name);
		}
	}
}
