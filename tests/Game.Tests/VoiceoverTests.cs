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
    Assert.True(VoiceoverUtilities.GetVoiceoverResourceForPack(PackDefinitionData.STARTER_PACK).IsForced);
    Assert.Null(VoiceoverUtilities.GetVoiceoverResourceForPack("UNKNOWN_PACK"));
  }

  [Fact]
  public void BundledVoiceoverCopiesTheResourceAndTakesItsClipFromTheLoadedBundle()
  {
    VoiceoverResource resource = VoiceoverUtilities.GetVoiceoverResource("UPSELL_COLLECTION_25OFF");
    BundledVoiceover bundled = ScriptableObject.CreateInstance<BundledVoiceover>();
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
      bundle.Unload(true);
    }
  }

  [Fact]
  public void DialogHandlerPlaysTheEventsLineAfterItsDelaysAndCallsBack()
  {
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("FTUX_GRINDING_REWARDS", 100, 1, 100, false));
    try
    {
      GameObject dialog = new GameObject("CharacterDialog");
      dialog.AddComponent<CharacterDialogVoiceoverEventHandler>();
      AudioSource source = SingletonComponent<VoiceoverManager>.Instance.GetComponent<AudioSource>();
      bool done = false;
      // As GrindingFTUXController's panel fires it: the callback is a plain Action.
      GameEvents.Fire(GameEvent.OnShowGrindingPanelFTUX, this, (Action)(() => done = true));
      Frames(14);
      Assert.False(source.isPlaying);
      Frames(2);
      Assert.True(source.isPlaying);
      Assert.Equal("FTUX_GRINDING_REWARDS", source.clip.name);
      Frames(30 + 14);
      Assert.False(done);
      Assert.True(Wiring.RunUntil(() => done, 3));

      UnityEngine.Object.Destroy(dialog);
      Frames(1);
      GameEvents.Fire(GameEvent.OnShowGrindingPanelFTUX, this);
      Frames(20);
      Assert.False(source.isPlaying);
    }
    finally
    {
      bundle.Unload(true);
    }
  }

  [Fact]
  public void ForcedOrHigherLinesCutTheCurrentQueueableOnesWaitByPriorityOthersAreDropped()
  {
    UserPreferences.VoiceoversEnabled = false;
    VoiceoverManager manager = SingletonComponent<VoiceoverManager>.Instance;
    List<string> done = new List<string>();
    Action<VoiceoverResource> onDone = vo => done.Add(vo == null ? "none" : vo.Name);

    manager.PlayVO(Line("A", 1), null, onDone);
    manager.PlayVO(Line("B", 0, queueable: true), null, onDone);
    manager.PlayVO(Line("C", 1, queueable: true), null, onDone);
    manager.PlayVO(Line("D", 1), null, onDone);
    manager.PlayVO(Line("E", 0, forced: true), null, onDone);
    manager.PlayVO(null, null, onDone);
    Assert.Equal(new[] { "D", "A", "none" }, done);

    manager.StopCurrent();
    Assert.True(Wiring.RunUntil(() => done.Count == 6));
    Assert.Equal(new[] { "D", "A", "none", "E", "C", "B" }, done);
    Assert.True(manager.GetComponent<AudioSource>().mute);
  }

  static VoiceoverResource Line(string name, int priority, bool queueable = false, bool forced = false)
  {
    return ScriptableObject.CreateInstance<VoiceoverResource>().Set("m_ResourceName", name).Set("m_DelayDuration", 0.5f)
      .Set("m_Priority", priority).Set("m_IsQueueable", queueable).Set("m_IsForced", forced);
  }
}
