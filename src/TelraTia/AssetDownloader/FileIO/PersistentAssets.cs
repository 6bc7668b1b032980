using UnityEngine;

namespace TelraTia.AssetDownloader.FileIO
{
	/// <summary>
	/// Downloaded assets: the configured content folder under the persistent data path.
	/// </summary>
	public class PersistentAssets : AssetDirectory
	{
		protected override string PathDirectory
		{
			get { return System.IO.Path.Combine(Application.persistentDataPath, AssetDownloaderConfiguration.Instance.ContentDirectory); }
		}
	}
}
