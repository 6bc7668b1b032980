/*
 * AssetDownloader.Download starts ProcessRequest as a coroutine and stores the handle in Routine;
 * AbortAllRequests calls AbortRequest only on unfinished requests.
 */
using System;
using System.Collections;
using TelraTia.AssetDownloader.Requests;
using UnityEngine;

namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// What the downloader and bulk requests need of a request.
	/// </summary>
	public interface IAssetRequest
	{
		eFailReason FailReason { get; set; }
		bool IsChild { get; set; }
		Coroutine Routine { get; set; }
		bool IsComplete { get; }
		bool Failed { get; }
		string RelativePath { get; }

		event Action<AssetDownloadRequest> OnProgressUpdated;
		event Action<AssetDownloadRequest> OnFailed;

		IEnumerator ProcessRequest();
		/// <summary>
		/// When this returns true and deleteFiles is set, AbortAllRequests deletes the request's
		/// partial file under Temp.
		/// </summary>
		bool AbortRequest(AssetDownloader owner);
		AssetDownloadRequest StartDownload();
	}
}
