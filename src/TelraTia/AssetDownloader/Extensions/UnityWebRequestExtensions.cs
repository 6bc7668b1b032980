/*
 * Adds a HasError check to UnityWebRequest that reports network errors only, not HTTP error
 * statuses.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace TelraTia.AssetDownloader.Extensions
{
	public static class UnityWebRequestExtensions
	{
		public static bool HasError(this UnityWebRequest request)
		{
			return request.isNetworkError;
		}
	}
}
