using System.Collections.Generic;
using System.Linq;
using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Manifest;
using UnityEngine;

namespace TelraTia.AssetDownloader.AssetBundles
{
	/// <summary>
	/// The asset bundles loaded so far, by relative path; a bundle is loaded from disk once.
	/// </summary>
	public static class AssetBundleCollection
	{
		private static readonly Dictionary<string, LoadedBundle> m_LoadedBundles = new Dictionary<string, LoadedBundle>();

		/// <summary>
		/// The bundles the local manifest lists as on disk.
		/// </summary>
		public static IList<string> DownloadedBundles
		{
			get { return ManifestManager.LocalManifest.Where(path => AssetLocator.IsBundle(path) && ManifestManager.LocalManifest[path].Exists).ToList(); }
		}

		public static void Add(string relativePath, AssetBundle bundle)
		{
			if (bundle != null)
			{
				m_LoadedBundles[relativePath] = new LoadedBundle(relativePath, bundle);
			}
		}

		public static LoadedBundle GetLoadedBundle(string relativePath)
		{
			LoadedBundle loadedBundle;
			m_LoadedBundles.TryGetValue(relativePath, out loadedBundle);
			return loadedBundle;
		}

		/// <summary>
		/// The bundle already loaded for the path, else the one loaded from its local copy; null
		/// when there is none.
		/// </summary>
		public static AssetBundle Load(string relativePath)
		{
			LoadedBundle loadedBundle = GetLoadedBundle(relativePath);
			if (loadedBundle == null)
			{
				Add(relativePath, AssetBundle.LoadFromFile(Files.GetLocalPath(relativePath)));
				loadedBundle = GetLoadedBundle(relativePath);
			}
			return loadedBundle != null ? loadedBundle.Bundle : null;
		}

		public static void Unload(string relativePath, bool unloadAllLoadedObjects)
		{
			LoadedBundle loadedBundle = GetLoadedBundle(relativePath);
			if (loadedBundle != null)
			{
				loadedBundle.Bundle.Unload(unloadAllLoadedObjects);
				m_LoadedBundles.Remove(relativePath);
			}
		}
	}
}
