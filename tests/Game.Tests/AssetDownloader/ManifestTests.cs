/*
 * Exercises manifest syncing at launch and the downloads that follow from it, against AssetServer.
 * Each test seeds the persistent folder with Manifest.json, Local.json or partial Temp files,
 * publishes server content, then adds an AppLauncher and waits until ManifestManager has
 * initialized. Bulk syncs are awaited through ManifestManager.WaitForFileSynchronization. The
 * server's Received log shows which HEAD, GET and Range requests were made. Manifest.CreateOrLoad
 * rereads what was saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TelraTia.AssetDownloader;
using TelraTia.AssetDownloader.AssetBundles;
using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Manifest;
using TelraTia.AssetDownloader.Requests;
using TelraTia.Telemetry;
using UnityEngine;
using Xunit;

/// <summary>
/// Manifest sync at start, bulk downloads, .manifest contents and the language switch, against AssetServer.
/// </summary>
public class ManifestTests : GameTest
{
  const string EN = "Bundles/Android/ui_en.unity3d", FR = "Bundles/Android/ui_fr.unity3d", DE = "Bundles/Android/ui_de.unity3d";
  readonly AssetServer m_Server = new AssetServer();

  public override void Dispose()
  {
    m_Server.Dispose();
    // Restored here because one offline test sets NotReachable.
    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    base.Dispose();
  }

  static string Disk(string path) { return Files.PersistentAssets.RelativeToAbsolutePath(path); }
  static string Md5(string text) { return AssetServer.Md5(Encoding.UTF8.GetBytes(text)); }

  static void Write(string path, string text)
  {
    // File.WriteAllText does not create folders, so nested paths such as Temp/Data need their
    // folder made first.
    Directory.CreateDirectory(Path.GetDirectoryName(Disk(path)));
    File.WriteAllText(Disk(path), text);
  }

  /// <summary>Local.json listing the paths as downloaded with the hash.</summary>
  static void WriteLocal(string hash, params string[] paths)
  {
    // Every path gets the same hash and an exists flag written as the string "True", e.g.
    // WriteLocal(h, "Data/a.json") writes {"Data/a.json": {"hash": "h", "exists": "True"}}.
    Write("Local.json", "{" + string.Join(", ", paths.Select(p => $"\"{p}\": {{\"hash\": \"{hash}\", \"exists\": \"True\"}}")) + "}");
  }

  static void Launch()
  {
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    // RunUntil returns false after 10 s, so this assert turns a stalled launch into a failure
    // right here.
    Assert.True(AssetServer.RunUntil(() => ManifestManager.IsInitialized && !ManifestManager.IsInitializing));
  }

  static bool Synchronized()
  {
    bool done = false;
    // The coroutine runs on the downloader's instance and sets the flag only once the
    // synchronization instruction stops waiting.
    AssetDownloader.Instance.StartCoroutine(WaitForSynchronization(() => done = true));
    return AssetServer.RunUntil(() => done);
  }

  static IEnumerator WaitForSynchronization(Action then)
  {
    yield return ManifestManager.WaitForFileSynchronization;
    then();
  }

  static bool Fetch(string path)
  {
    bool succeeded = false;
    AssetDownloadRequest request = AssetDownloadRequest.CreateRequest(path);
    request.OnSucceeded += r => succeeded = true;
    request.StartDownload();
    // Only success ends the wait early; a failed request runs the full 10 s and returns false.
    return AssetServer.RunUntil(() => succeeded);
  }

  [Fact]
  public void A1_start_fetches_a_changed_server_manifest_and_loads_both_manifests()
  {
    // The disk copy of Manifest.json differs from the served one, so launch checks it with a HEAD
    // and replaces it byte for byte.
    Write("Manifest.json", "{}");
    WriteLocal(Md5("a"), "Data/a.json");
    byte[] manifest = m_Server.ServeWithManifest(("Data/a.json", "a"));

    Launch();

    Assert.Contains("HEAD Manifest.json", m_Server.Received);
    Assert.Equal(manifest, File.ReadAllBytes(Disk("Manifest.json")));
    Assert.True(ManifestManager.ServerManifest.Contains("Data/a.json"));
    Assert.True(ManifestManager.LocalManifest["Data/a.json"].Exists);
  }

  [Fact]
  public void A1_an_unchanged_manifest_is_not_fetched_and_offline_the_disk_copy_loads()
  {
    // Here the disk copy equals the served manifest, so the HEAD suffices and no GET follows.
    Write("Manifest.json", Encoding.UTF8.GetString(m_Server.ServeWithManifest(("Data/a.json", "a"))));
    Launch();
    Assert.DoesNotContain("GET Manifest.json", m_Server.Received);

    // With the server stopped, initializing again falls back to the disk copy and logs
    // SERVER_NOT_AVAILABLE with the remote URI.
    m_Server.Stop();
    EllaRix.Events.Clear();
    ManifestManager.InitializeManifest();
    Assert.True(AssetServer.RunUntil(() => !ManifestManager.IsInitializing));
    Assert.True(ManifestManager.ServerManifest.Contains("Data/a.json"));
    Assert.Contains(EllaRix.Events, e => e.Name == "SERVER_NOT_AVAILABLE" && e.Parameters.ContainsKey("RemoteUri"));

    // With no network, InitializeManifest returns already finished and initialized, without
    // waiting any frames.
    Application.internetReachability = NetworkReachability.NotReachable;
    ManifestManager.InitializeManifest();
    Assert.False(ManifestManager.IsInitializing);
    Assert.True(ManifestManager.IsInitialized);
  }

  [Fact]
  public void A2_start_downloads_the_outdated_files_in_bulk_and_marks_them()
  {
    m_Server.ServeWithManifest(("Data/a.json", "new a"), ("Data/b.json", "new b"));
    Write("Data/a.json", "old a");
    // a.json is stale on disk, b.json is listed but absent, and gone.json is listed locally but
    // missing from the server; the sync must still end with a and b new.
    WriteLocal(Md5("old a"), "Data/a.json", "Data/b.json", "Data/gone.json");

    Launch();

    Assert.True(Synchronized());
    Assert.Equal("new a", File.ReadAllText(Disk("Data/a.json")));
    Assert.Equal("new b", File.ReadAllText(Disk("Data/b.json")));
    LocalManifestData b = ManifestManager.LocalManifest["Data/b.json"];
    // After a good download the entry exists, is no longer downloading and carries the server
    // hash.
    Assert.True(b.Exists && !b.Downloading);
    Assert.Equal(Md5("new b"), b.Hash);
    Assert.Empty(ManifestManager.OutdatedFiles);
  }

  [Fact]
  public void A2_a_file_deleted_or_changed_after_its_sync_is_fetched_again_in_the_same_run()
  {
    m_Server.ServeWithManifest(("Data/a.json", "a"));
    WriteLocal(Md5("old a"), "Data/a.json");
    Launch();
    Assert.True(Synchronized());

    File.Delete(Disk("Data/a.json"));
    ManifestManager.UpdateFile("Data/a.json");
    Assert.True(Synchronized());
    Assert.Equal("a", File.ReadAllText(Disk("Data/a.json")));

    // A changed served file reaches the client only after the manifest is initialized again and a
    // new sync runs.
    m_Server.ServeWithManifest(("Data/a.json", "changed a"));
    ManifestManager.InitializeManifest();
    Assert.True(AssetServer.RunUntil(() => !ManifestManager.IsInitializing));
    Assert.True(Synchronized());
    Assert.Equal("changed a", File.ReadAllText(Disk("Data/a.json")));
  }

  [Fact]
  public void A2_the_flags_are_saved_and_a_file_that_failed_is_asked_for_at_the_next_start()
  {
    m_Server.ServeWithManifest(("Data/a.json", "a"), ("Data/c.json", "c"));
    m_Server.Served.Remove("Data/c.json");
    WriteLocal(Md5("old a"), "Data/a.json");
    Launch();
    Assert.True(Synchronized());
    // The flag is read back from the saved Local.json, not from memory.
    Assert.False(Manifest.CreateOrLoad<LocalManifest>()["Data/a.json"].Downloading);

    ManifestManager.LocalManifest.AddFromServerManifest("Data/c.json");
    // c.json is listed by the server manifest but answered with 404, so this sync fails for it.
    ManifestManager.UpdateFile("Data/c.json");
    Assert.True(Synchronized());
    Assert.False(Manifest.CreateOrLoad<LocalManifest>()["Data/c.json"].Downloading);

    // Restart runs ForgetManifests while stopped, so the next launch starts from the saved files
    // alone.
    Restart(AssetServer.ForgetManifests);
    Launch();
    Assert.True(Synchronized());
    // Two GETs: the failed UpdateFile attempt and one more at the restarted launch.
    Assert.Equal(2, m_Server.Received.Count(r => r == "GET Data/c.json"));
  }

  [Fact]
  public void A2_an_interrupted_sync_download_resumes_from_its_partial_file_with_a_range()
  {
    m_Server.ServeWithManifest(("Data/a.json", "0123456789"));
    // The entry is marked downloading and Temp holds the first 4 of 10 bytes, so launch asks for
    // bytes=4-. The server's 206 carries "456789", and the joined file is whole.
    Write("Local.json", $"{{\"Data/a.json\": {{\"hash\": \"{Md5("old a")}\", \"downloading\": \"True\"}}}}");
    Write("Temp/Data/a.json", "0123");

    Launch();

    Assert.True(Synchronized());
    Assert.Contains("GET Data/a.json bytes=4-", m_Server.Received);
    Assert.Equal("0123456789", File.ReadAllText(Disk("Data/a.json")));
  }

  [Fact]
  public void A2_a_bulk_counts_files_already_fetched_and_does_not_mark_failed_ones()
  {
    m_Server.ServeWithManifest(("Data/a.json", "a"), ("Data/b.json", "b"), ("Data/c.json", "c"));
    m_Server.Served.Remove("Data/c.json");
    Launch();
    // a.json is fetched on its own first, so the bulk below finds it already done.
    AssetDownloadRequest a = AssetDownloadRequest.CreateRequest("Data/a.json").StartDownload();
    Assert.True(AssetServer.RunUntil(() => a.IsComplete));
    ManifestManager.LocalManifest.AddFromServerManifest("Data/b.json");
    ManifestManager.LocalManifest.AddFromServerManifest("Data/c.json");

    ManifestManager.UpdateFiles(new[] { "Data/a.json", "Data/b.json", "Data/c.json" });

    Assert.True(Synchronized());
    Assert.True(ManifestManager.LocalManifest["Data/b.json"].Exists);
    // c.json got the 404, so its entry is not marked as existing.
    Assert.False(ManifestManager.LocalManifest["Data/c.json"].Exists);
  }

  [Fact]
  public void A2_files_the_local_manifest_lacks_are_fetched_and_each_file_start_names_its_request()
  {
    m_Server.ServeWithManifest(("Data/a.json", "a"), ("Data/b.json", "b"));
    Launch();
    Assert.True(Synchronized());
    List<AssetDownloadRequest> started = new List<AssetDownloadRequest>();

    // The callback receives each request as it starts, in the order the paths are given.
    ManifestManager.UpdateFiles(new[] { "Data/a.json", "Data/b.json" }, started.Add);

    Assert.True(Synchronized());
    Assert.Equal(new[] { "Data/a.json", "Data/b.json" }, started.Select(r => r.RelativePath));
    Assert.Equal("b", File.ReadAllText(Disk("Data/b.json")));
    Assert.True(ManifestManager.LocalManifest["Data/b.json"].Exists);
  }

  [Fact]
  public void A5_a_manifest_request_fetches_the_content_it_names_and_reuses_it_when_cached()
  {
    // The .manifest body is a JSON object naming the content path and its hash.
    string entry = $"{{\"path\": \"Data/pack.json\", \"hash\": \"{Md5("pack")}\"}}";
    m_Server.ServeWithManifest(("Data/pack.json", "pack"), ("Data/pack.manifest", entry));
    Launch();

    Assert.True(Fetch("Data/pack.manifest"));
    Assert.Equal("pack", File.ReadAllText(Disk("Data/pack.json")));
    Assert.Equal(entry, File.ReadAllText(Disk("Data/pack.manifest")));
    // The .manifest is kept under its own name, with no __NEW copy left beside it.
    Assert.False(File.Exists(Disk("Data/pack.manifest__NEW")));
    Assert.True(ManifestManager.LocalManifest["Data/pack.json"].Exists);

    // The second time the .manifest is a cache hit: no "__NEW" file, the content is still started.
    Assert.True(Fetch("Data/pack.manifest"));
  }

  [Fact]
  public void A6_a_language_switch_fetches_the_other_languages_bundles_and_the_next_starts_from_it()
  {
    m_Server.ServeWithManifest((EN, "en"), (FR, "fr"), (DE, "de"));
    Launch();
    Assert.True(Fetch(EN));
    Assert.NotNull(AssetBundleCollection.Load(EN));

    var request = new LanguageChangeRequest("fr");
    request.StartDownload();
    Assert.True(AssetServer.RunUntil(() => !request.keepWaiting));

    Assert.True(request.IsComplete);
    Assert.Equal("fr", File.ReadAllText(Disk(FR)));
    // ReplaceAssets unloads the starting language's bundle.
    request.ReplaceAssets();
    Assert.Null(AssetBundleCollection.GetLoadedBundle(EN));
    // Fetched bundles are listed as on disk, so the next switch (from FR, the language the switch's caller sets) finds them.
    Assert.Contains(FR, AssetBundleCollection.DownloadedBundles);
    LocalizationManager.Instance.Language = request.TargetLangaugeCode;
    Assert.NotNull(AssetBundleCollection.Load(FR));
    var toDe = new LanguageChangeRequest("de");
    toDe.StartDownload();
    Assert.True(AssetServer.RunUntil(() => !toDe.keepWaiting));
    toDe.ReplaceAssets();
    Assert.Equal("fr", toDe.StartingLanguageCode);
    Assert.Null(AssetBundleCollection.GetLoadedBundle(FR));
    // DeleteNewBundles on the first request removes the FR file it fetched.
    request.DeleteNewBundles();
    Assert.False(File.Exists(Disk(FR)));
  }

  [Fact]
  public void A6_a_switch_to_bundles_already_on_disk_ends_at_once()
  {
    Write(FR, "fr");
    WriteLocal(Md5("en"), EN);
    Launch();

    var request = new LanguageChangeRequest("fr");
    request.StartDownload();
    // FR is already on disk and EN is listed locally, so two frames are enough for the switch to
    // end complete.
    Frames(2);

    Assert.False(request.keepWaiting);
    Assert.True(request.IsComplete);
  }
}
