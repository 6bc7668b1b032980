using System.Collections.Generic;
using System.IO;
using TelraTia.AssetDownloader.DLC;
using UnityEngine;
using Xunit;

/// <summary>
/// The DLC key lookup: a structure key (nested objects flattened to dotted keys) names a path key, which
/// names the asset path.
/// </summary>
public class DLCTests : GameTest
{
  readonly string m_BundledRoot = Resources.Root;
  readonly List<string> m_Warnings = new List<string>();

  public DLCTests()
  {
    Application.logMessageReceived += OnLog;
  }

  void OnLog(string message, string stackTrace, LogType type)
  {
    if (type == LogType.Warning) m_Warnings.Add(message);
  }

  /// <summary>Resources read from a folder of the test's own with these two configs.</summary>
  void UseConfigs(string structure, string paths)
  {
    Resources.Root = Path.Combine(DataDir, "Resources");
    Directory.CreateDirectory(Path.Combine(Resources.Root, "Configs"));
    File.WriteAllText(Path.Combine(Resources.Root, "Configs", "DLCStructure.json"), structure);
    File.WriteAllText(Path.Combine(Resources.Root, "Configs", "DLCPaths.json"), paths);
  }

  public override void Dispose()
  {
    Application.logMessageReceived -= OnLog;
    Resources.Root = m_BundledRoot;
    base.Dispose();
  }

  [Fact]
  public void A10_the_bundled_configs_load_and_an_unknown_key_gives_an_empty_path_with_a_warning()
  {
    FileManager.Load();

    Assert.Equal(string.Empty, FileManager.GetPath("ui.icons.star"));
    Assert.Contains("[AssetManager_DLC] Key ui.icons.star not found in DLC Structure!", m_Warnings);
  }

  [Fact]
  public void A10_a_key_goes_through_the_structure_then_the_paths()
  {
    UseConfigs("{\"ui\": {\"icons\": {\"star\": \"STAR\", \"moon\": \"MOON\", \"blank\": \"BLANK\", \"count\": 3}}, \"top\": \"STAR\"}",
      "{\"STAR\": \"Art/star.png\", \"BLANK\": \"\"}");
    FileManager.Load();

    Assert.Equal("Art/star.png", FileManager.GetPath("ui.icons.star"));
    // Only string leaves are kept: a number, a top-level value and an inner object are not keys.
    Assert.Equal(new[] { "ui.icons.blank", "ui.icons.moon", "ui.icons.star" }, StructureKeys());
    // A path key missing from the paths, or there with an empty value, gives an empty path.
    Assert.Equal(string.Empty, FileManager.GetPath("ui.icons.moon"));
    Assert.Equal(string.Empty, FileManager.GetPath("ui.icons.blank"));
    Assert.Contains("[AssetManager_DLC] Path Key MOON not found in DLC Paths!", m_Warnings);
    Assert.Contains("[AssetManager_DLC] Path Key BLANK not found in DLC Paths!", m_Warnings);

    // A new Load replaces the earlier entries.
    UseConfigs("{\"ui\": {\"icons\": {\"star\": \"STAR\"}}}", "{\"STAR\": \"Art/star2.png\"}");
    FileManager.Load();
    Assert.Equal("Art/star2.png", FileManager.GetPath("ui.icons.star"));
    Assert.Equal(string.Empty, FileManager.GetPath("ui.icons.moon"));
  }

  static List<string> StructureKeys()
  {
    StructureConfiguration structure = ScriptableObject.CreateInstance<StructureConfiguration>();
    structure.Load();
    return new List<string>(structure);
  }
}
