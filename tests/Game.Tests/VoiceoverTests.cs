/*
 * Checks the voice-over lookups and the VoiceoverManager. Resources are found by key or by pack, a
 * bundled voice-over takes its clip from a loaded asset bundle, and event handlers answer game
 * events with named lines. The manager has rules for cutting, queueing and dropping lines. Tests
 * that need audio build an AssetBundle named voiceovers around a clip and unload it in finally, so
 * no bundle carries over to the next test. The manager's private state is read by reflection right
 * after each event, so handlers must start their line within the Fire call.
 */
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using TelraTia.Settings.Configurations;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;
using Xunit;

public class VoiceoverTests : GameTest
{
  [Fact]
  public void DiscountVoiceoverIsFoundByKeyWithItsDelays()
  {
    // DISCOUNT_VOS is keyed by the upsell type's name and gives the resource key.
    VoiceoverResource vo = VoiceoverUtilities.GetVoiceoverResource(VoiceoverUtilities.DISCOUNT_VOS[eUpsellType.DISCOUNT_25.ToString()]);

    Assert.Equal("UPSELL_COLLECTION_25OFF", vo.Name);
    Assert.Equal(0.5f, vo.DelayDuration);
    Assert.Equal(1f, vo.PostPlaybackDelayDuration);
    Assert.True(vo.IsQueueable);
    Assert.Equal(2, vo.Priority);
  }

  [Fact]
  public void PackVoiceoverIsFoundOnlyForAKnownPack()
  {
    // A known pack gives a forced line; an unknown pack gives null rather than throwing.
    Assert.True(VoiceoverUtilities.GetVoiceoverResourceForPack(PackDefinitionData.STARTER_PACK).IsForced);
    Assert.Null(VoiceoverUtilities.GetVoiceoverResourceForPack("UNKNOWN_PACK"));
  }

  [Fact]
  public void BundledVoiceoverCopiesTheResourceAndTakesItsClipFromTheLoadedBundle()
  {
    VoiceoverResource resource = VoiceoverUtilities.GetVoiceoverResource("UPSELL_COLLECTION_25OFF");
    BundledVoiceover bundled = ScriptableObject.CreateInstance<BundledVoiceover>();
    // Copy takes the resource's settings. The clip is found by name in the loaded bundle, so it is
    // named after the line.
    bundled.Copy(resource);
    AudioClip clip = AudioClip.Create("UPSELL_COLLECTION_25OFF", 100, 1, 100, false);
    AssetBundle bundle = new AssetBundle("voiceovers", clip);
    try
    {
      Assert.Equal(2f, bundled.DisableDuration);
      Assert.Same(clip, bundled.AudioClip);
    }
    finally
    {
      // Unloading in finally keeps the bundle out of other tests even when an assert fails.
      bundle.Unload(true);
    }
  }

  [Fact]
  public void DialogHandlerPlaysTheEventsLineAfterItsDelaysAndCallsBack()
  {
    // The clip must be in the bundle under the line's name.
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("FTUX_GRINDING_REWARDS", 100, 1, 100, false));
    try
    {
      GameObject dialog = new GameObject("CharacterDialog");
      dialog.AddComponent<CharacterDialogVoiceoverEventHandler>();
      AudioSource source = SingletonComponent<VoiceoverManager>.Instance.GetComponent<AudioSource>();
      bool done = false;
      // As GrindingFTUXController's panel fires it: the callback is a plain Action.
      GameEvents.Fire(GameEvent.OnShowGrindingPanelFTUX, this, (Action)(() => done = true));
      // The line waits out its delay: it is not playing after 14 frames and is playing by 16.
      Frames(14);
      Assert.False(source.isPlaying);
      Frames(2);
      Assert.True(source.isPlaying);
      Assert.Equal("FTUX_GRINDING_REWARDS", source.clip.name);
      // Through playback and the post-playback delay the callback still has not run; RunUntil then
      // waits for it with 3 as its limit.
      Frames(30 + 14);
      Assert.False(done);
      Assert.True(Wiring.RunUntil(() => done, 3));

      UnityEngine.Object.Destroy(dialog);
      // One frame lets the destroy take effect before the event is fired again, this time with no
      // callback.
      Frames(1);
      GameEvents.Fire(GameEvent.OnShowGrindingPanelFTUX, this);
      Frames(20);
      // With the handler gone, nothing answers the event.
      Assert.False(source.isPlaying);
    }
    finally
    {
      bundle.Unload(true);
    }
  }

  [Fact] // C17, CP13, F14, P9: each line the voice-over handlers ask for by name is found and played
  public void EachLineTheHandlersAskForIsFoundAndPlayed()
  {
    GameObject handlers = new GameObject("Voiceovers");
    handlers.AddComponent<PocketPonies.Challenge.ChallengeVoiceoverEventHandler>();
    handlers.AddComponent<PocketPonies.ChallengePrep.VoiceOvers.ChallengePrepVOEventHandler>();
    handlers.AddComponent<CharacterDialogVoiceoverEventHandler>();
    handlers.AddComponent<EventQuestsVOEventHandler>();
    VoiceoverManager manager = SingletonComponent<VoiceoverManager>.Instance;
    List<string> expected = new List<string>(), played = new List<string>();
    // Fires the event and records the resource name of the manager's current line, or null when
    // none started. It then stops the line so the next event starts with nothing playing.
    Action<string, GameEvent, object[]> fire = (line, gameEvent, args) =>
    {
      GameEvents.Fire(gameEvent, this, args);
      object current = manager.Get("m_Current");
      expected.Add(line);
      played.Add(current == null ? null : ((VoiceoverResource)current.Get("m_Resource")).Name);
      manager.StopCurrent();
    };
    fire("FTUX_11_PONY_POSTION", GameEvent.OnPonyIntroFtux, new object[0]);
    // The challenge handler's piece table is read by reflection so that each piece key is fired
    // with its expected line.
    Dictionary<string, string> pieces = (Dictionary<string, string>)typeof(PocketPonies.Challenge.ChallengeVoiceoverEventHandler)
      .GetField("NEW_GAME_PIECE_VOS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
    foreach (KeyValuePair<string, string> piece in pieces)
      fire(piece.Value, GameEvent.OnNewGamePieceFtux, new object[] { piece.Key });
    fire("FTUX_26_SELECT_OTHER_PONY", GameEvent.On2ndPonyFtux, new object[0]);
    fire("FTUX_12_AIM_FIRE", GameEvent.OnAimFtux, new object[0]);
    fire("FTUX_SPECIAL_USE", GameEvent.OnSpecialButtonFtux, new object[0]);
    fire("FTUX_CLOCK_TIMER", GameEvent.OnClockIntroFtux, new object[0]);
    fire("FTUX_22_ENEMY_COLORS1", GameEvent.OnSameElementEnemyFtux, new object[0]);
    fire("FTUX_SPECIAL_FILL", GameEvent.OnSameElementPonyFtux, new object[0]);
    fire("FTUX_24_ENEMY_ATTACK", GameEvent.OnFrontLineAttackFtux, new object[0]);
    fire("FTUX_GRINDING_INGAME", GameEvent.OnGrindingReminderFTUX, new object[0]);
    fire("FTUX_LEVELING_LOWER_PONIES", GameEvent.OnLevelingFtux, new object[0]);
    fire("FTUX_SLOT_COLOR1", GameEvent.FTUX_SlotColor1, new object[0]);
    fire("FTUX_SLOT_COLOR2", GameEvent.FTUX_SlotColor2, new object[0]);
    fire("FTUX_SPECIAL_INFO_BUTTON", GameEvent.FTUX_SpecialInfoButton, new object[0]);
    // The same event picks its line from its arguments: false gives the boost line, and no
    // arguments gives the special one.
    fire("FTUX_BOOST_INFO_BUTTON", GameEvent.FTUX_SpecialInfoButton, new object[] { false });
    // The popup's second argument picks the boost kind; with no arguments the general popup line
    // plays.
    fire("BOOST_INFO_HEALTH", GameEvent.FTUX_SpecialInfoPopup, new object[] { null, "HP" });
    fire("BOOST_INFO_POWER", GameEvent.FTUX_SpecialInfoPopup, new object[] { null, "POWER" });
    fire("BOOST_INFO_PROJECTILE", GameEvent.FTUX_SpecialInfoPopup, new object[] { null, "PROJECTILE" });
    fire("FTUX_SPECIAL_INFO_POPUP", GameEvent.FTUX_SpecialInfoPopup, new object[0]);
    fire("FTUX_BOOST_EQUIP", GameEvent.FTUX_BoostEquip, new object[0]);
    foreach (string pack in new[] { PackDefinitionData.STARTER_PACK, PackDefinitionData.BOOSTER_PACK, PackDefinitionData.MASTER_PACK })
      fire("PONIES_SCREEN_TAP_" + pack.Split('_')[0], GameEvent.FTUX_TapStorePony, new object[] { new PackDefinitionData(pack) });
    UpsellUtilities.UpsellType = eUpsellType.DISCOUNT.ToString(); // as the prep's pony upsell sets it
    fire("UPSELL_COLLECTION_1", GameEvent.OnChallengePrepUpsell, new object[0]);
    fire("FTUX_FAINTED_SINGLE_PONY", GameEvent.OnFaintFtuxFirstPanel, new object[0]);
    fire("FTUX_GOLD_STAR_MYSTERY_BOX", GameEvent.OnEarnEnoughGoldStarsFTUX, new object[0]);
    fire("FTUX_POCKET_PONY_MASTERS", GameEvent.OnFirstMasterPanelRevealFTUX, new object[0]);
    fire("FTUX_RANK_UP_MASTER", GameEvent.OnRankUpForMasterFTUX, new object[0]);
    fire("FTUX_GRINDING_REWARDS", GameEvent.OnShowGrindingPanelFTUX, new object[0]);
    fire("UPSELL_COLLECTION_2", GameEvent.FTUX_ThemedEventButtonFired, new object[0]);
    Assert.Equal(expected, played);
  }

  [Fact]
  public void ForcedOrHigherLinesCutTheCurrentQueueableOnesWaitByPriorityOthersAreDropped()
  {
    // With voice-overs disabled, lines still go through the manager, but its AudioSource is muted.
    UserPreferences.VoiceoversEnabled = false;
    VoiceoverManager manager = SingletonComponent<VoiceoverManager>.Instance;
    List<string> done = new List<string>();
    Action<VoiceoverResource> onDone = vo => done.Add(vo == null ? "none" : vo.Name);

    // A (priority 1) plays, and B and C are queueable, so they wait. D has A's priority and is not
    // queueable, so it is dropped and its callback runs at once. E is forced and cuts A, whose
    // callback then runs. A null line calls back with null at once.
    manager.PlayVO(Line("A", 1), null, onDone);
    manager.PlayVO(Line("B", 0, queueable: true), null, onDone);
    manager.PlayVO(Line("C", 1, queueable: true), null, onDone);
    manager.PlayVO(Line("D", 1), null, onDone);
    manager.PlayVO(Line("E", 0, forced: true), null, onDone);
    manager.PlayVO(null, null, onDone);
    Assert.Equal(new[] { "D", "A", "none" }, done);

    // Stopping E reports it; then the queue plays by priority, C (1) before B (0).
    manager.StopCurrent();
    Assert.True(Wiring.RunUntil(() => done.Count == 6));
    Assert.Equal(new[] { "D", "A", "none", "E", "C", "B" }, done);
    Assert.True(manager.GetComponent<AudioSource>().mute);
  }

  /// <summary>
  /// Builds a line by setting its private fields through chained Set calls, each line with a 0.5
  /// delay.
  /// </summary>
  static VoiceoverResource Line(string name, int priority, bool queueable = false, bool forced = false)
  {
    return ScriptableObject.CreateInstance<VoiceoverResource>().Set("m_ResourceName", name).Set("m_DelayDuration", 0.5f)
      .Set("m_Priority", priority).Set("m_IsQueueable", queueable).Set("m_IsForced", forced);
  }
}
