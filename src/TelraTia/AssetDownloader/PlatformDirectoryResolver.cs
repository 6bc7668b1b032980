/*
 * Maps a Unity runtime platform to the folder name its bundles use, folding editor and player into
 * one name for OSX and for Windows.
 */
using UnityEngine;

namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// The folder under Bundles/ that holds a platform's bundles.
	/// </summary>
	public static class PlatformDirectoryResolver
	{
		public static string GetPlatformName(RuntimePlatform platform)
		{
			switch (platform)
			{
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
					return "OSX";
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.WindowsPlayer:
					return "Windows";
				default:
					// Any other platform uses its enum name.
					return platform.ToString();
			}
		}
	}
}
