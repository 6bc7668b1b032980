using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Requests;

namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// Runs download requests as coroutines and keeps them by relative path (bulk requests by tag)
	/// until they complete, so a request for a path being fetched is shared.
	/// </summary>
	public class AssetDownloader : SingletonComponent<AssetDownloader>
	{
		#region Fields

		private readonly Dictionary<string, AssetDownloadRequest> m_Requests = new Dictionary<string, AssetDownloadRequest>();
		private readonly Dictionary<string, BulkRequest> m_BulkRequests = new Dictionary<string, BulkRequest>();

		#endregion

		#region Public Methods

		public void Download(AssetDownloadRequest request)
		{
			var bulkRequest = request as BulkRequest;
			if (bulkRequest != null)
			{
				m_BulkRequests[bulkRequest.Tag] = bulkRequest;
			}
			else
			{
				m_Requests[request.RelativePath] = request;
			}

			IAssetRequest assetRequest = request;
			assetRequest.Routine = StartCoroutine(assetRequest.ProcessRequest());
		}

		/// <summary>
		/// Lets a completed request go, so its path's state is answered from the disk and a new
		/// request fetches it again.
		/// </summary>
		public void OnRequestCompleted(AssetDownloadRequest request)
		{
			// Only the request kept for the path (or tag) goes; a newer one asked for since stays.
			var bulkRequest = request as BulkRequest;
			if (bulkRequest != null)
			{
				if (ReferenceEquals(GetBulkDownloadRequest(bulkRequest.Tag), request))
				{
					m_BulkRequests.Remove(bulkRequest.Tag);
				}
			}
			else if (ReferenceEquals(GetRequest(request.RelativePath), request))
			{
				m_Requests.Remove(request.RelativePath);
			}
		}

		public IAssetRequest GetRequest(string relativePath)
		{
			AssetDownloadRequest request;
			m_Requests.TryGetValue(relativePath, out request);
			return request;
		}

		/// <summary>
		/// DOWNLOADING while a path's request runs, QUEUED before it starts (CACHED for a kept request
		/// that has completed); with no request, CACHED for a path on disk, else NOT_STARTED.
		/// </summary>
		public AssetDownloadRequest.eState GetRequestState(string relativePath)
		{
			AssetDownloadRequest request;
			if (m_Requests.TryGetValue(relativePath, out request))
			{
				if (request.IsDownloading)
				{
					return AssetDownloadRequest.eState.DOWNLOADING;
				}
				return request.IsComplete ? AssetDownloadRequest.eState.CACHED : AssetDownloadRequest.eState.QUEUED;
			}
			return Files.Exists(relativePath) ? AssetDownloadRequest.eState.CACHED : AssetDownloadRequest.eState.NOT_STARTED;
		}

		public BulkRequest GetBulkDownloadRequest(string tag)
		{
			BulkRequest request;
			m_BulkRequests.TryGetValue(tag, out request);
			return request;
		}

		public void RequestServerHash(AssetDownloadRequest request, Action<string> callback)
		{
			StartCoroutine(RequestServerHashCoroutine(request, callback));
		}

		public IEnumerator RequestServerHashCoroutine(AssetDownloadRequest request, Action<string> callback)
		{
			return request.RequestServerHashAsync(callback);
		}

		/// <summary>
		/// Tells the callback whether the local copy differs from the server's (true when there is
		/// none).
		/// </summary>
		public void ValidateUpToDate(AssetDownloadRequest request, Action<bool> callback)
		{
			StartCoroutine(request.ValidateUpToDateAsync(callback));
		}

		/// <summary>
		/// Tells the callback whether the server answers for the request's file.
		/// </summary>
		public void ValidateServer(AssetDownloadRequest request, Action<bool> callback)
		{
			StartCoroutine(ValidateServerCoroutine(request, callback));
		}

		/// <summary>
		/// Cancels every request still unfinished (aborting a finished one would fail it and delete
		/// its file); with deleteFiles their partial downloads are removed too.
		/// </summary>
		public void AbortAllRequests(bool deleteFiles)
		{
			var requests = m_Requests.Values.Concat<AssetDownloadRequest>(m_BulkRequests.Values).ToList();
			m_Requests.Clear();
			m_BulkRequests.Clear();
			foreach (IAssetRequest request in requests)
			{
				if (!request.IsComplete && request.AbortRequest(this) && deleteFiles && !string.IsNullOrEmpty(request.RelativePath))
				{
					Files.PersistentAssets.Delete(System.IO.Path.Combine(TEMP_DIRECTORY, request.RelativePath));
				}
			}
		}

		#endregion

		#region Private Methods

		private const string TEMP_DIRECTORY = "Temp";

		private static IEnumerator ValidateServerCoroutine(AssetDownloadRequest request, Action<bool> callback)
		{
			bool serverAvailable = false;
			yield return request.RequestHeaders((headers) => serverAvailable = true);
			callback?.Invoke(serverAvailable);
		}

		#endregion
	}
}
