/*
 * Asset directory rooted at Unity's streaming assets path, where existence checks and reads go
 * through AndroidFileHelper and receive the relative path as given.
 */
using UnityEngine;

namespace TelraTia.AssetDownloader.FileIO
{
	public class StreamingAssets : AssetDirectory
	{
		protected override string PathDirectory
		{
			get { return Application.streamingAssetsPath; }
		}

		protected override bool FileExists(string relativePath)
		{
			return AndroidFileHelper.Exists(relativePath);
		}

		protected override byte[] FileReadAllBytes(string relativePath)
		{
			return AndroidFileHelper.ReadAllBytes(relativePath);
		}

		protected override string FileReadAllText(string relativePath)
		{
			return AndroidFileHelper.ReadAllText(relativePath);
		}
	}
}
