/*
 * Downloads one asset, named by a path relative to the asset roots, into persistent storage, and
 * can be yielded from a Unity coroutine until that work ends. StartDownload hands the request to
 * the AssetDownloader singleton, and Send is the enumerator that IAssetRequest.ProcessRequest
 * exposes for that work. Send resets state, checks free space against the size a HEAD request
 * reports, and compares the local MD5 with a server hash taken from the server manifest. It then
 * either succeeds at once or streams a GET through AssetDownloadHandler, checking reachability,
 * response code, timeouts and pause on every frame. Each outcome goes through OnSuccess or OnFail,
 * then OnComplete, which notifies the singleton, fires the completed callbacks and clears every
 * subscriber. When the handler moves a finished file into place, the matching local manifest entry
 * is refreshed from the server manifest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using TelraTia.AssetDownloader.Extensions;
using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Handlers;
using TelraTia.AssetDownloader.Manifest;
using TelraTia.AssetDownloader.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;

namespace TelraTia.AssetDownloader.Requests
{
    /// <summary>
    /// An abstract download request that a coroutine can yield until keepWaiting turns false. Its
    /// hash code is fixed when it is constructed, and subclasses supply Clone.
    /// </summary>
    public abstract class AssetDownloadRequest : CustomYieldInstruction, IDisposable, IAssetRequest, ICloneable
    {
        /// <summary>
        /// ICloneable.Clone calls this with the current RelativePath, so a clone targets the path
        /// as it stands now, not the path given at construction.
        /// </summary>
        public abstract AssetDownloadRequest Clone(string relativePath);

        /// <summary>
        /// Each non-zero member is a separate bit, so values can be OR-ed together. Bit 0 is left
        /// unassigned, so the lowest flag is 2.
        /// </summary>
        [Flags]
        public enum eState
        {
            NO_STATE    = 0,
            NOT_STARTED = 1 << 1,
            CACHED      = 1 << 2,
            QUEUED      = 1 << 3,
            YIELDED     = 1 << 4,
            DOWNLOADING = 1 << 5
        }

        /// <summary>
        /// Send's polling loop treats exactly these four codes as acceptable. NONE (-1) is what
        /// responseCode reads before any response has arrived, which is why both wait loops keep
        /// spinning while it is -1.
        /// </summary>
        public static class ResponseCodes
        {
            public const long NONE = -1;
            public const long CACHED = 0;
            public const long PARTIAL_CONTENT = 206;
            public const long HTTP_OK = 200;

        }

        /// <summary>
        /// MAX is the ceiling UpdateDownloadProgress checks before it raises a progress callback.
        /// </summary>
        private static class DownloadProgress
        {
            public const float NONE = -1;
            public const float MAX = 1;
        }


        #region Constants

        /// <summary>
        /// Compared against m_DownloadHandler.EstimatedSpeed on each frame of Send. Every frame
        /// below this speed adds its deltaTime toward the poor-connection timeout.
        /// </summary>
        private const float POOR_CONNECTIVITY_THRESHOLD_KBPS = 5; // measured in kbps

        /// <summary>
        /// Takes the caught exception itself as argument {0}.
        /// </summary>
        private const string MISSING_REFERENCE_EXCEPTION_MESSAGE =
            "An object that registered a delegate was destroyed before unregistering: {0}";

        private const string DEBUDGE_TAG = "AssetDownloadRequest";
        private const string DETAILED_DEBUDGE_TAG = "AssetDownloadRequestDetail";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Returned by GetHashCode. It is set once in the constructor, so renaming RelativePath
        /// later leaves the hash of the original path in place.
        /// </summary>
        protected readonly int m_HashCode;

        protected Action<AssetDownloadRequest> m_OnCompleted;
        protected Action<AssetDownloadRequest> m_OnFailed;
        protected Action<AssetDownloadRequest> m_OnProgressUpdated;
        protected Action<AssetDownloadRequest> m_OnSucceeded;

        protected UnityWebRequest m_UnityWebRequest;
        /// <summary>
        /// Serves as the limit for two separate timers in Send: time since progress last rose, and
        /// total time spent below the poor-connectivity speed.
        /// </summary>
        protected float m_TimeoutDuration = 120; // seconds

        protected eFailReason m_FailReason;
        protected bool m_IsCancelled;
        protected bool m_IsDownloading;
        protected bool m_HasStarted;

        protected bool m_SuppressUserNotifications;
        protected float m_Progress;
        /// <summary>
        /// Set when Send starts and again each time progress rises. Send measures the stall timeout
        /// from this value.
        /// </summary>
        protected float m_LastProgressUpdateTime;

        /// <summary>
        /// Kept so OnRequestAborted can stop this exact coroutine through the owner it is given.
        /// </summary>
        protected Coroutine m_Routine;

        // Resume Support
        protected bool m_IsChild;
        /// <summary>
        /// Send yields this once per polling frame, which lets a pause hold the download loop
        /// between progress checks.
        /// </summary>
        protected WaitIfPaused m_WaitIfPaused = new WaitIfPaused(true);

        private static MonoBehaviour m_MonoHelper;

        #endregion Fields

        #region Properties (Public)

        public virtual string RelativePath
        {
            get => m_RelativePath;
            // The field is written only when the new value differs ordinally. The hash code stays
            // the one set at construction either way.
            set
            {
                if (string.CompareOrdinal(m_RelativePath, value) != 0)
                    m_RelativePath = value;
            }
        }

        public eFailReason FailReason => m_FailReason;

        eFailReason IAssetRequest.FailReason
        {
            get => m_FailReason;
            set => m_FailReason = value;
        }

        public bool IsChild => m_IsChild;

        bool IAssetRequest.IsChild
        {
            get => m_IsChild;
            set => m_IsChild = value;
        }

        public bool IsCancelled => m_IsCancelled;

        public bool IsDownloading => m_IsDownloading;

        public bool HasStarted => m_HasStarted;

        /// <summary>
        /// False until Send has set m_HasStarted, so a request that was never sent, or was
        /// cancelled (which clears m_HasStarted), is never complete. It is also false whenever a
        /// fail reason is set.
        /// </summary>
        public virtual bool IsComplete => !m_IsDownloading && m_HasStarted && m_FailReason == eFailReason.NONE;

        public bool Failed => m_FailReason != eFailReason.NONE;
        public Coroutine Routine => m_Routine;

        Coroutine IAssetRequest.Routine
        {
            get => m_Routine;
            set => m_Routine = value;
        }

        public virtual float Progress => m_Progress;

        public float TimeoutDuration
        {
            get => m_TimeoutDuration;
            set => m_TimeoutDuration = value;
        }

        /// <summary>
        /// Recomputed from RelativePath on every read, so it follows renames, unlike GetHashCode.
        /// </summary>
        public string RemoteUri => GetRemoteUri();

        public string PersistentUri => GetPersistentUri();

        #endregion Properties (Public)

        #region Properties (Override)

        /// <summary>
        /// Unity keeps a coroutine that yields this object suspended while this is true. A request
        /// that has never started therefore blocks its caller until Send begins and then finishes,
        /// fails or is aborted.
        /// </summary>
        public sealed override bool keepWaiting => (!m_HasStarted && !m_IsCancelled) || m_IsDownloading;

        #endregion Properties (Override)

        #region Events

        /// <summary>
        /// The four events write to protected backing fields so that CombineCallbacks can merge
        /// them directly. OnDisposed clears all four at the end of every completion, so subscribers
        /// must add themselves again before each new send.
        /// </summary>
        public event Action<AssetDownloadRequest> OnCompleted
        {
            add => m_OnCompleted += value;
            remove => m_OnCompleted -= value;
        }

        public event Action<AssetDownloadRequest> OnFailed
        {
            add => m_OnFailed += value;
            remove => m_OnFailed -= value;
        }

        public event Action<AssetDownloadRequest> OnProgressUpdated
        {
            add => m_OnProgressUpdated += value;
            remove => m_OnProgressUpdated -= value;
        }

        public event Action<AssetDownloadRequest> OnSucceeded
        {
            add => m_OnSucceeded += value;
            remove => m_OnSucceeded -= value;
        }

        #endregion Events

        #region Public Methods

        /// <summary>
        /// In this base class LoadAll only checks state: it throws if the request started but is
        /// not complete (a failure included) or is still downloading. Otherwise it does nothing.
        /// </summary>
        public virtual void LoadAll()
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

        /// <summary>
        /// Returns this request while a fail reason is set, and null otherwise.
        /// </summary>
        public virtual AssetDownloadRequest GetFailingRequest()
        {
            return Failed ? this : null;
        }

        /// <summary>
        /// Queues the request on the singleton only if it has never started or has failed, and is
        /// not downloading right now. Example: after a success, HasStarted is true and Failed is
        /// false, so the call just returns this. After a cancel, HasStarted was cleared, so the
        /// request is queued again.
        /// </summary>
        public virtual AssetDownloadRequest StartDownload()
        {
            if (!HasStarted || Failed)
            {
                if (!IsDownloading)
                {
                    SingletonComponent<AssetDownloader>.Instance.Download(this);
                }
            }

            return this;
        }

        void IDisposable.Dispose()
        {
            OnDisposed();
        }

        #endregion Public Methods

        #region Public Static Methods

        public static AssetDownloadRequest CreateRequest(string relativePath)
        {
            return RequestFactory.CreateRequest(relativePath);
        }

        /// <summary>
        /// Appends combineFrom's delegates onto combineInto without removing them from combineFrom,
        /// so each handler fires for both requests. Either argument being null throws before
        /// anything is merged.
        /// </summary>
        public static void CombineCallbacks(AssetDownloadRequest combineInto, AssetDownloadRequest combineFrom)
        {
            if (combineInto == null)
                throw new ArgumentNullException(nameof(combineInto), "You can't combine Asset Download Request delegates if combineInto target is null");
            if (combineFrom == null)
                throw new ArgumentNullException(nameof(combineFrom), "You can't combine Asset Download Request delegates if combineFrom target is null");

            if (combineFrom.m_OnFailed != null)
                combineInto.m_OnFailed += combineFrom.m_OnFailed;
            if (combineFrom.m_OnSucceeded != null)
                combineInto.m_OnSucceeded += combineFrom.m_OnSucceeded;
            if (combineFrom.m_OnCompleted != null)
                combineInto.m_OnCompleted += combineFrom.m_OnCompleted;
            if (combineFrom.m_OnProgressUpdated != null)
                combineInto.m_OnProgressUpdated += combineFrom.m_OnProgressUpdated;
        }

        public void RequestServerHash(Action<string> callback)
        {
            SingletonComponent<AssetDownloader>.Instance.RequestServerHash(this, callback);
        }

        /// <summary>
        /// Reads the ETag header and strips its surrounding double quotes, so an ETag of "abc" in
        /// quotes becomes abc. If the HEAD answer is not 200 or has no ETag, the callback receives
        /// an empty string.
        /// </summary>
        public IEnumerator RequestServerHashAsync(Action<string> callback)
        {
            string hash = string.Empty;
            yield return RequestHeader(eRequestHeader.ETag, (returnValue) => hash = returnValue.Trim('"'));
            callback?.Invoke(hash);
        }

        public void ValidateUpToDate(Action<bool> callback)
        {
            SingletonComponent<AssetDownloader>.Instance.ValidateUpToDate(this, callback);
        }

        /// <summary>
        /// The callback's bool means out of date: true when no local file exists, or when the local
        /// MD5 differs from the ETag-based server hash.
        /// </summary>
        public IEnumerator ValidateUpToDateAsync(Action<bool> callback)
        {
            var isOutOfDate = false;
            var serverHash = string.Empty;

            if (Files.Exists(RelativePath))
            {
                var absolutePath = Files.GetLocalPath(RelativePath);
                var localHash = CryptographyHelper.Hash<MD5>(absolutePath);
                yield return RequestServerHashAsync((hash) => serverHash = hash);
                isOutOfDate = !(string.Compare(localHash, serverHash) == 0);
            }
            else
            {
                isOutOfDate = true;
            }

            callback?.Invoke(isOutOfDate);
        }

        /// <summary>
        /// Sends a HEAD request carrying the headers of a new AssetDownloadRequestHeaders. The
        /// callback runs only on a 200 answer, so on any other code the caller never hears back and
        /// keeps whatever default it set.
        /// </summary>
        public IEnumerator RequestHeaders(Action<Dictionary<string, string>> callback)
        {
            var headers = new AssetDownloadRequestHeaders();
            var webRequest = UnityWebRequest.Head(RemoteUri);
            if (headers != null)
            {
                foreach (var pair in headers.Headers)
                {
                    webRequest.SetRequestHeader(pair.Key, pair.Value);
                }
            }

            var sendRequestAsyncOperation = webRequest.SendWebRequest();
            // Waits for both the operation to finish and a response code to be set, since
            // responseCode stays -1 until a response arrives.
            while (!sendRequestAsyncOperation.isDone || webRequest.responseCode == -1)
            {
                yield return null;
            }

            if (webRequest.responseCode == 200)
            {
                callback?.Invoke(webRequest.GetResponseHeaders());
            }
        }

        private IEnumerator RequestHeader(eRequestHeader header, Action<string> callback)
        {
            yield return RequestHeader(RequestHeaderHelper.EnumToString(header), callback);
        }

        /// <summary>
        /// Looks the header up by exact key in the response dictionary. A missing header, or a
        /// non-200 answer, yields an empty string.
        /// </summary>
        private IEnumerator RequestHeader(string header, Action<string> callback)
        {
            string headerValue = string.Empty;
            yield return RequestHeaders((dict) =>
            {
                if (dict.ContainsKey(header))
                    headerValue = dict[header];
            });

            callback?.Invoke(headerValue);
        }

        /// <summary>
        /// int.TryParse sets its out value to 0 on failure, so the -1 is overwritten: a missing or
        /// unparsable header reaches the callback as (false, 0). A length above int.MaxValue also
        /// fails to parse.
        /// </summary>
        public IEnumerator RequestContentLength(Action<bool, int> callback)
        {
            var headerValue = string.Empty;
            yield return RequestHeader(eRequestHeader.ContentLength, (length) => headerValue = length);

            int contentLength = -1;
            var success = int.TryParse(headerValue, out contentLength);
            callback?.Invoke(success, contentLength);
        }

        /// <summary>
        /// Only returns the Send enumerator. No work happens until whoever receives it iterates it.
        /// </summary>
        System.Collections.IEnumerator IAssetRequest.ProcessRequest()
        {
            return Send();
        }

        #endregion Public Static Methods

        #region Protected Methods

        /// <summary>
        /// Runs from Dispose at the end of OnComplete, which drops every subscriber after each
        /// send.
        /// </summary>
        protected virtual void OnDisposed()
        {
            m_OnCompleted = null;
            m_OnFailed = null;
            m_OnSucceeded = null;
            m_OnProgressUpdated = null;
        }

        /// <summary>
        /// Stores its result in m_ServerHash rather than returning it. A file named Manifest.json
        /// gets its hash through the singleton's server-hash coroutine. Any other path is made
        /// relative to the persistent root, stripped of a leading separator, and looked up in the
        /// server manifest once ManifestManager has initialized.
        /// </summary>
        protected IEnumerator GetServerHash(string path)
        {
            string filename = Path.GetFileName(path);
            if (filename.Equals("Manifest.json"))
            {
                yield return SingletonComponent<AssetDownloader>.Instance.RequestServerHashCoroutine
                    (this, (hash) => m_ServerHash = hash);
                yield break;
            }

            var relativePath = Files.PersistentAssets.AbsoluteToRelativePath(path);
            relativePath = relativePath.TrimStart(Path.DirectorySeparatorChar);
            yield return ManifestManager.WaitForInitialization;
            var hashInManifest = ManifestManager.ServerManifest.GetHash(relativePath);
            m_ServerHash = hashInManifest;
        }

        /// <summary>
        /// Fetches Content-Length with a HEAD request, converts it to megabytes and sets
        /// m_HasSufficientFreeSpace only if free space is strictly larger. With a size of 0, any
        /// positive free space passes.
        /// </summary>
        private IEnumerator CheckForFreeSpace()
        {
            // If the Content-Length header is missing or cannot be parsed, the size stays at 0:
            // a size the server does not give is not held against the device's free space.
            var fileSize = 0;
            yield return RequestContentLength((success, size) => {if (success) { fileSize = size; }});
            double fileSizeInMB = Utils.ConvertBytesToMegabytes(fileSize);

            var deviceFreeSpaceMB = Utils.GetPreciseDeviceFreeSpace();
            m_HasSufficientFreeSpace = deviceFreeSpaceMB > fileSizeInMB;
        }

        /// <summary>
        /// Sets m_HashMatchesServer from the local MD5 and the server hash that GetServerHash
        /// stores. A file that exists in streaming assets, or an empty server hash, counts as a
        /// match, so it will not be downloaded again.
        /// </summary>
        private IEnumerator CompareToServerHash()
        {
            var localPath = Files.GetLocalPath(RelativePath);
            if (!string.IsNullOrEmpty(localPath))
            {
                yield return GetServerHash(localPath);
            }

            var serverHash = m_ServerHash;
            var localHash = CryptographyHelper.MD5(localPath);

            // ignore hash comparison on a streaming asset
            if (Files.StreamingAssets.Exists(RelativePath) || string.IsNullOrEmpty(serverHash))
            {
                m_HashMatchesServer = true;
            }
            else
            {
                m_HashMatchesServer = CompareHashes(localHash, serverHash);
            }
        }

        /// <summary>
        /// When exactly one hash is null or empty the result is false. Otherwise the strings must
        /// match ordinally, case included, so "ABC" and "abc" do not match.
        /// </summary>
        [MustUseReturnValue]
        protected static bool CompareHashes(string localHash, string serverHash)
        {
            if (string.IsNullOrEmpty(serverHash) ^ string.IsNullOrEmpty(localHash))
                return false;
            return string.Equals(serverHash, localHash);
        }

        /// <summary>
        /// The main coroutine. Every path through it ends in OnComplete, unless the coroutine is
        /// stopped, as OnRequestAborted does, and in that case OnRequestAborted calls OnComplete
        /// itself.
        /// </summary>
        protected virtual IEnumerator Send()
        {
            // Clears the flags left by an earlier send, so a failed or cancelled request can run
            // again. Setting m_HasStarted next ends the not-started clause of keepWaiting.
            ResetState();
            m_HasStarted = true;
            if (string.IsNullOrEmpty(RelativePath))
            {
                OnFail(eFailReason.INVALID_REQUEST);
            }
            else
            {
                // start the download if we don't already have it or it's not up to date and we have space for it
                m_IsDownloading = true;
                // The stall timer starts here, before the HEAD requests, so their time counts
                // toward the first timeout.
                m_LastProgressUpdateTime = Time.time;

                bool didErrorOccur = false;
                var remoteUri = GetRemoteUri();
                var fileExistsLocally = Files.Exists(RelativePath);
                // The free-space HEAD request runs on every send, even when a current local copy
                // will make the GET unnecessary.
                yield return CheckForFreeSpace();
                if (fileExistsLocally)
                {
                    var localPath = Files.GetLocalPath(RelativePath);
                    // check the md5 and re-download if it doesn't match
                    if (!string.IsNullOrEmpty(localPath))
                    {
                       yield return  CompareToServerHash();
                    }
                }

                // A local file whose hash matches needs no GET: progress is set to 1 and success
                // is reported at once.
                if (fileExistsLocally && m_HashMatchesServer)
                {
                    m_Progress = 1f;
                    OnSuccess();
                }
                else if(m_HasSufficientFreeSpace)
                {
                    // The handler writes under the persistent root and calls
                    // OnDownloadHandlerMoveAsset to move the finished file into place.
                    m_DownloadHandler = new AssetDownloadHandler(Files.PersistentAssets.Path, RelativePath, OnDownloadHandlerMoveAsset);
                    m_UnityWebRequest = new UnityWebRequest(remoteUri, UnityWebRequest.kHttpVerbGET, m_DownloadHandler, null);
                    if (m_Headers != null)
                    {
                        var headers = m_Headers.Headers;
                        foreach (var pair in headers)
                        {
                            m_UnityWebRequest.SetRequestHeader(pair.Key, pair.Value);
                        }
                    }

                    // When the handler reports that it filled in request headers, this send is
                    // logged as resuming a download.
                    if (m_DownloadHandler.PopulateRequestHeader(m_UnityWebRequest))
                    {
                        Debudge.Log("AssetDownloader", "Resuming Request: " + RelativePath);
                    }

                    var sendRequestAsyncOperation = m_UnityWebRequest.SendWebRequest();
                    // The loop exits normally only when the operation is done, a response code is
                    // set, and m_Progress has reached 1. An error flag releases the third
                    // condition, and the error paths also break out directly.
                    while (!sendRequestAsyncOperation.isDone || m_UnityWebRequest.responseCode == -1 || (m_Progress < 1 && !didErrorOccur))
                    {
                        // Reachability is checked before each frame's wait, so losing the
                        // connection fails the request at once rather than waiting for a timeout.
                        if (!Reachability.IsInternetReachable)
                        {
                            OnFail(eFailReason.CANNOT_CONNECT_TO_INTERNET);
                            didErrorOccur = true;
                            break;
                        }

                        yield return null;

                        // Any code other than -1, 0, 200 or 206 fails the request. A 404, for
                        // example, ends it with INVALID_RESPONSE.
                        switch (m_UnityWebRequest.responseCode)
                        {
                            case ResponseCodes.NONE:
                            case ResponseCodes.CACHED:
                            case ResponseCodes.HTTP_OK:
                            case ResponseCodes.PARTIAL_CONTENT:
                                break;
                            default:
                                OnFail(eFailReason.INVALID_RESPONSE);
                                didErrorOccur = true;
                                break;
                        }

                        if (didErrorOccur)
                            break;

                        // Two timeouts are OR-ed. With the default 120 s, a request fails if
                        // progress has not risen for more than 120 s, or if more than 120 s in
                        // total, not necessarily in one stretch, have passed below 5 kbps.
                        bool isTimeoutExceeded = Time.time - m_LastProgressUpdateTime > m_TimeoutDuration;
                        if (m_DownloadHandler != null && m_DownloadHandler.EstimatedSpeed < POOR_CONNECTIVITY_THRESHOLD_KBPS)
                        {
                            // ResetState clears this counter, so time spent slow in an earlier
                            // Send does not count toward the timeout when the object is sent again.
                            m_TimeElapsedUnderPoorConnection += Time.deltaTime;
                        }

                        isTimeoutExceeded |= m_TimeElapsedUnderPoorConnection > m_TimeoutDuration;

                        // fail out if it's timed out
                        if (isTimeoutExceeded)
                        {
                            OnFail(eFailReason.TIME_OUT);
                            didErrorOccur = true;
                            break;
                        }

                        // While paused, the loop waits here between the timeout check and the
                        // progress update.
                        yield return m_WaitIfPaused;

                        // calculate the progress
                        if (m_DownloadHandler.ReceivedContentLength)
                            UpdateDownloadProgress();
                    }

                    if (didErrorOccur)
                    {
                        // Aborting the web request and disposing the handler follows every error
                        // path that broke out of the loop.
                        ClearRequestAndHandler();
                    }
                    else if (WasDownloadSuccessful(m_UnityWebRequest))
                    {
                        Debudge.LogFormat(DETAILED_DEBUDGE_TAG, "Completed {0} in {1} seconds", RelativePath, m_DownloadHandler.ElapsedTime);
                        OnSuccess();
                    }
                }
                else
                {
                    OnFail(eFailReason.DISK_FULL);
                }

                // Cleared before OnComplete so that keepWaiting is already false when the
                // completed callbacks run.
                m_IsDownloading = false;
            }

            OnComplete();
        }

        /// <summary>
        /// Progress only moves upward, and only a rise resets the stall timer. The callback runs
        /// before m_Progress is assigned, so a handler that reads Progress sees the previous value.
        /// Exceptions thrown here are not caught, unlike those from the other callbacks.
        /// </summary>
        private void UpdateDownloadProgress()
        {
            var progress = m_UnityWebRequest.downloadProgress;
            if (progress > m_Progress)
            {
                m_LastProgressUpdateTime = Time.time;
                if (m_OnProgressUpdated != null)
                {
                    if(m_Progress <= DownloadProgress.MAX)
                    {
                        m_OnProgressUpdated(this);   
                    }
                }
                m_Progress = progress;
            }
        }

        /// <summary>
        /// Clears the flags, the fail reason and the slow-connection timer. m_Progress and
        /// m_ServerHash are not touched here.
        /// </summary>
        protected virtual void ResetState()
        {
            m_HasStarted = false;
            m_IsDownloading = false;
            m_IsCancelled = false;
            m_HashMatchesServer = false;
            m_HasSufficientFreeSpace = false;
            m_FailReason = eFailReason.NONE;
            m_TimeElapsedUnderPoorConnection = 0;
        }

        protected virtual string GetRemoteUri()
        {
            return AssetLocator.GetRemoteUri(RelativePath);
        }

        protected virtual string GetPersistentUri()
        {
            return Files.PersistentAssets.RelativeToAbsolutePath(RelativePath);
        }

        protected virtual string GetStreamingUri()
        {
            return Files.StreamingAssets.RelativeToAbsolutePath(RelativePath);
        }

        /// <summary>
        /// Manifests are updated before the move, and the destination directory is created first.
        /// An existing destination is deleted because File.Move throws when its target already
        /// exists.
        /// </summary>
        protected virtual void OnDownloadHandlerMoveAsset(string source, string destination)
        {
            // Only a 200 or 206 answer is the file: the body of any other (an error page) is dropped.
            if (m_UnityWebRequest.responseCode != ResponseCodes.HTTP_OK && m_UnityWebRequest.responseCode != ResponseCodes.PARTIAL_CONTENT)
            {
                File.Delete(source);
                return;
            }

            UpdateManifests(destination);

            var directoryName = Path.GetDirectoryName(destination);
            Directory.CreateDirectory(directoryName);

            if (File.Exists(destination))
            {
                File.Delete(destination);
            }
            File.Move(source, destination);
        }
        
        /// <summary>
        /// Tests whether data begins with sequence. A null argument, or data shorter than sequence,
        /// gives false, and an empty sequence matches any non-null data. Example: {1,2,3} starts
        /// with {1,2}, but not with {2}.
        /// </summary>
        [MustUseReturnValue]
        protected static bool StartsWithSequence(byte[] data, byte[] sequence)
        {
            if (data == null || sequence == null || data.Length < sequence.Length)
                return false;

            for (var i = 0; i < sequence.Length; i++)
            {
                if (data[i] != sequence[i])
                    return false;
            }
            return true;
        }

        [MustUseReturnValue]
        protected static bool WasDownloadSuccessful(UnityWebRequest request)
        {
            // A null request counts as unsuccessful, never as an exception.
            if (request == null)
                return false;

            // A download counts as successful only if progress is about 1, there is no error, and
            // the code is 200, 206 (a resumed download) or 0.
            var downloadIndicator = Mathf.Approximately(request.downloadProgress, 1);
            var didReachHost = false;
            didReachHost |= request.responseCode == ResponseCodes.CACHED;
            didReachHost |= request.responseCode == ResponseCodes.HTTP_OK;
            didReachHost |= request.responseCode == ResponseCodes.PARTIAL_CONTENT;

            var didSucceed = true;
            didSucceed &= !request.HasError();
            didSucceed &= downloadIndicator;
            didSucceed &= didReachHost;

            return didSucceed;
        }

        /// <summary>
        /// Called from OnFail, so any failure, a cancel included, removes an existing persistent
        /// copy at RelativePath.
        /// </summary>
        protected void DeletePersistentDataFile()
        {
            if (!string.IsNullOrEmpty(this.RelativePath) && Files.PersistentAssets.Exists(this.RelativePath))
                Files.PersistentAssets.Delete(this.RelativePath);
        }

        /// <summary>
        /// The order matters: the singleton is told first, m_IsDownloading is cleared so that
        /// yielding coroutines resume, the completed callbacks fire, and only then does Dispose
        /// clear all subscribers.
        /// </summary>
        protected virtual void OnComplete()
        {
            SingletonComponent<AssetDownloader>.Instance.OnRequestCompleted(this);
            m_IsDownloading = false;
            InvokeHandledAction(m_OnCompleted);
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// Both messages go out at warning level, because LogErrorFormat routes to
        /// LogWarningFormat. The failed callbacks fire only after the reason is stored and the
        /// local file has been deleted.
        /// </summary>
        protected virtual void OnFail(eFailReason reason)
        {
            if (m_UnityWebRequest != null)
            {
                LogErrorFormat("Download failed ({0}): {1}", m_UnityWebRequest.url, reason);
            }
            else
            {
                LogErrorFormat("Download failed: {0}", reason);
            }

            m_FailReason = reason;
            m_IsDownloading = false;
            DeletePersistentDataFile();
            InvokeHandledAction(m_OnFailed);
        }

        protected virtual void OnSuccess()
        {
            m_IsDownloading = false;
            InvokeHandledAction(m_OnSucceeded);
        }

        /// <summary>
        /// Stopping Routine first means Send cannot reach its own OnComplete, so this method runs
        /// OnFail(CANCELLED), ClearRequestAndHandler and OnComplete itself. Setting cancelled and
        /// clearing started makes keepWaiting false. It returns whether a download was in progress
        /// when the call came.
        /// </summary>
        [MustUseReturnValue]
        protected virtual bool OnRequestAborted(AssetDownloader owner)
        {
            var wasDownloading = m_IsDownloading;
            if (Routine != null)
                owner.StopCoroutine(Routine);
            m_IsCancelled = true;
            m_HasStarted = false;
            m_IsDownloading = false;
            OnFail(eFailReason.CANCELLED);
            ClearRequestAndHandler();
            OnComplete();
            return wasDownloading;
        }

        #endregion Protected Methods

        #region Unity Overrides (Public)

        /// <summary>
        /// Returns the value fixed in the constructor, not one derived from the current
        /// RelativePath.
        /// </summary>
        public override int GetHashCode()
        {
            return m_HashCode;
        }

        public override string ToString()
        {
            return $"{this.GetType().Name}, IsChild:{IsChild} Current: {RelativePath}";
        }

        #endregion Unity Overrides (Public)

        #region Private Methods

        /// <summary>
        /// Acts only when the path lies under the persistent root, ManifestManager is initialized
        /// and the server manifest has a non-null entry for it. An existing local entry is
        /// refreshed from the server data, and a missing one is copied in from the server manifest.
        /// </summary>
        private static void UpdateManifests(string absolutePath)
        {
            var relativePath = Files.PersistentAssets.AbsoluteToRelativePath(absolutePath);
            if (!string.IsNullOrEmpty(relativePath))
            {
                relativePath = relativePath.TrimStart(Path.DirectorySeparatorChar);
                if (ManifestManager.IsInitialized)
                {
                    if (ManifestManager.ServerManifest.Contains(relativePath))
                    {
                        var serverData = ManifestManager.ServerManifest[relativePath];
                        if (serverData != null)
                        {
                            if (ManifestManager.LocalManifest.Contains(relativePath))
                            {
                                var localData = ManifestManager.LocalManifest[relativePath];
                                if (localData != null)
                                {
                                    localData.Update(serverData);
                                    ManifestManager.LocalManifest.Update(relativePath, localData, true);
                                }
                            }
                            else
                            {
                                ManifestManager.LocalManifest.AddFromServerManifest(relativePath, true);
                                // The new entry is not yet marked as on disk: Update marks it, as above.
                                ManifestManager.LocalManifest.Update(relativePath, ManifestManager.LocalManifest[relativePath], true);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Catches and logs any exception from a subscriber so that Send and OnComplete continue. A
        /// throw still stops the later handlers in the same multicast delegate, and a
        /// MissingReferenceException gets the destroyed-object message.
        /// </summary>
        private void InvokeHandledAction(Action<AssetDownloadRequest> action)
        {
            if (action != null)
            {
                try
                {
                    action(this);
                }
                catch (Exception exception)
                {
                    if (exception is MissingReferenceException)
                    {
                        LogErrorFormat(MISSING_REFERENCE_EXCEPTION_MESSAGE, exception);
                    }
                    else
                    {
                        LogException(exception);
                    }
                }
            }
        }

        bool IAssetRequest.AbortRequest(AssetDownloader owner)
        {
            return OnRequestAborted(owner);
        }

        /// <summary>
        /// Aborts and releases both objects and sets them to null, so a second call only clears the
        /// flag.
        /// </summary>
        private void ClearRequestAndHandler()
        {
            m_IsDownloading = false;
            if (m_UnityWebRequest != null)
            {
                m_UnityWebRequest.Abort();
                m_UnityWebRequest = null;
            }
            if (m_DownloadHandler != null)
            {
                m_DownloadHandler.Abort();
                m_DownloadHandler.Dispose();
                m_DownloadHandler = null;
            }
        }

        /// <summary>
        /// Despite its name, it logs at warning level under DEBUDGE_TAG.
        /// </summary>
        private static void LogErrorFormat(string format, params object[] parameters)
        {
            Debudge.LogWarningFormat(DEBUDGE_TAG, format, parameters);
        }

        private static void LogException(Exception exception)
        {
            Debudge.LogError(DEBUDGE_TAG, exception.ToString());
        }

        object ICloneable.Clone()
        {
            return Clone(RelativePath);
        }

        #endregion Private Methods

        #region Variables

        private string m_RelativePath;
        /// <summary>
        /// Added up in Send and compared against m_TimeoutDuration; ResetState sets it back to
        /// zero.
        /// </summary>
        private float m_TimeElapsedUnderPoorConnection; // seconds


        private AssetDownloadHandler m_DownloadHandler;

        private string m_ServerHash;

        private bool m_HasSufficientFreeSpace;

        private bool m_HashMatchesServer;

        /// <summary>
        /// Its headers are copied onto the GET request in Send.
        /// </summary>
        private AssetDownloadRequestHeaders m_Headers = new AssetDownloadRequestHeaders();


        #endregion Variables

        #region Constructors

        /// <summary>
        /// The first constructor takes an explicit hash code. The second derives it from the path,
        /// and throws if the path is null, because GetHashCode is called on it.
        /// </summary>
        protected AssetDownloadRequest(string relativeBundlePath, int hashcode)
        {
            m_RelativePath = relativeBundlePath;
            m_HashCode = hashcode;
        }

        protected AssetDownloadRequest(string relativeBundlePath)
            : this(relativeBundlePath, relativeBundlePath.GetHashCode())
        {
        }

        #endregion Constructors
    }
}
