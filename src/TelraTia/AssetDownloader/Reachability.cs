using UnityEngine;

namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// Whether the device has a network to download over.
	/// </summary>
	public static class Reachability
	{
		public static bool IsInternetReachable
		{
			get { return Application.internetReachability != NetworkReachability.NotReachable; }
		}
	}
}
