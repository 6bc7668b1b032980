/*
 * Keeps the bundle location in PlayerPrefs under "BundleLocation". It reads 0 when unset and saves
 * on every write.
 */
using UnityEngine;

namespace TelraTia.AssetDownloader.Settings
{
	public static class AssetDownloaderPlayerSettings {

		public static eBundleLocation BundleLocation
		{
			get 
			{
				return (eBundleLocation)UnityEngine.PlayerPrefs.GetInt("BundleLocation", 0);
			}

			set
			{
				PlayerPrefs.SetInt("BundleLocation", (int)value);
				PlayerPrefs.Save();
			}
		}


	}
}
