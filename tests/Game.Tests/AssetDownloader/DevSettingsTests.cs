/*
 * Checks how EditorUtils.GetBundleUrl follows the saved bundle location, and how ErrorMessages
 * maps fail reasons to message keys and texts. With SERVER the URL equals the remote URI. With
 * CONFIG it is a file URL into folders read from a config.json two levels above
 * Application.dataPath, and the folder is chosen from the bundle's name.
 */
using System.IO;
using TelraTia.AssetDownloader;
using TelraTia.AssetDownloader.Settings;
using TelraTia.AssetDownloader.Utilities;
using UnityEngine;
using Xunit;

/// <summary>A11 the developer's bundle location, A12 the download failure texts.</summary>
public class DevSettingsTests : GameTest
{
  [Fact]
  public void Bundle_url_follows_the_saved_bundle_location()
  {
    AssetDownloaderPlayerSettings.BundleLocation = eBundleLocation.SERVER;
    Assert.Equal(AssetLocator.GetRemoteUri("Bundles/zone_1"), EditorUtils.GetBundleUrl("Bundles/zone_1"));

    // Written where CONFIG mode reads it and deleted in the finally block, so no later test finds
    // a stale config.
    string config = Path.GetFullPath(Path.Combine(Application.dataPath, "../../config.json"));
    File.WriteAllText(config, "{\"ZONE_BUNDLE_PATH\": \"/dev/zones\", \"STICKERS_BUNDLE_PATH\": \"/dev/stickers\", \"ACTIVITIES_BUNDLE_PATH\": \"/dev/acts\"}");
    try
    {
      AssetDownloaderPlayerSettings.BundleLocation = eBundleLocation.CONFIG;
      // Names starting with zone_stickers go to the stickers folder, other zone_ names to the
      // zones folder, and anything else to the activities folder; the Bundles/ prefix is dropped.
      Assert.Equal("file:///dev/stickers/zone_stickers", EditorUtils.GetBundleUrl("Bundles/zone_stickers"));
      Assert.Equal("file:///dev/zones/zone_1", EditorUtils.GetBundleUrl("Bundles/zone_1"));
      Assert.Equal("file:///dev/acts/pack", EditorUtils.GetBundleUrl("pack"));
    }
    finally { File.Delete(config); }
  }

  [Fact]
  public void Failure_reasons_map_to_their_message_and_others_to_the_unexpected_one()
  {
    Assert.Equal("ERROR_DOWNLOAD_TIMEOUT", ErrorMessages.GetErrorMessageKey(eFailReason.TIME_OUT));
    // INVALID_REQUEST has no message of its own and falls back to the unexpected-error key.
    Assert.Equal("ERROR_UNEXPECTED", ErrorMessages.GetErrorMessageKey(eFailReason.INVALID_REQUEST));
    foreach (eFailReason reason in new[] { eFailReason.NONE, eFailReason.CANCELLED, eFailReason.CANNOT_CONNECT_TO_INTERNET,
      eFailReason.DISK_FULL, eFailReason.INVALID_RESPONSE, eFailReason.TIME_OUT })
      Assert.NotEqual(ErrorMessages.GetErrorMessageKey(reason), ErrorMessages.GetDownloadFailureErrorMessage(reason)); // a text, not its key
    // DISK_FULL resolves to a full readable sentence rather than to its key.
    Assert.Equal("Not enough space on this device. Free some space and try again.", ErrorMessages.GetDownloadFailureErrorMessage(eFailReason.DISK_FULL));
  }
}
