using System.Collections;
using System.Collections.Generic;
using PocketPonies.Discord;
using PocketPonies.MysteryBoxes.Probabilities;
using PocketPonies.Overworld;
using PocketPonies.Overworld.Utilities;
using UnityEngine;
using Xunit;

/// <summary>OverworldUtilities: the dialog name chain, the dialog reset over the locations, screen and camera-space checks, entities from templates.</summary>
public class OverworldUtilitiesTests : GameTest
{
  static string Name(string npc, int stage, bool first = true) { return OverworldUtilities.GetDialogObjectName(npc, stage, first); }

  [Fact] // the FTUX flags decide the dialog in order; past them each character plays its stage's dialog
  public void Dialog_names_follow_the_FTUX_flags_then_the_stage()
  {
    SaveManager save = SaveManager.Instance;
    Assert.Equal("TWILIGHT_SPARKLE_StageWelcomeFTUX_Start", Name("TWILIGHT_SPARKLE", 1, false));
    MysteryBoxProbabilityManager.Instance.Set("m_MysteryBoxAttemptCount", 1);
    Assert.Equal("TWILIGHT_SPARKLE_Stage1FTUX_End", Name("TWILIGHT_SPARKLE", 1, false));
    save.HasSeenDioramaPonyRevealFTUX = true;
    Assert.Equal("TWILIGHT_SPARKLE_StageFarewellFTUX_Start", Name("TWILIGHT_SPARKLE", 1, false));

    save.Hallway1FTUX = false;
    Assert.Equal("TWILIGHT_SPARKLE_StageIngameFTUX_Start", Name("TWILIGHT_SPARKLE", 1, false));
    save.TwilightSparkleChallengeDialogFTUX = false;
    Assert.Equal("TWILIGHT_SPARKLE_StageIngameFTUX_End", Name("TWILIGHT_SPARKLE", 1));
    save.TwilightSparklePostChallengeFTUX = false;
    Assert.Equal("APPLEJACK_Stage2_End", Name("APPLEJACK", 2, false));
  }

  [Fact] // Discord plays his start dialog once a visit (first appearance, then the stock ones, then at random) and, once played, a replay dialog; the counters are saved
  public void Discord_dialogs_advance_the_saved_counters()
  {
    SaveManager.Instance.Hallway1FTUX = SaveManager.Instance.TwilightSparkleChallengeDialogFTUX = SaveManager.Instance.TwilightSparklePostChallengeFTUX = false;
    Assert.Equal("DISCORD_StageFirstAppearance_Start", Name("DISCORD", 3));
    Assert.Equal("", Name("DISCORD", 3));

    Restart();
    DiscordEventProgression discord = DiscordEventProgression.Instance;
    Assert.True(discord.HasPlayedStartDialog);
    discord.HasPlayedStartDialog = false;
    Assert.Equal("DISCORD_StageStart1_Start", Name("DISCORD", 3));
    Assert.Equal(2, discord.DiscordStartDialogCount);
    discord.HasPlayedStartDialog = false;
    discord.DiscordStartDialogCount = 5;
    Assert.Matches("^DISCORD_StageStart[123]_Start$", Name("DISCORD", 3));
    Assert.Equal(5, discord.DiscordStartDialogCount);

    SaveManager.Instance.Save("Discord_PlayCount", 1);
    Assert.Equal("DISCORD_StageReturn0_Start", Name("DISCORD", 3));
    Assert.True(discord.HasPlayedReplayDialog);
    Assert.Equal(1, discord.DiscordReplayDialogCount);
    Assert.Equal("", Name("DISCORD", 3));
  }

  [Fact] // the reset clears every character's FTUX dialogs and the stage dialogs of each challenge's missions in the locations' data
  public void Reset_dialogs_clears_the_FTUX_and_mission_stage_dialogs()
  {
    string[] cleared = { "RARITY_StageWelcomeFTUX_Start", "DISCORD_StageIngameFTUX_End", "TWILIGHT_SPARKLE_Stage0_Start", "TWILIGHT_SPARKLE_Stage1_End", "RAINBOW_DASH_Stage0_End" };
    foreach (string key in cleared) SaveManager.Instance.Save(key, true);
    SaveManager.Instance.Save("RAINBOW_DASH_Stage1_Start", true);

    OverworldUtilities.ResetDialogs();
    foreach (string key in cleared) Assert.False(SaveManager.Instance.Load(key, true), key);
    Assert.True(SaveManager.Instance.Load("RAINBOW_DASH_Stage1_Start", false));
  }

  [Fact] // an x position is on screen inside the orthographic camera's width, less the padding on each side; points move between the main and GUI cameras' worlds
  public void On_screen_checks_and_camera_space_conversion()
  {
    Camera main = CameraManager.Instance.MainCamera, gui = CameraManager.Instance.GUICamera;
    main.aspect = gui.aspect = 2f;
    main.transform.position = new Vector3(1920f, 0f, -100f);
    gui.orthographicSize = 10f;

    Assert.True(OverworldUtilities.IsOnScreen(main, 3840f));
    Assert.True(OverworldUtilities.IsOnScreen(main, 0f));
    Assert.False(OverworldUtilities.IsOnScreen(main, 3840.5f));
    Assert.False(OverworldUtilities.IsOnScreen(main, 3839.5f, 1f));
    Assert.True(OverworldUtilities.IsOnScreen(main, 3838.5f, 1f));

    Vector2 onGui = new Vector3(2304f, 384f, 0f).MainCameraToGUICameraWorldSpace();
    Assert.Equal(4f, onGui.x, 3);
    Assert.Equal(4f, onGui.y, 3);
    Vector3 back = new Vector3(4f, 4f, 0f).GUICameraToMainCameraWorldSpace();
    Assert.Equal(2304f, back.x, 1);
    Assert.Equal(384f, back.y, 1);
  }

  [Fact] // an entity is made from the template named for its data (Discord's challenge has its own) and sits on the anchor; no template, no entity
  public void Entities_are_made_from_the_matching_template_on_the_anchor()
  {
    List<EntityBase> templates = new List<EntityBase>();
    foreach (string name in new[] { "Challenge", "DiscordChallenge", "Door" })
    {
      EntityBase template = new GameObject(name).AddComponent<EntityBase>();
      template.transform.localPosition = Vector3.one;
      templates.Add(template);
    }
    Transform anchor = new GameObject("Anchor").transform;
    anchor.position = new Vector3(5f, 1f, 0f);

    EntityBase discord = OverworldUtilities.CreateEntity(new ChallengeEntityData(new Hashtable { { "NPCId", "DISCORD" }, { "Lifetime", "DISCORD" } }), templates, anchor);
    Assert.Equal("DiscordChallenge(Clone)", discord.name);
    Assert.Equal(anchor, discord.transform.parent);
    Assert.Equal(anchor.position, discord.transform.position);
    Assert.Equal("Challenge(Clone)", OverworldUtilities.CreateEntity(new ChallengeEntityData(new Hashtable()), templates, anchor).name);
    Assert.Equal("Door(Clone)", OverworldUtilities.CreateEntity(new DoorEntityData(new Hashtable()), templates, anchor).name);
    Assert.Null(OverworldUtilities.CreateEntity(new HiddenItemEntityData(), templates, anchor));
  }
}
