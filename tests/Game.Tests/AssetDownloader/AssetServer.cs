using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using TelraTia.AssetDownloader.Manifest;
using UnityEngine;

/// <summary>
/// A file server on 127.0.0.1 at a free port (a missing file gets a 404 with an error page); GAME_REMOTE_ORIGIN points the configured remote host at it.
/// It also clears ManifestManager's static state, as a new process would have it.
/// </summary>
public sealed class AssetServer : IDisposable
{
  public readonly Dictionary<string, byte[]> Served = new Dictionary<string, byte[]>();
  /// <summary>"METHOD path" of each request received, then its Range if it has one.</summary>
  public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
  readonly HttpListener m_Listener = new HttpListener();

  public AssetServer()
  {
    int port = FreePort();
    m_Listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    m_Listener.Start();
    m_Listener.BeginGetContext(Serve, null);
    Environment.SetEnvironmentVariable("GAME_REMOTE_ORIGIN", $"http://127.0.0.1:{port}");
    ForgetManifests();
  }

  /// <summary>Clears ManifestManager's static state, as a new process has it.</summary>
  public static void ForgetManifests()
  {
    foreach (string field in new[] { "m_IsInitialized", "m_IsInitializing", "m_BulkRequest" })
      typeof(ManifestManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
  }

  static int FreePort()
  {
    var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
    l.Start();
    int port = ((IPEndPoint)l.LocalEndpoint).Port;
    l.Stop();
    return port;
  }

  public static string Md5(byte[] data) { return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(); }

  /// <summary>Serves the files and a Manifest.json listing them with their hashes.</summary>
  public byte[] ServeWithManifest(params (string path, string text)[] files)
  {
    foreach (var (path, text) in files) Served[path] = Encoding.UTF8.GetBytes(text);
    string entries = string.Join(", ", files.Select(f => $"\"{f.path}\": {{\"hash\": \"{Md5(Served[f.path])}\", \"date\": \"2020-01-01\"}}"));
    return Served["Manifest.json"] = Encoding.UTF8.GetBytes("{" + entries + "}");
  }

  void Serve(IAsyncResult result)
  {
    if (!m_Listener.IsListening) return;
    HttpListenerContext context = m_Listener.EndGetContext(result);
    m_Listener.BeginGetContext(Serve, null);
    string path = context.Request.Url.AbsolutePath.Substring($"/{Application.version}/dev/".Length);
    string range = context.Request.Headers["Range"];
    Received.Enqueue(context.Request.HttpMethod + " " + path + (range != null ? " " + range : ""));
    // A missing file is answered as web servers do: 404 with an error page.
    bool found = Served.TryGetValue(path, out byte[] body);
    if (!found) { context.Response.StatusCode = 404; body = Encoding.UTF8.GetBytes("<html><body>404 Not Found</body></html>"); }
    else context.Response.AddHeader("ETag", "\"" + Md5(body) + "\"");
    if (range != null && found)
    {
      body = body.Skip(int.Parse(range.Substring(6).TrimEnd('-'))).ToArray();
      context.Response.StatusCode = 206;
    }
    context.Response.ContentLength64 = body.Length;
    if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
  }

  /// <summary>Runs frames until the condition holds (the transfers run on other threads), at most 10 s.</summary>
  public static bool RunUntil(Func<bool> done)
  {
    DateTime end = DateTime.Now.AddSeconds(10);
    while (!done() && DateTime.Now < end) { EngineLoop.RunFrames(1); System.Threading.Thread.Sleep(2); }
    return done();
  }

  public void Stop() { m_Listener.Stop(); }

  /// <summary>Answers again after Stop.</summary>
  public void Start() { m_Listener.Start(); m_Listener.BeginGetContext(Serve, null); }

  public void Dispose()
  {
    m_Listener.Stop();
    Environment.SetEnvironmentVariable("GAME_REMOTE_ORIGIN", null);
  }
}
