using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Requests;
using TelraTia.AssetDownloader.Telemetry;
using TelraTia.AssetDownloader.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TelraTia.AssetDownloader.Manifest
{
	/// <summary>
	/// Keeps the server and on-device manifests for the whole process; every member is static, so
	/// there is one sync state per app run.
	/// </summary>
	public static class ManifestManager
	{
		#region Enums

		public enum eManifestErrors
		{
			INTERNET_NOT_AVAILABLE = 0,
			SERVER_MANIFEST_MISSING,
			SERVER_MISSING_FILE,
			SERVER_NOT_AVAILABLE
		}

		#endregion

		#region Class Members

		#region Constants

		private const string BULK_REQUEST_TAG = "ManifestManagerBulkRequest";

		private const string COMPARING_MANIFESTS = "Looking for changes between Local and Server Manifest";

		private const string DEBUDGE_TAG = "ManifestManager";

		private const string DOWNLOADING_FILES_FORMAT = "Downloading {0} File{1}.";

		private const string EMPTY = "Empty";

		private const string HASHES_LOG_FORMAT = "Local Hash: {0}\nServer Hash: {1}";

		private const string LOCAL_MANIFEST_NULL = "Local Manifest Null";

		private const string MANIFEST_DOWNLOAD_FAILED = "Manifest Download Failed, Files will be out of date";

		private const string MANIFEST_DOWNLOAD_SUCCESS = "Manifest Download Succeeded";

		private const string MANIFEST_FILE_DIFFERENT_FORMAT = "File <color=cyan>{0}</color> in Manifest but Different";

		private const string MANIFEST_OUT_OF_DATE = "Manifest Out of Date. Attempting to Update...";

		private const string MANIFEST_SERVER_LOADING = "Loading Server Manifest from File";

		private const string MANIFEST_SERVER_MISSING = "Server Manifest Missing!";

		private const string MANIFEST_UP_TO_DATE = "Manifest Up To Date";

		private const string MANIFEST_UPDATE_COMPLETE = "Manifest Update Complete!";

		private const string NOT_IN_LOCAL_MANIFEST_FORMAT = "File <color=magenta>{0}</color> Not In Local Manifest";

		private const string REMOTE_HOST = "RemoteHost";

		private const string REMOTE_URI = "RemoteUri";

		private const string SERVER_NOT_AVAILABLE_CHECK_LOCAL = "Server Not Available. Checking For Local copy of Server Manifest.";

		private const string TRYING_DOWNLOAD_FORMAT = "Trying to Download <color=orange>{0}</color>";

		#endregion

		#region Statics

		private static bool m_IsInitialized;

		private static bool m_IsInitializing;

		private static string m_PersistentDataPath;

		private static TextDownloadRequest m_ManifestRequest;

		private static BulkRequest m_BulkRequest;

		private static ServerManifest m_ServerManifest;

		private static LocalManifest m_LocalManifest;

		#endregion

		#region Events

		private static event Action m_DownloadComplete;
		private static event Action m_OnInitialized;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the progress fraction (between 0.0 and 1.0) of currently downloading changes.
		/// </summary>
		/// <value>The update progress.</value>
		public static float UpdateProgress
		{
			get
			{
				// Reads 0 before any bulk request exists, and also while one exists but has
				// neither started nor finished.
				if (m_BulkRequest != null)
				{
					if (m_BulkRequest.IsDownloading)
					{
						return m_BulkRequest.Progress;
					}
					else if (m_BulkRequest.IsComplete)
					{
						return 1f;
					}
				}

				return 0f;
			}
		}

		/// <summary>
		/// Gets the wait for initialization.
		/// </summary>
		/// <value>The wait for initialization.</value>
		public static IEnumerator WaitForInitialization { get { yield return m_WaitForInitialization; } }

		/// <summary>
		/// Gets the wait for file synchronization.
		/// </summary>
		/// <value>The wait for file synchronization.</value>
		public static IEnumerator WaitForFileSynchronization { get { yield return m_WaitForFileSynchronization; } }

		#region Events

		/// <summary>
		/// Ons the initialized.
		/// </summary>
		public static event Action OnInitialized
		{
			add
			{
				// Removing before adding means a handler subscribed twice still runs only once per
				// initialization.
				m_OnInitialized -= value;
				m_OnInitialized += value;
			}
			remove
			{
				m_OnInitialized -= value;
			}
		}

		#endregion

		/// <summary>
		/// Gets a value indicating whether this <see cref="ManifestManager"/> is initialized.
		/// </summary>
		/// <value><c>true</c> if is initialized; otherwise, <c>false</c>.</value>
		public static bool IsInitialized
		{
			get { return m_IsInitialized; }

			private set
			{
				if (value)
				{
					// Handlers run before m_IsInitialized becomes true, so a handler that reads
					// IsInitialized still sees false.
					OnInitialize();
				}

				m_IsInitialized = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ManifestManager"/> is initializing.
		/// </summary>
		/// <value><c>true</c> if is initializing; otherwise, <c>false</c>.</value>
		public static bool IsInitializing
		{
			get { return m_IsInitializing; }
			private set { m_IsInitializing = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ManifestManager"/> is updating.
		/// </summary>
		/// <value><c>true</c> if is updating; otherwise, <c>false</c>.</value>
		public static bool IsUpdating { get { return m_IsInitializing && !m_IsInitialized && m_BulkRequest != null && m_BulkRequest.Progress > 0f; } }

		/// <summary>
		/// Gets the persistent data path.
		/// </summary>
		/// <value>The persistent data path.</value>
		public static string PersistentDataPath { get { return Files.PersistentAssets.Path; } }

		/// <summary>
		/// Gets the server manifest.
		/// </summary>
		/// <value>The server manifest.</value>
		public static ServerManifest ServerManifest { get { return m_ServerManifest; } }

		/// <summary>
		/// Gets the local manifest.
		/// </summary>
		/// <value>The local manifest.</value>
		public static LocalManifest LocalManifest { get { return m_LocalManifest; } }

		#endregion

		#region Callbacks

		/// <summary>
		/// Files out of date against server manifest Download Complete
		/// </summary>
		public static event Action DownloadComplete
		{
			add
			{
				m_DownloadComplete += value;
			}

			remove
			{
				m_DownloadComplete -= value;
			}
		}

		#endregion

		/// <summary>
		/// Gets the outdated files.
		/// </summary>
		/// <value>The outdated files.</value>
		public static IList<string> OutdatedFiles { get { return GetOutdatedFiles(); } }

		#endregion

		#region Initialization

		/// <summary>
		/// Initializes the manifest.
		/// </summary>
		public static void InitializeManifest()
		{
			// Guards against a second setup while one is running; once LoadManifest clears the
			// flag, calling this again reloads both manifests.
			if (!m_IsInitializing)
			{
				// Set before the server step starts, so a synchronous LoadManifest inside it (no
				// internet) clears it; the local manifest is loaded first, so it is there when
				// LoadManifest marks the manifests initialized.
				m_IsInitializing = true;
				InitializeLocalDiskManifest();
				InitializeServerManifest();
				InitializeDebugWindow();
			}
		}

		#endregion

		#region Public

		/// <summary>
		/// Updates the files.
		/// </summary>
		/// <param name="filePaths">File paths.</param>
		/// <param name="onFileStartDownload">On file start download.</param>
		public static void UpdateFiles(IList<string> filePaths, Action<AssetDownloadRequest> onFileStartDownload = null)
		{
			DownloadFiles(filePaths, onFileStartDownload);
		}

		/// <summary>
		/// Updates the file.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="onFileStartDownload">On file start download.</param>
		public static void UpdateFile(string path, Action<AssetDownloadRequest> onFileStartDownload = null)
		{
			List<string> files = new List<string> { path };
			DownloadFiles(files, onFileStartDownload);
		}

		/// <summary>
		/// Gets the active downloads.
		/// </summary>
		/// <returns>The active downloads.</returns>
		public static List<string> GetActiveDownloads()
		{
			List<string> downloads = new List<string>();

			foreach (var path in m_LocalManifest)
			{
				if (IsFileForCurrentPlatform(path))
				{
					var data = m_LocalManifest[path];
					if (!data.Exists && data.Downloading)
					{
						downloads.Add(path);
					}
				}
			}

			return downloads;
		}

		/// <summary>
		/// Determines if a file is for the current platform.
		/// </summary>
		/// <returns><c>true</c> if is file for current platform the specified file; otherwise, <c>false</c>.</returns>
		/// <param name="file">File.</param>
		public static bool IsFileForCurrentPlatform(string file)
		{
			// Files that are not bundles count for every platform; bundles count only for the
			// platform they were built for.
			return !AssetLocator.IsBundle(file) || (AssetLocator.IsBundle(file) && AssetLocator.BundleIsForCurrentPlatform(file));
		}

		#endregion

		#region Internal

		private static IList<string> GetOutdatedFiles()
		{
			List<string> outdatedFiles = new List<string>();

			// Walks the local manifest's paths, so a file listed only on the server is never
			// reported here.
			foreach (var path in m_LocalManifest)
			{
				if (IsFileForCurrentPlatform(path))
				{
					ManifestData serverData = m_ServerManifest[path];
					LocalManifestData localData = m_LocalManifest[path];

					// A file is outdated if it is neither on disk nor downloading, or if its hash
					// differs from the server's. A path missing from the server manifest cannot be
					// downloaded, so it is not listed.
					if (serverData != null && ((!localData.Exists && !localData.Downloading) || !localData.Hash.Equals(serverData.Hash)))
					{
						outdatedFiles.Add(path);
					}
				}
			}

			return outdatedFiles;
		}

		private static void InitializeLocalDiskManifest()
		{
			m_LocalManifest = Manifest.CreateOrLoad<LocalManifest>();
			// Saves straight away so the local file exists on disk even on first run; Save writes
			// nothing unless the cache changed.
			m_LocalManifest.Save();
		}

		private static void InitializeServerManifest()
		{
			if (!Reachability.IsInternetReachable)
			{
				LogManifestIssue(eManifestErrors.INTERNET_NOT_AVAILABLE);
				LoadManifest(true);
			}
			else
			{
				m_ManifestRequest = RequestFactory.CreateRequest<TextDownloadRequest>("Manifest.json");

				// The manifest request is reused through the server check, the hash check and the
				// download, so it has to exist before the callbacks run.
				SingletonComponent<AssetDownloader>.Instance.ValidateServer(m_ManifestRequest, OnServerCheckComplete);
			}
		}

		private static void OnServerCheckComplete(bool serverAvailable)
		{
			if (serverAvailable)
			{
				// Only when the hash differs is the full manifest downloaded; otherwise the copy
				// already on disk is used.
				SingletonComponent<AssetDownloader>.Instance.ValidateUpToDate(m_ManifestRequest, UpToDateValidationCallback);
			}
			else
			{
				Log(SERVER_NOT_AVAILABLE_CHECK_LOCAL);
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add(REMOTE_HOST, AssetDownloaderConfiguration.Instance.RemoteHost);
				parameters.Add(REMOTE_URI, m_ManifestRequest.RemoteUri);
				LogManifestIssue(eManifestErrors.SERVER_NOT_AVAILABLE, parameters);
				LoadManifest(true);
			}
		}

		private static void UpToDateValidationCallback(bool hashDifferent)
		{
			if (hashDifferent)
			{
				Log(MANIFEST_OUT_OF_DATE);
				// LoadManifest hangs off OnCompleted, not OnSucceeded, so setup still finishes
				// after a failed download, using whatever manifest file is already on disk.
				m_ManifestRequest.OnCompleted += OnDownloadComplete;
				m_ManifestRequest.OnSucceeded += OnDownloadSuccess;
				m_ManifestRequest.OnFailed += OnDownloadFailed;
				m_ManifestRequest.StartDownload();
			}
			else
			{
				Log(MANIFEST_UP_TO_DATE);
				LoadManifest();
			}
		}

		private static void OnDownloadComplete(AssetDownloadRequest request)
		{
			LoadManifest();
		}

		private static void OnDownloadSuccess(AssetDownloadRequest request)
		{
			Log(MANIFEST_DOWNLOAD_SUCCESS);
		}

		private static void OnDownloadFailed(AssetDownloadRequest request)
		{
			Log(MANIFEST_DOWNLOAD_FAILED);
		}

		private static void LoadManifest(bool localOnly = false)
		{
			Log(MANIFEST_SERVER_LOADING);
			m_ServerManifest = Manifest.CreateOrLoad<ServerManifest>();

			// Marked initialized even when the server manifest file is missing; CreateOrLoad then
			// returns an empty manifest and the missing file is only logged.
			IsInitialized = true;
			IsInitializing = false;

			if (!File.Exists(ServerManifest.FilePath))
			{
				LogManifestIssue(eManifestErrors.SERVER_MANIFEST_MISSING);
				Log(MANIFEST_SERVER_MISSING);
			}

			// With the server answering, the files the local manifest has out of date are fetched.
			if (!localOnly)
			{
				UpdateAllOutdated();
			}
		}

		private static void OnInitialize()
		{
			if (m_OnInitialized != null)
			{
				m_OnInitialized.Invoke();
			}
		}

		/// <summary>
		/// The local manifest is saved as soon as the downloads are queued, not when they finish;
		/// the complete message is also logged at that point.
		/// </summary>
		private static void UpdateAllOutdated()
		{
			Log(COMPARING_MANIFESTS);
			DownloadFiles(OutdatedFiles);
			Log(MANIFEST_UPDATE_COMPLETE);
			m_LocalManifest.Save();
		}

		private static void OnBulkRequestChildSucceeded(AssetDownloadRequest request)
		{
			string relativePath = request.RelativePath;
			var localData = m_LocalManifest[relativePath];

			// A request for a path the local manifest does not list is ignored here but still
			// triggers a save.
			if (localData != null)
			{
				localData.Downloading = false;
				localData.Exists = true;
				m_LocalManifest.SetChanged();
			}

			m_LocalManifest.Save();
		}

		private static void OnBulkRequestSucceeded(AssetDownloadRequest request)
		{
		}

		private static void OnBulkRequestFailed(AssetDownloadRequest request)
		{
			// With AbortOnChildRequestFailed off, the other files keep going; only the one failing
			// request returned here is reported.
			var failedRequest = m_BulkRequest.GetFailingRequest();

			if (failedRequest != null)
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add(REMOTE_URI, failedRequest.RemoteUri);
				LogManifestIssue(eManifestErrors.SERVER_MISSING_FILE, parameters);
			}
		}

		private static void OnBulkRequestCompleted(AssetDownloadRequest request)
		{
			// A file still marked downloading has failed (a failure deletes it): it is no longer
			// downloading, so the next start asks for it again.
			foreach (string path in (BulkRequest)request)
			{
				if (m_LocalManifest[path] != null && m_LocalManifest[path].Downloading)
				{
					m_LocalManifest[path].Downloading = false;
					m_LocalManifest.SetChanged();
				}
			}

			if (m_DownloadComplete != null)
			{
				m_DownloadComplete.Invoke();
			}

			m_LocalManifest.Save();
		}

		private static void DownloadFiles(IList<string> filesToDownload, Action<AssetDownloadRequest> onFileStartDownload = null)
		{
			foreach (var file in filesToDownload)
			{
				// A path missing from the local manifest (the indexer returns null) is fetched all
				// the same; the finished download adds its entry.
				if (m_LocalManifest[file] != null)
				{
					m_LocalManifest[file].Downloading = true;
				}
			}

			if (filesToDownload.Count > 0)
			{
				// Plural suffix for the log: 1 gives "Downloading 1 File.", 3 gives "Downloading 3
				// Files.".
				string s = filesToDownload.Count > 1 ? "s" : string.Empty;
				LogFormat(DOWNLOADING_FILES_FORMAT, filesToDownload.Count, s);

				// CreateOrGetRequest may hand back an existing request under the same tag, and the
				// handlers are added again on each call, so a reused request can fire each handler
				// more than once.
				m_BulkRequest = BulkRequest.CreateOrGetRequest(BULK_REQUEST_TAG, filesToDownload);
				m_BulkRequest.AbortOnChildRequestFailed = false;
				m_BulkRequest.OnChildRequestSucceeded += OnBulkRequestChildSucceeded;
				m_BulkRequest.OnSucceeded += OnBulkRequestSucceeded;
				m_BulkRequest.OnFailed += OnBulkRequestFailed;
				m_BulkRequest.OnCompleted += OnBulkRequestCompleted;
				m_BulkRequest.OnFileStartDownload += onFileStartDownload;
				m_BulkRequest.StartDownload();
			}
			else if (m_DownloadComplete != null)
			{
				// An empty list still raises DownloadComplete at once, so callers that wait on it
				// are not left hanging.
				m_DownloadComplete.Invoke();
			}
		}

		#endregion

		#region Debug

		private static void InitializeDebugWindow()
		{
		}

		private static void LogManifestIssue(eManifestErrors error, Dictionary<string, string> parameters = null)
		{
			AssetDownloaderTelemetry.LogEvent(error.ToString(), parameters);
		}

		private static void LogWarning(string message)
		{
			Debudge.LogWarning(DEBUDGE_TAG, message);
		}

		private static void Log(string message)
		{
			Debudge.Log(DEBUDGE_TAG, message);
		}

		private static void LogFormat(string format, params object[] parameters)
		{
			Debudge.LogFormat(DEBUDGE_TAG, format, parameters);
		}

		#endregion

		#region Helpers

		private static YieldForInitialization m_WaitForInitialization = new YieldForInitialization();
		private static YieldForFileSynchronization m_WaitForFileSynchronization = new YieldForFileSynchronization();

		private class YieldForInitialization : CustomYieldInstruction
		{
			public override bool keepWaiting
			{
				// Stops waiting as soon as setup is not in progress, including before
				// InitializeManifest is ever called.
				get { return m_IsInitializing && !IsInitialized; }
			}
		}

		private class YieldForFileSynchronization : CustomYieldInstruction
		{
			public override bool keepWaiting
			{
				// Waits while no manifest is loaded or a bulk download is still running; with no
				// bulk request it returns once setup is done.
				get { return !IsInitialized || (m_BulkRequest != null && !m_BulkRequest.IsComplete); }
			}
		}

		#endregion
	}
}
