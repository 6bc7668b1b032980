// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine), handed on to HttpClient. The transfer runs
// in the background; its headers, data and end reach the download handler on the main thread whenever the game
// reads the request's state. Setting GAME_REMOTE_ORIGIN (e.g. http://127.0.0.1:8080) sends https requests for
// that host to that scheme and port (a local test server).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
  public class UnityWebRequest
  {
    public const string kHttpVerbGET = "GET";
    public const string kHttpVerbHEAD = "HEAD";

    static readonly HttpClient s_Client = new HttpClient();

    readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
    readonly ConcurrentQueue<Action> m_Pending = new ConcurrentQueue<Action>();
    readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
    Dictionary<string, string> m_ResponseHeaders;
    UnityWebRequestAsyncOperation m_Operation;
    long m_ResponseCode = -1;
    bool m_IsNetworkError;

    /// <summary>
    /// The uploadHandler argument is ignored and no request body is sent, unlike Unity, which
    /// uploads the handler's data.
    /// </summary>
    public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, object uploadHandler)
    {
      this.url = url;
      this.method = method;
      this.downloadHandler = downloadHandler;
    }

    public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD, null, null); }

    public string url { get; }
    public string method { get; }
    public DownloadHandler downloadHandler { get; }
    public long responseCode { get { Pump(); return m_ResponseCode; } }
    public bool isNetworkError { get { Pump(); return m_IsNetworkError; } }
    public float downloadProgress { get { Pump(); return downloadHandler != null ? downloadHandler.Progress : 0f; } }

    public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }

    public Dictionary<string, string> GetResponseHeaders()
    {
      Pump();
      return m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders, StringComparer.OrdinalIgnoreCase);
    }

    public UnityWebRequestAsyncOperation SendWebRequest()
    {
      m_Operation = new UnityWebRequestAsyncOperation(this);
      Task.Run(Transfer);
      return m_Operation;
    }

    /// <summary>
    /// Abort only cancels the transfer, and Pump then hands nothing more on, so the operation is
    /// never marked done. In Unity, an aborted request ends as done with an error.
    /// </summary>
    public void Abort() { m_Cancel.Cancel(); }

    /// <summary>The URL actually called: GAME_REMOTE_ORIGIN gives the scheme and port for its host.</summary>
    static Uri Resolve(string url)
    {
      UriBuilder builder = new UriBuilder(url);
      string origin = Environment.GetEnvironmentVariable("GAME_REMOTE_ORIGIN");
      if (!string.IsNullOrEmpty(origin))
      {
        Uri o = new Uri(origin);
        if (string.Equals(o.Host, builder.Host, StringComparison.OrdinalIgnoreCase)) { builder.Scheme = o.Scheme; builder.Port = o.Port; }
      }
      return builder.Uri;
    }

    async Task Transfer()
    {
      try
      {
        HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), Resolve(url));
        foreach (KeyValuePair<string, string> pair in m_RequestHeaders)
          if (!message.Headers.TryAddWithoutValidation(pair.Key, pair.Value)) message.Content?.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
        using HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token);
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
        long length = response.Content.Headers.ContentLength ?? 0;
        m_Pending.Enqueue(() => { m_ResponseHeaders = headers; m_ResponseCode = (long)response.StatusCode; downloadHandler?.OnContentLength(length); });
        if (method != kHttpVerbHEAD)
        {
          using System.IO.Stream body = await response.Content.ReadAsStreamAsync(m_Cancel.Token);
          byte[] buffer = new byte[64 * 1024];
          int read;
          while ((read = await body.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
          {
            byte[] chunk = buffer.Take(read).ToArray();
            m_Pending.Enqueue(() => downloadHandler?.OnData(chunk, chunk.Length));
          }
        }
        m_Pending.Enqueue(() => { downloadHandler?.OnComplete(); m_Operation.Complete(); });
      }
      catch (Exception)
      {
        // A connection failure ends the request with a network error and no response (code 0).
        m_Pending.Enqueue(() => { m_IsNetworkError = true; m_ResponseCode = 0; m_Operation.Complete(); });
      }
    }

    /// <summary>Hands what the transfer has received to the handler, on the calling (main) thread.</summary>
    internal void Pump()
    {
      while (!m_Cancel.IsCancellationRequested && m_Pending.TryDequeue(out Action step)) step();
    }
  }

  public class UnityWebRequestAsyncOperation : AsyncOperation
  {
    internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    public UnityWebRequest webRequest { get; }
    public new bool isDone { get { webRequest.Pump(); return base.isDone; } }
  }
}
