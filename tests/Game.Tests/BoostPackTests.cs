/*
 * Tests buying the challenge prep boost packs with bits. The constructor hooks Wire to sceneLoaded
 * before the flow launches, so every scene the flow loads gets its test wiring; Dispose unhooks it
 * so later tests' loads do not run it. Wire passes every scene but ChallengePrepView to
 * StoreTests.Scenes.Wire. For the prep view it builds the scene with PrepScene and then gives each
 * bottle a BoostCPPack with its bounce scales and a bit button that has a Cost text. The test then
 * buys one pack per bottle through the purchase confirmation popup and checks the bits spent and
 * the boosts given, and finally that a purchase it cannot afford opens the upsell.
 */
using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.ChallengePrep;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// CP11: the boost packs on the challenge prep's bottles (a BoostCPPack each, its bit button and bounces, added to the
/// prep scene of PrepScene), bought with bits through the purchase confirmation popup; short of bits, the bit upsell.
/// </summary>
public class BoostPackTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  /// <summary>
  /// Gives null while no view is shown, so the waits below may read it at any time.
  /// </summary>
  static string Top { get { return Flow.CurrentView == null ? null : Flow.CurrentView.Key; } }

  public BoostPackTests()
  {
    ChallengeBaseView.RemoveSave();
    ChallengePrepView.RemoveSave();
    // Hooked before Flow.Launch, so the scenes loaded during launch are already wired.
    SceneManager.sceneLoaded += Wire;
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= Wire;
    base.Dispose();
  }

  static void Wire(Scene scene, LoadSceneMode mode)
  {
    if (scene.name != "ChallengePrepView")
    {
      StoreTests.Scenes.Wire(scene, mode);
      return;
    }
    // Each loaded scene has a single root that carries the component named like the scene, so root
    // 0 holds the view.
    ChallengePrepView view = scene.GetRootGameObjects()[0].GetComponent<ChallengePrepView>();
    PrepScene.Build(view);
    foreach (CPSaddlebagBoost bottle in view.GetComponentsInChildren<CPSaddlebagBoost>(true))
    {
      GameObject go = new GameObject("BoostPack_" + bottle.Key.Value);
      // Built inactive and switched on only after all fields are set, so the pack is enabled with
      // its references in place.
      go.SetActive(false);
      // False keeps the new object's local pose at its defaults under the bottle.
      go.transform.SetParent(bottle.transform, false);
      BoostCPPack pack = go.AddComponent<BoostCPPack>().Set("m_PackName", go.name).Set("m_BoostType", bottle.Key.Value);
      foreach (string bounce in new[] { "m_MainBounceIn", "m_MainBounceOut" })
      {
        BouncyScale scale = DioramaScenes.Child<BouncyScale>(go.transform, bounce);
        // Each bounce scales its own object.
        pack.Set(bounce, scale.Set("m_ItemToScale", scale.gameObject));
      }
      BitPurchaseButton button = DioramaScenes.Child<BitPurchaseButton>(go.transform, "BitButton");
      DioramaScenes.Child<BoundedText>(button.transform, "Cost");
      pack.Set("m_BitButton", button);
      go.SetActive(true);
    }
  }

  [Fact] // CP11: each bottle's pack (shown while the bottle is empty) bought with bits: 240 bits spent, 3 boosts of its kind given and shown, the boost sequence flies them in; short of bits, the bit upsell
  public void Boost_pack_bought_with_bits_raises_the_boost_count()
  {
    // 780 bits pay for three packs at 240 each and leave 60, too few for a fourth.
    BitCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 780);
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string>(), new List<string>());
    Assert.True(Flow.TriggerAction("GO_TO_CHALLENGE_PREP", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengePrepView && ChallengePrepView.SaveState != null));
    ChallengePrepView view = (ChallengePrepView)Flow.CurrentView;
    int bits = 780;
    foreach (BoostCPPack pack in view.GetComponentsInChildren<BoostCPPack>(true))
    {
      CPSaddlebagBoost bottle = pack.GetComponentInParent<CPSaddlebagBoost>();
      Assert.True(pack.IsShowingPurchaseButton);
      ((BitPurchaseButton)pack.Get("m_BitButton")).OnButtonFire();
      Assert.True(Wiring.RunUntil(() => Top == "PURCHASE_CONFIRMATION_POPUP" && !Flow.IsBusy));
      ((UIButton)Flow.CurrentView.Get("m_PurchaseButton")).OnButtonFire();
      // Waits until the popup has closed back to the prep view and this bottle's boost funds reach
      // 3; the bottle key labels a failure.
      Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView == view && BoostCurrencyManager.GetFundsAmount(bottle.Key) == 3), bottle.Key.Value);
      // Bits go 780, 540, 300, 60 over the three purchases.
      Assert.Equal(bits -= 240, BitCurrencyManager.GetFundsAmount());
      Assert.Equal(3, bottle.CurrentBoostAmount);
      Assert.False(pack.IsShowingPurchaseButton);
    }
    // Holds only if the prep view has exactly three bottles.
    Assert.Equal(60, bits);
    Assert.NotNull(CurrencyVFXManager.Instance.GetComponentInChildren<BoostSequence>());

    ((BitPurchaseButton)view.GetComponentInChildren<BoostCPPack>(true).Get("m_BitButton")).OnButtonFire(); // 60 bits left
    Assert.True(Wiring.RunUntil(() => Top == "UPSELL_POPUP" && !Flow.IsBusy));
    // The failed purchase gave no boost, so HP stays at the 3 already bought.
    Assert.Equal(3, BoostCurrencyManager.GetFundsAmount(eBoostType.HP));
  }
}
