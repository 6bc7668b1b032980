/*
 * Tests the currency managers and the HUD counters against a running game. Tests that need the HUD
 * start it with an AppLauncher and two frames, and one restarts the game to show that funds
 * survive. Balances are read through the managers' static calls and counters through the text of
 * their Display child. Animations are stepped frame by frame with Wiring.RunUntil, checking
 * scales, particles and logs along the way. The last tests read pack amounts, prices and the
 * type-safe enums without starting the game.
 */
using System;
using System.Collections.Generic;
using TelraTia.CyteTec;
using TMPro;
using UnityEngine;
using Xunit;
using Loc = PocketPonyCurrencyManager.eCurrencyLocation;

public class CurrencyTests : GameTest
{

  static void StartGame()
  {
    // Two frames pass after the AppLauncher is added before any test looks up the HUD through
    // TopHUDController.Instance.
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Frames(2);
  }

  /// <summary>The app quits and starts again on the same data folder.</summary>
  static void RestartGame() { Restart(); StartGame(); }

  /// <summary>
  /// This throws NullReferenceException if the counter has no Display child or that child has no
  /// TextMesh.
  /// </summary>
  static string Shown(CurrencyUIController counter) { return counter.transform.Find("Display").GetComponent<TextMesh>().text; }

  [Fact] // E1: give, spend refused above the balance, temporary grants released on spend, saved across runs
  public void GemBalanceRules()
  {
    StartGame();
    GemCurrencyManager.GiveFunds(Loc.STORE, 10);
    // 11 is over the balance of 10, so the spend is refused and nothing is taken.
    Assert.False(GemCurrencyManager.SpendFunds("Revive", 11, 1));
    Assert.Equal(10, GemCurrencyManager.GetFundsAmount());
    // The true flag marks these grants as temporary: the balance still reads 10, yet the spend of
    // 16 below succeeds because 10 + 5 + 1 = 16, leaving 0.
    GemCurrencyManager.GiveFunds(Loc.QuestReward, 5, true);
    GemCurrencyManager.GiveFunds(Loc.QuestReward, 1, true);
    Assert.Equal(10, GemCurrencyManager.GetFundsAmount());
    Assert.True(GemCurrencyManager.SpendFunds("Revive", 16, 1));
    Assert.Equal(0, GemCurrencyManager.GetFundsAmount());
    // That one spend shows as 1 in the SoftIAPCount user property.
    Assert.Equal("1", TelraTia.Telemetry.EllaRix.UserProperties["SoftIAPCount"]);
    BitCurrencyManager.GiveFunds(Loc.DioramaReward, 40);
    // The 40 bits must survive the restart, both in the manager and in the HUD text.
    RestartGame();
    Assert.Equal(40, BitCurrencyManager.GetFundsAmount());
    Assert.Equal("40", Shown(TopHUDController.Instance.BitUIController));
  }

  [Fact] // E2: the HUD counters give, spend and set, tallying to the new total over one second
  public void HudCountersTally()
  {
    // Giving before StartGame shows that the counter reads the balance when the HUD first appears.
    BitCurrencyManager.GiveFunds(Loc.STORE, 100);
    StartGame();
    BitUIController bits = TopHUDController.Instance.BitUIController;
    Assert.Equal("100", Shown(bits));
    bool done = false;
    bits.OnTallyComplete += () => done = true;
    bits.GiveCurrencyNoParticles(Loc.QuestReward, 60);
    // The balance jumps to 160 at once, while after 15 frames the display is partway there,
    // strictly between 100 and 160.
    Assert.Equal(160, BitCurrencyManager.GetFundsAmount());
    Frames(15);
    Assert.InRange(int.Parse(Shown(bits)), 101, 159);
    Assert.True(Wiring.RunUntil(() => done, 30));
    Assert.Equal("160", Shown(bits));
    // Spending through the counter is not refused: 200 from 160 leaves -40, unlike the manager's
    // refused overdraw in GemBalanceRules.
    bits.SpendCurrency("Pony", 200, 1);
    Assert.Equal(-40, BitCurrencyManager.GetFundsAmount());
    GemUIController gems = TopHUDController.Instance.GemUIController;
    gems.SetCurrencyAmount(7);
    Assert.Equal("7", Shown(gems));
    // The pack name gives that pack's amount, 25, the same figure PackAmountAndCostLookups reads.
    gems.GiveCurrency(Loc.STORE, "GemPack_Small");
    Assert.Equal(25, GemCurrencyManager.GetFundsAmount());
  }

  [Fact] // E2: a few coins given pop one coin in on the counter (from its start scale past full size, settling at full size), then fly in and tally
  public void FewCoinsGivenBounceACoinIn()
  {
    StartGame();
    BitUIController bits = TopHUDController.Instance.BitUIController;
    BouncyScale bounce = bits.transform.Find("BounceAnchor/Bounce").GetComponent<BouncyScale>();
    Transform coin = bounce.ItemToScale.transform;
    bits.GiveCurrency(Loc.QuestReward, 3);
    float largest = 0;
    // Each frame records the coin's largest x scale until the bounce stops, within 60 frames; it
    // must have passed 1 and then settled at exactly one.
    Assert.True(Wiring.RunUntil(() => { largest = Math.Max(largest, coin.localScale.x); return !bounce.IsUpdating; }, 60));
    Assert.True(largest > 1, "largest scale " + largest);
    Assert.Equal(Vector3.one, coin.localScale);
    Assert.True(Wiring.RunUntil(() => Shown(bits) == "3"));
  }

  [Fact] // E2: two small gives in a row each fly in and tally with no error, and the coin burst, which does not loop, ends
  public void Two_small_gives_in_a_row_tally_and_the_burst_ends()
  {
    StartGame();
    GemUIController gems = TopHUDController.Instance.GemUIController;
    SteeredParticles burst = gems.transform.Find("StackedBurst").GetComponent<SteeredParticles>();
    List<string> errors = new List<string>();
    // Collects every message other than Log and Warning, so errors, asserts and exceptions fail
    // the test; it is removed before the assertion.
    Application.LogCallback onLog = (text, trace, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(text); };
    Application.logMessageReceived += onLog;
    gems.GiveCurrency(Loc.QuestReward, 3);
    Assert.True(Wiring.RunUntil(() => Shown(gems) == "3", 600));
    gems.GiveCurrency(Loc.QuestReward, 2);
    Assert.True(Wiring.RunUntil(() => Shown(gems) == "5", 600));
    Assert.True(Wiring.RunUntil(() => !burst.IsPlayingEffect, 600));
    Application.logMessageReceived -= onLog;
    Assert.Empty(errors);
  }

  [Fact] // E2, V13: coins given from a place away from the counter fly to it (the bursts simulate in world space)
  public void Coins_given_away_from_the_counter_reach_it()
  {
    StartGame();
    GemUIController gems = TopHUDController.Instance.GemUIController;
    ParticleSystem burst = gems.transform.Find("StackedBurst").GetComponent<ParticleSystem>();
    Vector3 target = gems.transform.Find("Target").position;
    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[10];
    float closest = float.MaxValue;
    // The coins start from (400, -600, 0), away from the counter's target.
    gems.GiveCurrency(Loc.QuestReward, 3, true, new Vector3(400f, -600f, 0f), false);
    Assert.True(Wiring.RunUntil(() =>
    {
      for (int i = burst.GetParticles(particles) - 1; i >= 0; i--)
      {
        // Positions are already in world space when the burst simulates there; otherwise the
        // burst's position is added, which ignores its rotation and scale.
        Vector3 world = burst.main.simulationSpace == ParticleSystemSimulationSpace.World ? particles[i].position : burst.transform.position + particles[i].position;
        // The Vector3s convert to Vector2 here, so z is dropped from the distance.
        closest = Math.Min(closest, Vector2.Distance(world, target));
      }
      return Shown(gems) == "3";
    }, 600));
    // Some particle must have come within 1 unit of the target before the display read 3.
    Assert.True(closest < 1f, "closest " + closest);
  }

  [Fact] // pack amounts and prices, by the price prefixes; unknown packs and kinds read 0
  public void PackAmountAndCostLookups()
  {
    PocketPonyCurrencyManager currencies = PocketPonyCurrencyManager.Instance;
    Assert.Equal(1000, currencies.GetCurrencyAmount("BitsAndGems_Bundle", typeof(BitCurrency)));
    Assert.Equal(0, currencies.GetCurrencyAmount("NoSuchPack", typeof(BitCurrency)));
    Assert.Equal(3, BoostCurrencyManager.GetPackAmount("BoostPack_HP", eBoostType.HP));
    Assert.Equal(0, BoostCurrencyManager.GetPackAmount("BoostPack_HP", eBoostType.POWER));
    // The price prefix picks the price: for the same HP pack, ORIGINAL_PRICE reads 300 bits and
    // CURRENT_PRICE reads 5 gems.
    Assert.Equal(300, BoostCurrencyManager.GetCurrencyCost("ORIGINAL_PRICE_BoostPack_HP", eBoostType.HP, typeof(BitCurrency)));
    Assert.Equal(5, BoostCurrencyManager.GetCurrencyCost("CURRENT_PRICE_BoostPack_HP", eBoostType.HP, typeof(GemCurrency)));
    Assert.Equal(0, BoostCurrencyManager.GetCurrencyCost("CURRENT_PRICE_BoostPack_HP", eBoostType.NONE, typeof(GemCurrency)));
    Assert.Equal(200, MysteryBoxCurrencyManager.GetCurrencyCost("CURRENT_PRICE_MysteryBox_Common", eMysteryBoxType.COMMON, typeof(BitCurrency)));
    Assert.Equal(25, GemCurrencyManager.GetPackAmountCost("GemPack_Small"));
  }

  [Fact] // box totals over every kind; NONE reads 0 and its writes are ignored
  public void MysteryBoxTotals()
  {
    MysteryBoxCurrencyManager.GiveFunds(Loc.STORE, "MysteryBox_Common", eMysteryBoxType.COMMON);
    MysteryBoxCurrencyManager.GiveFunds(Loc.STORE, 2, eMysteryBoxType.WINTER);
    MysteryBoxCurrencyManager.GiveFunds(Loc.STORE, 4, typeof(BitCurrency));
    MysteryBoxCurrencyManager.GiveFunds(Loc.STORE, 5, eMysteryBoxType.NONE);
    // With 2 winter boxes and nothing counted for the bit-typed or NONE gives, a total of 3 leaves
    // one box from the common pack.
    Assert.Equal(3, MysteryBoxCurrencyManager.NumBoxes);
    // Spending one winter box drops the total over all kinds to 2.
    MysteryBoxCurrencyManager.SpendFunds("Open", 1, 1, eMysteryBoxType.WINTER);
    Assert.Equal(2, MysteryBoxCurrencyManager.NumBoxes);
    Assert.Equal(0, MysteryBoxCurrencyManager.GetFundsAmount(eMysteryBoxType.NONE));
    Assert.Equal(0, BitCurrencyManager.GetFundsAmount());
    Assert.Equal(eMysteryBoxType.WINTER, MysteryBoxCurrencyManager.GetBoxTypeForCurrency(typeof(MysteryBoxWinterCurrency)));
    Assert.Equal(eMysteryBoxType.NONE, MysteryBoxCurrencyManager.GetBoxTypeForCurrency(typeof(GemCurrency)));
  }

  [Fact] // E14: the bottle counter reads the boost funds, counts locally and plays idle or empty
  public void BoostBottleCounter()
  {
    // BoostPack_HP holds 3 HP boosts, so the counter starts at x3.
    BoostCurrencyManager.GiveFunds(Loc.STORE, "BoostPack_HP", eBoostType.HP);
    GameObject go = new GameObject("HPBoost");
    GameObject bottle = new GameObject("Bottle");
    bottle.transform.SetParent(go.transform);
    bottle.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Bottle",
      new AnimationClip { name = "HP_Idle", length = 1f }, new AnimationClip { name = "HP_Empty", length = 1f });
    PelviMex animation = bottle.AddComponent<PelviMex>();
    TextMeshPro counter = new GameObject("Counter").AddComponent<TextMeshPro>();
    SaddlebagBoost boost = go.AddComponent<SaddlebagBoost>().Set("m_Key", "HP").Set("m_Counter", counter);
    // One frame lets the boost read its funds before the count is checked.
    Frames(1);
    Assert.Equal(3, boost.CurrentBoostAmount);
    boost.RefreshCount();
    Assert.Equal("x3", counter.text);
    Assert.Equal("HP_Idle", animation.CurrentAnimation);
    // Decrementing counts down locally to x2, and RefreshCount(true) keeps that local count. The
    // funds are spent only below, where all 3 go and the plain refresh shows x0 with the empty
    // animation.
    boost.DecrementBoostCount();
    Assert.Equal("x2", counter.text);
    boost.RefreshCount(true);
    Assert.Equal("x2", counter.text);
    BoostCurrencyManager.SpendFunds("ChallengePrep", 3, 1, eBoostType.HP);
    boost.RefreshCount();
    Assert.Equal("x0", counter.text);
    Assert.Equal("HP_Empty", animation.CurrentAnimation);
    Assert.Equal(eBoostType.HP, boost.Key);
  }

  [Fact] // E15: box text colours and the rarity ramp; the type-safe enum casts to canonical instances
  public void BoxTypeColoursAndRamps()
  {
    Color colour = Color.white;
    // The same colour is overwritten by each call, and only its green channel is checked.
    eMysteryBoxType.SetMultiRampColor(eMysteryBoxType.COMMON, ref colour);
    Assert.Equal(0.9f, colour.g, 4);
    eMysteryBoxType.SetMultiRampColor(eMysteryBoxType.LEGENDARY, ref colour);
    Assert.Equal(0.3f, colour.g, 4);
    eMysteryBoxType.SetMultiRampColor(eMysteryBoxType.RAINBOW, ref colour);
    Assert.Equal(0.1f, colour.g, 4);
    AlriLix sprite = new GameObject("Box").AddComponent<AlriLix>();
    sprite.MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprite"));
    sprite.color = Color.red;
    // On a sprite list, the rare ramp replaces the sprite's red colour entirely, alpha included.
    eMysteryBoxType.SetMultiRampColor(eMysteryBoxType.RARE, new List<AlriLix> { sprite });
    Assert.Equal(new Color(1f, 0.7f, 0f, 1f), sprite.color);
    Assert.Equal(new Color32(173, 142, 0, 255), eMysteryBoxType.BOX_TEXT_COLOURS[eMysteryBoxType.ULTRA_RARE][0]);
    // BOX_TEXT_COLOURS has no entry for NONE, so the lookup throws.
    Assert.Throws<KeyNotFoundException>(() => eMysteryBoxType.BOX_TEXT_COLOURS[eMysteryBoxType.NONE]);
    // Casting a known name returns the same instance as the static field, while an unknown name
    // such as SPEED throws InvalidCastException.
    Assert.Same(eMysteryBoxType.WINTER, (eMysteryBoxType)"WINTER");
    Assert.Equal("ULTRA_RARE", eMysteryBoxType.ULTRA_RARE.ToString());
    Assert.Throws<InvalidCastException>(() => (eBoostType)"SPEED");
  }
}
