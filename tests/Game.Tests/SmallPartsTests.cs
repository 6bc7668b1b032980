/*
 * Checks small game components one at a time, each built on a new GameObject with its fields
 * filled in place. The subjects are an atlas loaded from JSON and its sprite lookups, merging of
 * validation messages, notification equality, a debug button that deactivates itself, a reflection
 * scan for currency types, a tutorial bubble's text and skip button, and a pony level requirement
 * read from slot data.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// F18: the atlas lookups of TorriDex, validation messages, notifications and the debug button.
/// </summary>
public class SmallPartsTests : GameTest
{
  /// <summary>
  /// Two sprites and two resolutions whose lists hold the same names in opposite orders (scale 2:
  /// Pear, Apple; scale 0: Apple, Pear), so a lookup in the wrong list would return the other
  /// sprite.
  /// </summary>
  const string ATLAS = @"{ ""m_AtlasName"": ""Ponies"", ""m_Sprites"": [""Apple"", ""Pear""],
    ""m_Resolutions"": [
      { ""m_Scale"": 2, ""m_SpriteDataList"": { ""m_Values"": [ { ""name"": ""Pear"" }, { ""name"": ""Apple"" } ] } },
      { ""m_Scale"": 0, ""m_SpriteDataList"": { ""m_Values"": [ { ""name"": ""Apple"" }, { ""name"": ""Pear"" } ] } } ] }";

  [Fact]
  public void AtlasFindsSpritesByIndexInTheResolutionForTheScreen()
  {
    TorriDex atlas = new GameObject("Atlas").AddComponent<TorriDex>();
    // JsonUtility cannot create a MonoBehaviour, so the component is made first and its serialized
    // fields are then overwritten from the JSON.
    JsonUtility.FromJsonOverwrite(ATLAS, atlas);
    Assert.Equal(2, atlas.SpriteCount);
    Assert.Equal("Pear", atlas.GetSpriteDataByIndex(1).name);
    Assert.Equal("Apple", atlas.GetSpriteDataByIndex(0, 0).name);
    // At screen scale 1 only the last resolution (scale 0) fits.
    Assert.Equal(1, atlas.GetCurrentResolutionIndex());
    // SpriteDataList is read by position here; Apple comes first only in the scale 0 list, the
    // resolution chosen above.
    Assert.Equal("Apple", atlas.SpriteDataList[0].name);
    // Indexing a resolution's list by a name it lacks throws KeyNotFoundException rather than
    // returning null.
    Assert.Throws<KeyNotFoundException>(() => atlas.Resolutions[0].SpriteDataList["Plum"]);
  }

  [Fact]
  public void ValidationMergeAppendsInOrderAndIgnoresNull()
  {
    ValidationInfo info = new ValidationInfo();
    info.AddError("first");
    ValidationInfo other = new ValidationInfo();
    other.AddError("second");
    other.AddWarning("warn");
    other.AddLogMessage("log");
    // Merge appends the other info's errors after the existing ones and adds its warnings and log
    // messages to the matching lists; Merge(null) changes nothing.
    info.Merge(other);
    info.Merge(null);
    Assert.Equal(new[] { "first", "second" }, info.ErrorMessages);
    Assert.Equal(new[] { "warn" }, info.WarningMessages);
    Assert.Equal(new[] { "log" }, info.LogMessages);
    info.Clear();
    Assert.Empty(info.ErrorMessages);
  }

  [Fact]
  public void NotificationsAreEqualOnlyWithTheSameArgumentArray()
  {
    object[] args = { 1 };
    Assert.Equal(new sNotification("KEY", args), new sNotification("KEY", args));
    // Each params call builds its own one-element array, so equal contents still give unequal
    // notifications: the argument arrays compare by reference.
    Assert.NotEqual(new sNotification("KEY", 1), new sNotification("KEY", 1));
  }

  [Fact]
  public void DebugButtonHidesItselfOnWake()
  {
    // AddComponent on an active object runs Awake at once, so the deactivation is already visible
    // on the next line.
    DevDebugButton button = new GameObject("Debug").AddComponent<DevDebugButton>();
    Assert.False(button.gameObject.activeSelf);
  }

  [Fact] // V20: the type scan lists the concrete currencies by short name, the abstract ones left out
  public void TypeScanFindsConcreteCurrencies()
  {
    string[] names = null;
    Dictionary<string, string> assemblyNames = null;
    // Both arguments start null and are filled by the call: names with the short names of the
    // concrete ICurrency types, assemblyNames mapping each short name to a string that
    // Type.GetType resolves back to that type.
    PocketPonies.Utilities.EditorUtilities.ObtainTypeList<TelraTia.VirtualCurrencies.ICurrency>(ref names, ref assemblyNames);
    Assert.Contains("BitCurrency", names);
    Assert.Contains("BoostHPCurrency", names);
    Assert.DoesNotContain("BoostCurrency", names);
    Assert.Equal(typeof(GemCurrency), System.Type.GetType(assemblyNames["GemCurrency"]));
  }

  [Fact]
  public void FtuxBubbleShowsItsTextOnStartAndItsSkipButtonCallsBackThenHides()
  {
    VisualFtuxBubble bubble = new GameObject("Bubble").AddComponent<VisualFtuxBubble>();
    BoundedText text = new GameObject("Text").AddComponent<BoundedText>();
    UIButton skip = new GameObject("Skip").AddComponent<UIButton>();
    bubble.Set("m_BoundedText", text).Set("m_SkipButton", skip);
    int fired = 0;
    bubble.Initialize(() => fired++);

    // SetText only stores the text: the label stays empty and the skip button hidden until
    // StartText runs.
    bubble.SetText("Tap the pony!");
    Assert.Equal("", text.GetComponent<TextMesh>().text);
    Assert.False(skip.gameObject.activeSelf);
    bubble.StartText(false);
    Assert.Equal("Tap the pony!", text.GetComponent<TextMesh>().text);
    Assert.True(skip.gameObject.activeSelf);

    // Firing skip runs the callback once and hides the button; StartText(true) then shows the text
    // without bringing the button back.
    skip.OnButtonFire();
    Assert.Equal(1, fired);
    Assert.False(skip.gameObject.activeSelf);
    bubble.StartText(true);
    Assert.False(skip.gameObject.activeSelf);
  }

  [Fact] // F18: a mission slot's level requirement keeps the ponies at or above its level
  public void PonyLevelRequirementFromSlotData()
  {
    // The slot's Hashtable holds MinLevel as the string "3", read as the integer 3; with no
    // element key, no element requirement is made.
    var slot = new PocketPonies.Overworld.Requirement.PonyRequirementData(new System.Collections.Hashtable { { "MinLevel", "3" } });
    var requirement = slot.GetRequirementsOfType<PocketPonies.Overworld.Requirement.PonyLevelRequirement>().Single();
    Assert.Equal(3, requirement.MinLevel);
    Assert.Empty(slot.GetRequirementsOfType<PocketPonies.Overworld.Requirement.PonyElementRequirement>());

    PocketPonyLevellingManager.Instance.SetPonyLevel(ePocketPonyId.FLUTTERSHY, 4);
    var meeting = new HashSet<ePocketPonyId>();
    // IsRequirementMet is non-public, so it is called by reflection with two ponies and an empty
    // set that collects those meeting it: level 4 is at or above 3, so only the first pony is
    // added and the call returns true.
    object met = requirement.GetType().GetMethod("IsRequirementMet", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
      .Invoke(requirement, new object[] { new List<ePocketPonyId> { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE }, meeting });
    Assert.True((bool)met);
    Assert.Equal(new[] { ePocketPonyId.FLUTTERSHY }, meeting);
  }
}
