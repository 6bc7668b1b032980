/*
 * Groups several bundle paths under one tag and downloads them one after another as a single
 * request. The constructor drops empty paths and queues each distinct path, putting cached ones at
 * the front and counting them as already completed. Send walks that queue as a coroutine, reusing
 * the downloader's tracked request for a path or creating a child through RequestFactory, and
 * counts each child as it finishes. Child progress and failures reach the bulk request through
 * handlers that Send subscribes, and CreateOrGetRequest reuses a tracked bulk request when its tag
 * and path hash match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using TelraTia.AssetDownloader.FileIO;

namespace TelraTia.AssetDownloader.Requests
{
	[DebuggerDisplay("Bulk Request: {m_Tag}")]
	public class BulkRequest : AssetDownloadRequest, IEnumerable<string>
	{
		/// <summary>
		/// Raised once for each child that finishes without failing, including children that were
		/// already complete; it is cleared on dispose.
		/// </summary>
		protected Action<AssetDownloadRequest> m_ChildRequestSucceeded;

		/// <summary>
		/// Counts the non-empty paths, duplicates included, so it can be larger than the queue,
		/// which holds each distinct path once.
		/// </summary>
		private readonly int m_TotalRequests;
		private readonly string m_Tag;

		private AssetDownloadRequest m_RequestThatFailed;
		private IAssetRequest m_ActiveRequest;
		private IList<string> m_BundleRelativePaths;
		/// <summary>
		/// Shared by Enqueue, Send and progress reporting; IsComplete is true when it equals the
		/// queue length.
		/// </summary>
		private int m_RequestsCompleted;
		private LinkedList<string> m_DownloadRequestQueue;
		private bool m_AbortOnFail = true;

		private Action<AssetDownloadRequest> m_FileStartDownload;

		/// <summary>
		/// The hash passed to the base is computed from the raw list, but CalculateAssetHash skips
		/// the same empty entries that the loop below drops.
		/// </summary>
		protected BulkRequest(string tag, IList<string> bundleRelativePaths) : base(string.Empty, CalculateAssetHash(tag, bundleRelativePaths))
		{
			var names = new List<string>(bundleRelativePaths.Count);

			for (int i = 0; i < bundleRelativePaths.Count; i++)
			{
				if (!string.IsNullOrEmpty(bundleRelativePaths[i]))
				{
					names.Add(bundleRelativePaths[i]);
				}
			}

			m_BundleRelativePaths = names;

			m_DownloadRequestQueue = new LinkedList<string>();
			m_RequestsCompleted = 0;
			m_Tag = tag;
			m_TotalRequests = names.Count;
			
			// For example, with paths a, b and c where only b is cached, the queue becomes b, a, c
			// and the completed count starts at 1.
			for (int i = 0; i < names.Count; i++)
			{
				Enqueue(names[i]);
			}
		}

		public IAssetRequest ActiveRequest
		{
			get { return m_ActiveRequest; }

			// Listeners fire only when the reference changes to a child, so getting the same child
			// twice in a row, or none (a path the downloader does not track yet), raises no start event.
			private set
			{
				if (!ReferenceEquals(m_ActiveRequest, value))
				{
					m_ActiveRequest = value;

					if (m_FileStartDownload != null && m_ActiveRequest != null)
					{
						m_FileStartDownload(m_ActiveRequest as AssetDownloadRequest);
					}
				}
			}
		}

		public int ChildRequestCount
		{
			get { return m_BundleRelativePaths != null ? m_BundleRelativePaths.Count : 0; }
		}

		public sealed override string RelativePath
		{
			get { return string.Empty; }

			set { throw new InvalidOperationException("You can't set the relative path of a bulk request. The path is controlled by the download process. To assign paths use the Constructor"); }
		}

		public event Action<AssetDownloadRequest> OnChildRequestSucceeded
		{
			add { m_ChildRequestSucceeded += value; }

			remove { m_ChildRequestSucceeded -= value; }
		}

		public event Action<AssetDownloadRequest> OnFileStartDownload
		{
			add { m_FileStartDownload += value; }
			remove { m_FileStartDownload -= value; }
		}

		public string Tag
		{
			get { return m_Tag; }
		}

		public int Count
		{
			get { return m_TotalRequests; }
		}

		public override bool IsComplete
		{
			// An empty path list gives 0 == 0, so such a request reports complete before it is
			// sent.
			get { return m_DownloadRequestQueue.Count == m_RequestsCompleted; }
		}

		public IList<string> GetRelativeBundlePaths()
		{
			return m_BundleRelativePaths;
		}

		public bool AbortOnChildRequestFailed
		{
			get { return m_AbortOnFail; }

			set { m_AbortOnFail = value; }
		}

		public static BulkRequest CreateOrGetRequest(string tag, IList<string> bundleRelativePaths)
		{
			// A tracked request is reused only if its hash equals the one computed for these
			// arguments; otherwise a new, untracked instance is built.
			BulkRequest request = AssetDownloader.Instance.GetBulkDownloadRequest(tag);

			bool result = false;

			if (request != null)
			{
				int hashCode = CalculateAssetHash(tag, bundleRelativePaths);
				int requestHashCode = request.GetHashCode();
				result = hashCode == requestHashCode;
			}

			if (!result)
			{
				request = new BulkRequest(tag, bundleRelativePaths);
			}

			return request;
		}

		public override void LoadAll()
		{
			if (m_HasStarted && !IsComplete)
			{
				throw new InvalidOperationException("The bundle requests have not started so there is no bundles to load");
			}

			if (m_IsDownloading)
			{
				throw new InvalidOperationException("The bundle requests have not completed downloading so we are unable to load all");
			}
		}

		public override AssetDownloadRequest GetFailingRequest()
		{
			return m_RequestThatFailed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var bulkRequest = obj as BulkRequest;

			if (bulkRequest == null)
			{
				return false;
			}

			// Goes to the operator below, which compares tag, Count and the stored hash, not the
			// paths one by one.
			return this == bulkRequest;
		}

		public override string ToString()
		{
			if (m_ActiveRequest == null)
			{
				return string.Format("{0}, IsChild:{1} Count:{2} Current: {3}", GetType().Name, IsChild, m_TotalRequests, "No Active Request");
			}

			return string.Format("{0}, IsChild:{1} Count:{2} Current: {3}", GetType().Name, IsChild, m_TotalRequests, m_ActiveRequest.RelativePath);
		}

		public override AssetDownloadRequest Clone(string relativePath)
		{
			throw new NotImplementedException("You can clone an instance of BulkRequest just a relative path");
		}

		public static bool operator ==(BulkRequest lhs, BulkRequest rhs)
		{
			bool isLhsNull = ReferenceEquals(lhs, null);
			bool isRhsNull = ReferenceEquals(rhs, null);

			if (isLhsNull && isRhsNull)
			{
				return true;
			}

			if (isLhsNull ^ isRhsNull)
			{
				return false;
			}

			// string.Compare is an ordinal-insensitive culture comparison here, but any difference
			// still makes the requests unequal.
			if (string.Compare(lhs.Tag, rhs.Tag) != 0)
			{
				return false;
			}

			if (lhs.Count != rhs.Count)
			{
				return false;
			}

			return lhs.m_HashCode == rhs.m_HashCode;
		}

		public static bool operator !=(BulkRequest lhs, BulkRequest rhs)
		{
			bool isEqual = lhs == rhs;
			return !isEqual;
		}

		protected override void ResetState()
		{
			base.ResetState();

			m_ActiveRequest = null;
			m_RequestThatFailed = null;
			m_RequestsCompleted = 0;
		}

		/// <summary>
		/// State is reset before starting, so a resend redoes every child. Cached entries were
		/// counted at enqueue time; that count is cleared here and each entry is counted again below.
		/// </summary>
		protected override IEnumerator Send()
		{
			// Clears the completed count, so cached entries counted during enqueue are counted
			// again as the loop reaches them.
			ResetState();

			m_HasStarted = true;
			m_IsDownloading = true;

			LinkedListNode<string> node = m_DownloadRequestQueue.First;
			
			while (node != null)
			{
				// Yielded on every child, so a paused bulk request stops between children.
				yield return m_WaitIfPaused;

				string relativePath = node.Value;
				
				ActiveRequest = AssetDownloader.Instance.GetRequest(relativePath);

				if (m_ActiveRequest == null )
				{
					ActiveRequest = RequestFactory.CreateRequest(relativePath);
					m_ActiveRequest.IsChild = true;
				}

				// A child that is already complete is not downloaded again, but it is counted and
				// raises the child-succeeded event below.
				if (!m_ActiveRequest.IsComplete)
				{
					m_ActiveRequest.OnProgressUpdated += OnRequestProgressUpdated;
					m_ActiveRequest.OnFailed += OnRequestFailed;

					yield return m_ActiveRequest.StartDownload();

					// With abort off, a failed child falls through and is counted as completed,
					// but it is not reported as succeeded.
					if (m_ActiveRequest.Failed && m_AbortOnFail)
					{
						// The reason is copied from the child here; the failing child itself is
						// recorded only if OnRequestFailed ran first.
						m_FailReason = m_ActiveRequest.FailReason;
						m_IsDownloading = false;
						break;
					}
				}

				m_RequestsCompleted++;

				if (m_ChildRequestSucceeded != null && !m_ActiveRequest.Failed)
				{
					m_ChildRequestSucceeded((AssetDownloadRequest)m_ActiveRequest);
				}

				node = node.Next;
			}

			// After a break the completed count is below the queue length, so OnSuccess is skipped
			// while OnComplete still runs.
			if (IsComplete)
			{
				OnSuccess();
			}

			OnComplete();
		}

		protected override string GetRemoteUri()
		{
			return AssetLocator.GetRemoteUri(RelativePath);
		}

		protected void OnRequestProgressUpdated(AssetDownloadRequest request)
		{
			// Each queue entry is worth an equal share of the total. For example, with 4 queued, 2
			// done and the active child at 0.5: 0.25 * 2 + 0.5 * 0.25 = 0.625.
			float childRequestProgressValue = m_DownloadRequestQueue.Count;
			float completedRequestFraction = 1/childRequestProgressValue;

			m_Progress = completedRequestFraction * m_RequestsCompleted;

			if (request != null)
			{
				m_Progress += request.Progress * completedRequestFraction;
			}
			
			if (m_OnProgressUpdated != null)
			{
				m_OnProgressUpdated(this);
			}
		}

		protected void OnRequestFailed(AssetDownloadRequest request)
		{
			// Only the first failure is recorded and reported; later failures leave the stored
			// reason and request unchanged while the reason is not NONE.
			if (m_FailReason == eFailReason.NONE)
			{
				m_FailReason = request.FailReason;
				m_RequestThatFailed = request;
				m_IsDownloading = false;
				
				if (m_OnFailed != null)
				{
					m_OnFailed(this);
				}
			}
		}

		protected override bool OnRequestAborted(AssetDownloader owner)
		{
			bool fileSync = false;

			// The queued paths are checked on disk only when a child is active and its own abort
			// returns false; the result is true if any of them exists.
			if (m_ActiveRequest != null && !m_ActiveRequest.AbortRequest(owner))
			{
				foreach (string bundlePath in m_DownloadRequestQueue)
				{
					if (Files.Exists(bundlePath))
					{
						fileSync = true;
						break;
					}
				}
			}

			base.OnRequestAborted(owner);
			return fileSync;
		}

		protected override void OnDisposed()
		{
			base.OnDisposed();
			m_ChildRequestSucceeded = null;
		}

		// Private methods
		private void Enqueue(string bundleRelativePath)
		{
			// Empty and already queued paths are ignored, which is how duplicates in the input are
			// removed.
			if (!string.IsNullOrEmpty(bundleRelativePath) && !m_DownloadRequestQueue.Contains(bundleRelativePath))
			{
				if (m_HasStarted && IsComplete)
				{
					throw new InvalidOperationException("You are trying to enqueue a request to a bulk download request that has already finished.");
				}

				AssetDownloadRequest.eState requestState = AssetDownloader.Instance.GetRequestState(bundleRelativePath);

				// Tested as a flag, so a state that has CACHED along with other bits still counts
				// as cached.
				if ((requestState & AssetDownloadRequest.eState.CACHED) == AssetDownloadRequest.eState.CACHED)
				{
					m_DownloadRequestQueue.AddFirst(bundleRelativePath);
					m_RequestsCompleted += 1;
				}
				else
				{
					m_DownloadRequestQueue.AddLast(bundleRelativePath);
				}
			}
		}

		// Static methods
		private static int CalculateAssetHash(string tag, IList<string> relativeBundlePaths)
		{
			// Addition is order-independent, so the same tag with paths a, b or b, a gives the
			// same hash; in the default unchecked context the sum wraps on overflow.
			int hashCode = tag.GetHashCode();

			for (int i = 0; i < relativeBundlePaths.Count; i++)
			{
				if (!string.IsNullOrEmpty(relativeBundlePaths[i]))
				{
					hashCode += relativeBundlePaths[i].GetHashCode();
				}
			}

			return hashCode;
		}

		// IEnumerators
		public IEnumerator<string> GetEnumerator()
		{
			// Yields the filtered list in input order, duplicates included, not the queue order
			// that Send uses.
			for (int i = 0; i < m_BundleRelativePaths.Count; i++)
			{
				yield return m_BundleRelativePaths[i];
			}
		}

		public IEnumerable<AssetBundle> GetBundleLoadEnumerator()
		{
			for (int i = 0; i < m_BundleRelativePaths.Count; i++)
			{
				yield return null;
			}
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
