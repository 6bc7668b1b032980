using PocketPonies.Utilities;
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
}
