using UnityEngine;

namespace TelraTia.AssetDownloader.AssetBundles
{
	/// <summary>
	/// A bundle held by AssetBundleCollection under its relative path.
	/// </summary>
	public class LoadedBundle
	{
		public LoadedBundle(string relativePath, AssetBundle bundle)
		{
			RelativePath = relativePath;
			Bundle = bundle;
		}

		public string RelativePath { get; private set; }

		public AssetBundle Bundle { get; private set; }
	}
}
