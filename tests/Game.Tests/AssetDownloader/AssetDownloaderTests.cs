/*
 * Drives AssetDownloadRequest end to end against the AssetServer on loopback. Each test publishes
 * a file and a one-entry Manifest.json, initializes ManifestManager, starts a request and runs
 * engine frames until it stops waiting. It then checks the persistent assets folder, Local.json or
 * FailReason. The server is built with each test instance, and building it clears
 * ManifestManager's static state, so no manifest carries over between tests. Dispose stops the
 * server and unsets GAME_REMOTE_ORIGIN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TelraTia.AssetDownloader;
using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Manifest;
using TelraTia.AssetDownloader.Requests;
using UnityEngine;
using Xunit;

/// <summary>
/// The downloader against a file server on 127.0.0.1 (GAME_REMOTE_ORIGIN gives its port).
/// </summary>
public class AssetDownloaderTests : GameTest
{
  /// <summary>
  /// xUnit creates a new class instance for each test, so each test gets its own server on a fresh
  /// free port.
  /// </summary>
  readonly AssetServer m_Server = new AssetServer();
  /// <summary>
  /// Serve looks paths up on every request, so adding or removing entries here changes the very
  /// next answer.
  /// </summary>
  Dictionary<string, byte[]> m_Served { get { return m_Server.Served; } }

  static string Md5(byte[] data) { return AssetServer.Md5(data); }

  /// <summary>
  /// Replaces Manifest.json with a one-entry manifest, so only this path is listed. When hash is
  /// given it is listed instead of the MD5 of content.
  /// </summary>
  void ServeWithManifest(string path, byte[] content, string hash = null)
  {
    m_Served[path] = content;
    m_Served["Manifest.json"] = Encoding.UTF8.GetBytes($"{{\"{path}\": {{\"hash\": \"{hash ?? Md5(content)}\", \"date\": \"2020-01-01\"}}}}");
    ManifestManager.InitializeManifest();
    // RunUntil gives up after 10 s without failing, so a stalled initialization shows up only in
    // the later asserts.
    RunUntil(() => !ManifestManager.IsInitializing);
  }

  static void RunUntil(Func<bool> done) { AssetServer.RunUntil(done); }

  /// <summary>
  /// StartDownload returns the request itself. The wait ends on success and failure alike, so
  /// callers check IsComplete or FailReason.
  /// </summary>
  static AssetDownloadRequest Download(string path)
  {
    AssetDownloadRequest request = AssetDownloadRequest.CreateRequest(path).StartDownload();
    RunUntil(() => !request.keepWaiting);
    return request;
  }

  public override void Dispose()
  {
    m_Server.Dispose();
    base.Dispose();
  }

  [Fact]
  public void A3_a_file_downloads_verifies_and_lands_with_local_json_updated()
  {
    byte[] content = Encoding.UTF8.GetBytes("{\"ponies\": 3}");
    ServeWithManifest("Data/ponies.json", content);

    AssetDownloadRequest request = Download("Data/ponies.json");

    Assert.True(request.IsComplete);
    Assert.Equal(content, Files.PersistentAssets.ReadAllBytes("Data/ponies.json"));
    Assert.Contains("Data/ponies.json", File.ReadAllText(Files.PersistentAssets.RelativeToAbsolutePath("Local.json")));
    // The download is written under Temp/ first, and no copy may remain there once it has landed.
    Assert.False(File.Exists(Files.PersistentAssets.RelativeToAbsolutePath("Temp/Data/ponies.json")));
  }

  [Fact]
  public void A3_a_partial_file_with_no_local_json_entry_is_dropped_and_the_file_comes_whole()
  {
    byte[] content = Encoding.UTF8.GetBytes("0123456789abcdefghij");
    ServeWithManifest("Data/resume.json", content);
    string temp = Files.PersistentAssets.RelativeToAbsolutePath("Temp/Data/resume.json");
    Directory.CreateDirectory(Path.GetDirectoryName(temp));
    // An 8-byte prefix sits where an interrupted download leaves its partial file, while
    // Local.json has no entry for the path.
    File.WriteAllBytes(temp, content.Take(8).ToArray());

    Assert.True(Download("Data/resume.json").IsComplete);
    Assert.Equal(content, Files.PersistentAssets.ReadAllBytes("Data/resume.json"));
  }

  [Fact]
  public void A3_a_local_copy_with_the_wrong_hash_is_downloaded_again()
  {
    byte[] content = Encoding.UTF8.GetBytes("new");
    ServeWithManifest("Data/stale.json", content);
    string local = Files.PersistentAssets.RelativeToAbsolutePath("Data/stale.json");
    Directory.CreateDirectory(Path.GetDirectoryName(local));
    // The MD5 of this local copy differs from the hash listed for the served "new" bytes.
    File.WriteAllText(local, "old");

    Assert.True(Download("Data/stale.json").IsComplete);
    Assert.Equal("new", File.ReadAllText(local));
  }

  [Fact]
  public void A3_a_missing_file_and_no_server_fail_with_their_reasons()
  {
    ServeWithManifest("Data/missing.json", new byte[] { 1, 2 });
    // The manifest still lists the path, so the request is sent and meets the server's 404 page.
    m_Served.Remove("Data/missing.json");
    Assert.Equal(eFailReason.INVALID_RESPONSE, Download("Data/missing.json").FailReason);
    // The error page is not taken for the file: nothing is recorded, and once the file is back it comes whole.
    Assert.False(ManifestManager.LocalManifest.Contains("Data/missing.json"));
    m_Served["Data/missing.json"] = new byte[] { 1, 2 };
    Assert.True(Download("Data/missing.json").IsComplete);
    Assert.Equal(new byte[] { 1, 2 }, Files.PersistentAssets.ReadAllBytes("Data/missing.json"));

    m_Server.Stop();
    // With no answer the response code is 0 and progress never reaches 1: the request times out, each time it is sent.
    AssetDownloadRequest request = AssetDownloadRequest.CreateRequest("Data/there.json");
    // A short timeout keeps each of the three failing attempts quick; the same request object is
    // started again each time.
    request.TimeoutDuration = 1;
    for (int attempt = 0; attempt < 3; attempt++)
    {
      request.StartDownload();
      RunUntil(() => !request.keepWaiting);
      Assert.Equal(eFailReason.TIME_OUT, request.FailReason);
    }
    Assert.False(Files.PersistentAssets.Exists("Data/there.json"));
    // Sent again once the server answers, the request has its whole time again.
    m_Served["Data/there.json"] = new byte[] { 3 };
    // Start reopens the listener on the same prefix, so the existing request needs no rebuilding.
    m_Server.Start();
    request.StartDownload();
    RunUntil(() => !request.keepWaiting);
    Assert.True(request.IsComplete);
  }

  [Fact]
  public void A3_an_aborted_download_fails_as_cancelled_and_whoever_waits_on_it_goes_on()
  {
    ServeWithManifest("Data/ponies.json", new byte[] { 1 });
    AssetDownloadRequest request = AssetDownloadRequest.CreateRequest("Data/ponies.json").StartDownload();
    bool waited = false;
    // WaitFor yields the request itself, so the coroutine resumes only once the request stops
    // waiting.
    AssetDownloader.Instance.StartCoroutine(WaitFor(request, () => waited = true));

    AssetDownloader.Instance.AbortAllRequests(false);

    RunUntil(() => waited);
    Assert.True(waited);
    Assert.Equal(eFailReason.CANCELLED, request.FailReason);
  }

  static IEnumerator WaitFor(AssetDownloadRequest request, Action then)
  {
    yield return request;
    then();
  }

  [Fact]
  public void A4_a_texture_request_reads_the_downloaded_image()
  {
    byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAYAAAC56t6BAAAAEklEQVR4nGNgYGD4z8DAwMAAAAkIAQHL0vH6AAAAAElFTkSuQmCC");
    ServeWithManifest("Art/pony.png", png);

    // The cast holds only if CreateRequest picked a texture request for the .png path.
    var request = (TextureDownloadRequest)Download("Art/pony.png");

    Texture2D texture = request.GetRequestContents();
    Assert.Equal(2, texture.width);
    Assert.Equal(3, texture.height);
  }

  [Fact]
  public void A7_a_downloaded_bundle_is_loaded_once_and_found_by_an_async_load()
  {
    // The file is served under the Android bundle folder while the request names only the bundle;
    // CreateRequest adds the folder, as A8 checks.
    ServeWithManifest("Bundles/Android/zone.unity3d", new byte[] { 7, 7 });

    var request = (BundleDownloadRequest)Download("zone.unity3d");

    AssetBundle bundle = request.GetRequestContents();
    Assert.NotNull(bundle);
    // A load request on the same path is done at once and returns the very bundle already loaded.
    var load = new AsyncBundleLoadRequest(request.RelativePath);
    Assert.False(load.keepWaiting);
    Assert.Same(bundle, load.Get());
  }

  [Fact]
  public void A8_urls_carry_version_and_platform_bundle_folder()
  {
    // The expected URI is the host, then Application.version, then the dev folder, then the
    // relative path.
    Assert.Equal($"https://127.0.0.1/{Application.version}/dev/Data/a.json", AssetLocator.GetRemoteUri("Data/a.json"));
    Assert.Equal("Bundles/Android/zone.unity3d", AssetDownloadRequest.CreateRequest("zone.unity3d").RelativePath);
    Assert.IsType<TextDownloadRequest>(AssetDownloadRequest.CreateRequest("x.json"));
  }

  [Fact]
  public void A9_file_hashes_are_lowercase_hex_and_empty_for_a_missing_file()
  {
    string file = Path.Combine(DataDir, "hash.txt");
    File.WriteAllText(file, "abc");
    Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptographyHelper.MD5(file));
    // A path with no file gives an empty string instead of an exception.
    Assert.Equal(string.Empty, CryptographyHelper.SHA256(Path.Combine(DataDir, "none")));
  }
}
