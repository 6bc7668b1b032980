using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PocketPonies.MysteryBoxes.Probabilities;
using PocketPonies.Utilities;
using TelraTia.UnityIAP;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// P1, P2 (pony data and levelling), E3 (box draws), E4 (unlocks and the store), E5 (dioramas), on the
/// bundled configs: COMMON boxes hold FLUTTERSHY, PINKIE_PIE and the four CUTIE_MARK_CRUSADERS ponies.
/// </summary>
public class PonyCollectionTests : GameTest
{
  /// <summary>The COMMON box's ponies, in the order of their data's table (one order on every run).</summary>
  static readonly string[] COMMONS = { "PINKIE_PIE", "GABBY", "APPLE_BLOOM", "SWEETIE_BELLE", "FLUTTERSHY", "SCOOTALOO" };

  public override void Dispose() { ConfigurationManager.Instance.Initialize(); base.Dispose(); }

  static void Launch() { new GameObject("AppLauncher").AddComponent<AppLauncher>(); Frames(2); }

  /// <summary>The app quits and starts again on the same data folder (a saved game: a character is chosen).</summary>
  static void Relaunch()
  {
    AvatarProgression.Instance.PlayerId = PocketPonies.Overworld.eOverworldPlayerId.YONA;
    Restart();
    Launch();
  }

  static MysteryBoxProbabilityManager Boxes { get { return MysteryBoxProbabilityManager.Instance; } }
  static PocketPonyLevellingManager Levels { get { return PocketPonyLevellingManager.Instance; } }
  static PocketPonyProgression Progress(string pony) { return PocketPonyProgressionManager.Instance.GetPonyProgression(pony); }

  static string Draw(eMysteryBoxType box) { return Boxes.GetNextReward(box).PonyId; }

  /// <summary>Opens two boxes: the collection leaves FTUX with the second reward.</summary>
  static void LeaveFtux()
  {
    for (int i = 0; i < 2; i++) { Boxes.GetNextReward(eMysteryBoxType.RARE); Boxes.OnRewardGiven(eMysteryBoxType.RARE); }
  }

  [Fact] // P1: definitions from PocketPoniesDataA; rainbow forms copy their classic form; defaults; box and element groups
  public void PonyDefinitions()
  {
    Launch();
    PocketPonyDataManager data = PocketPonyDataManager.Instance;
    PocketPonyData fluttershy = data.GetPonyData(ePocketPonyId.FLUTTERSHY);
    Assert.Equal(3, fluttershy.HP);
    Assert.Equal(eElementId.HEAL, fluttershy.Element);
    Assert.Equal(ePocketPonyRarity.COMMON, fluttershy.Rarity);
    Assert.Equal(0, fluttershy.Cost); // ponies come from mystery boxes
    PocketPonyData rainbow = data.GetPonyData(ePocketPonyId.RBW_FLUTTERSHY);
    Assert.Equal(3, rainbow.HP);
    Assert.Equal(ePocketPonyRarity.RAINBOW, rainbow.Rarity);
    Assert.Equal(1, data.GetPonyData(ePocketPonyId.ZECORA).HP);
    PocketPonyData muffins = data.GetPonyData(ePocketPonyId.WINTER_MUFFINS);
    Assert.Equal(ePocketPonyRarity.RARE, muffins.Rarity); // a themed rarity levels as RARE
    Assert.Equal(eMysteryBoxType.WINTER, muffins.MysteryBoxRarity);
    Assert.Equal(COMMONS, data.GetPoniesForBoxType(eMysteryBoxType.COMMON).Select(x => (string)x.PonyId));
    Assert.All(eMysteryBoxType.ALL, box => Assert.NotEmpty(data.GetPoniesForBoxType(box))); // each box type the game awards (WINTER: WINTER_COLLECTION on show)
    Assert.Equal(4, data.GetPoniesForElement(eElementId.HEAL).Count); // FLUTTERSHY, WINTER_MUFFINS and their rainbow forms, the HEAL ponies on show
    Assert.Equal(12, data.GetAllPoniesFromDiorama(eSaddlebagDiorama.MANE_SIX).Count);
    Assert.Equal(6, data.GetPoniesFromDiorama(eSaddlebagDiorama.MANE_SIX).Count);
    Assert.Equal(7, data.GetDioramaForPony(ePocketPonyId.RBW_GABBY).OrderIndex);
    // sorted by currency (bits first), then by the stored cost
    List<PocketPonyData> sorted = new[] { "RARITY", "APPLEJACK", "TWILIGHT_SPARKLE", "FLUTTERSHY" }.Select(x => data.GetPonyData(x)).ToList();
    sorted.Sort();
    Assert.Equal(new[] { "FLUTTERSHY", "APPLEJACK", "TWILIGHT_SPARKLE", "RARITY" }, sorted.Select(x => (string)x.PonyId));
  }

  [Fact] // P2: XP and levels within a rarity's rows, caps, stat caps, costs per rarity, revive price and time
  public void LevellingTable()
  {
    Launch();
    Assert.Equal(new[] { 1, 1, 2, 5 }, new[] { 0, 99, 100, 5000 }.Select(xp => Levels.GetLevelForXp(ePocketPonyRarity.COMMON, xp)));
    Assert.Equal(new[] { 3, 6 }, new[] { 250, 5000 }.Select(xp => Levels.GetLevelForXp(ePocketPonyRarity.RARE, xp)));
    Assert.Equal(new[] { 5, 6, 8, 1 }, new[] { ePocketPonyRarity.COMMON, ePocketPonyRarity.RARE, ePocketPonyRarity.LEGENDARY, ePocketPonyRarity.NONE }.Select(Levels.GetLevelCapForRarity));
    Assert.Equal(450, Levels.GetXpForLevel(ePocketPonyRarity.COMMON, 4));
    Assert.Equal(0, Levels.GetXpForLevel(ePocketPonyRarity.COMMON, 8));
    Assert.Equal(new[] { 3 + 2, 3 + 2, 2 + 1 }, Levels.GetMaxStats(ePocketPonyRarity.COMMON));
    // a new pony starts at its rarity's first level; the price is that of the next level
    Assert.Equal(2, Progress("APPLEJACK").Level);
    Assert.Equal(new[] { 50, 5 }, new[] { typeof(BitCurrency), typeof(GemCurrency) }.Select(t => Levels.GetCostToLevelUp(ePocketPonyId.FLUTTERSHY, t)));
    Assert.Equal(new[] { 100, 10 }, new[] { typeof(BitCurrency), typeof(GemCurrency) }.Select(t => Levels.GetCostToLevelUp(ePocketPonyId.APPLEJACK, t)));
    Levels.SetPonyLevel(ePocketPonyId.FLUTTERSHY, 9);
    Assert.Equal(5, Progress("FLUTTERSHY").Level);
    Assert.Equal(0, Levels.GetCostToLevelUp(ePocketPonyId.FLUTTERSHY, typeof(BitCurrency)));
    Type currency = null;
    int cost = 0;
    Levels.SetReviveInfoForProgression(3, ref currency, ref cost);
    Assert.Equal((typeof(GemCurrency), 3), (currency, cost));
    Levels.SetReviveInfoForProgression(99, ref currency, ref cost);
    Assert.Equal(1, cost);
    Assert.Equal(TimeSpan.FromMinutes(50), Levels.GetReviveTimeForProgression(Progress("FLUTTERSHY")));
  }

  [Fact] // P2: level up carries the XP above the level's threshold, none at the cap or once the next is reached; saved
  public void LevelUpCarriesXp()
  {
    SaveManager.Instance.Save("FLUTTERSHY_Progression", "{\"Level\": 2, \"TotalExp\": 130}");
    SaveManager.Instance.Save("PINKIE_PIE_Progression", "{\"Level\": 2, \"TotalExp\": 260}");
    SaveManager.Instance.Save("GABBY_Progression", "{\"Level\": 2, \"TotalExp\": 260}");
    Launch();
    Assert.False(Levels.IsReadyToLevel(ePocketPonyRarity.COMMON, Progress("FLUTTERSHY")));
    Assert.True(Levels.LevelUpPocketPony(ePocketPonyId.FLUTTERSHY, true));
    Assert.Equal((3, 250 + 30), (Progress("FLUTTERSHY").Level, Progress("FLUTTERSHY").TotalExp));
    Assert.True(Levels.IsReadyToLevel(ePocketPonyRarity.COMMON, Progress("PINKIE_PIE")));
    Levels.LevelUpPocketPony(ePocketPonyId.PINKIE_PIE, true);
    Assert.Equal(250, Progress("PINKIE_PIE").TotalExp);
    Levels.LevelUpPocketPony(ePocketPonyId.GABBY, true, true); // a completed diorama carries it anyway
    Assert.Equal(250 + 160, Progress("GABBY").TotalExp);
    Levels.SetPonyLevel(ePocketPonyId.FLUTTERSHY, 4);
    Assert.True(Levels.LevelUpPocketPony(ePocketPonyId.FLUTTERSHY, true));
    Assert.False(Levels.LevelUpPocketPony(ePocketPonyId.FLUTTERSHY, true));
    Assert.Equal((5, 700), (Progress("FLUTTERSHY").Level, Progress("FLUTTERSHY").TotalExp));
    Relaunch();
    Assert.Equal((5, 700), (Progress("FLUTTERSHY").Level, Progress("FLUTTERSHY").TotalExp));
    Assert.True(Levels.IsPonyMaxLevel(ePocketPonyId.FLUTTERSHY));
  }

  [Fact] // E3: the same attempt draws the same pony after a restart; the uniform pick skips the last pony; FTUX through the first reward
  public void DrawsRepeatForAnAttemptAndSkipTheLastPony()
  {
    Launch();
    Assert.True(Boxes.IsCollectionInFTUX);
    string first = Draw(eMysteryBoxType.COMMON);
    Assert.NotEqual(first, Draw(eMysteryBoxType.COMMON));
    Relaunch();
    Assert.Equal(first, Draw(eMysteryBoxType.COMMON));
    Boxes.OnRewardGiven(eMysteryBoxType.COMMON);
    Assert.True(Boxes.IsCollectionInFTUX);
    Draw(eMysteryBoxType.COMMON);
    Assert.False(Boxes.IsCollectionInFTUX);
    Relaunch();
    Assert.True(Boxes.IsCollectionInFTUX); // one saved attempt: still in FTUX
  }

  [Fact] // E3: a box type of one pony gives it again, the last pony skipped only where another is left
  public void OnePonyBoxGivesItsPonyAgain()
  {
    Launch();
    LeaveFtux();
    Draw(eMysteryBoxType.LEGENDARY);
    Boxes.OnRewardGiven(eMysteryBoxType.LEGENDARY);
    Assert.Equal("RARITY", Draw(eMysteryBoxType.LEGENDARY));
  }

  [Fact] // E3: a ranking reward follows the rank's rule: the exact pony, else its elements among unowned ponies
  public void RankingRewardFollowsTheRanksRule()
  {
    Launch();
    Boxes.SetNextRewardAsRanking();
    Assert.Equal("FLUTTERSHY", Draw(eMysteryBoxType.COMMON));
    Boxes.OnRewardGiven(eMysteryBoxType.COMMON);
    AvatarProgression.Instance.AddToRankProgression();
    AvatarProgression.Instance.AddToRankProgression();
    StoreUtilities.UnlockPony(ePocketPonyId.APPLE_BLOOM);
    Boxes.SetNextRewardAsRanking();
    Assert.Equal("SWEETIE_BELLE", Draw(eMysteryBoxType.COMMON)); // HOLD or PROTECT, APPLE_BLOOM owned
    StoreUtilities.UnlockPony(ePocketPonyId.SWEETIE_BELLE);
    Assert.DoesNotContain(Draw(eMysteryBoxType.COMMON), new[] { "APPLE_BLOOM", "SWEETIE_BELLE" }); // no match: any unowned
  }

  [Fact] // E3: purchased boxes give unowned ponies up to the limit of their box type; duplicates pay more at max level
  public void PendingPurchasesAvoidDuplicatesUpToTheLimit()
  {
    Launch();
    LeaveFtux();
    foreach (string pony in COMMONS.Where(pony => pony != "FLUTTERSHY")) StoreUtilities.UnlockPony(pony);
    Boxes.SetAsPendingPurchase(3);
    for (int i = 0; i < 2; i++) { Assert.Equal("FLUTTERSHY", Draw(eMysteryBoxType.COMMON)); Boxes.OnRewardGiven(eMysteryBoxType.COMMON); }
    // COMMON's limit (2) is reached: the uniform pick, which never gives the same pony twice running
    Assert.False(Draw(eMysteryBoxType.COMMON) == "FLUTTERSHY" && Draw(eMysteryBoxType.COMMON) == "FLUTTERSHY");
    Assert.Equal(20, Boxes.GetDuplicateRewards(eMysteryBoxType.COMMON, ePocketPonyId.GABBY)[typeof(BitCurrency)]);
    Levels.SetPonyLevel(ePocketPonyId.APPLEJACK, 6);
    Assert.Equal(7, Boxes.GetDuplicateRewards(eMysteryBoxType.RARE, ePocketPonyId.APPLEJACK)[typeof(GemCurrency)]); // 5 × 1.5
    Assert.Null(Boxes.GetDuplicateRewards(eMysteryBoxType.LEGENDARY, ePocketPonyId.RARITY));
  }

  [Fact] // E4: a new game ignores saved flags, a saved game loads them; in FTUX only its own list counts, saved too
  public void UnlocksPersist()
  {
    SaveManager.Instance.Save("RARITY_IsUnboxed", true); // left by an earlier game
    Launch();
    LeaveFtux();
    Assert.False(StoreUtilities.IsPonyUnlocked(ePocketPonyId.RARITY));
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    Relaunch();
    Assert.Equal(new[] { ePocketPonyId.FLUTTERSHY, ePocketPonyId.RARITY }, StoreUtilities.GetUnlockedPonies());
    Boxes.Reset(); // back in FTUX
    StoreUtilities.UnlockPony(ePocketPonyId.APPLEJACK);
    StoreUtilities.UnlockPony(ePocketPonyId.PINKIE_PIE, isPurchased: true);
    Relaunch();
    Assert.Equal(new[] { ePocketPonyId.APPLEJACK }, StoreUtilities.GetUnlockedPonies());
    LeaveFtux();
    Assert.Equal(4, StoreUtilities.GetUnlockedPonies().Count);
  }

  [Fact] // E4: nothing is paid unless a test pays (a receipts file written by hand buys nothing); a paid pack unlocks its ponies and completes their diorama once, a restore grants nothing again
  public void PurchaseUnlocksPackAndGrantsOnce()
  {
    System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "IAPReceipts.txt"), "STARTER_PACK\n");
    Launch();
    Frames(1);
    Assert.DoesNotContain(Store.Instance.Products, p => p.IsPurchased);
    Assert.False(StoreUtilities.IsPaidUser());
    Assert.Equal(0, GemCurrencyManager.GetFundsAmount());
    LeaveFtux();
    Progress("SCOOTALOO").SetFatigue();
    UnityPurchasing.CompletePurchase("STARTER_PACK");
    Assert.True(StoreUtilities.IsPaidUser());
    Assert.True(PocketPonyDataManager.Instance.IsDioramaCompleted(eSaddlebagDiorama.CUTIE_MARK_CRUSADERS));
    Assert.Equal((20 + 2 * 4, 500 + 40 * 4, 2), (GemCurrencyManager.GetFundsAmount(), BitCurrencyManager.GetFundsAmount(), BoostCurrencyManager.GetFundsAmount(eBoostType.HP)));
    Assert.Equal((2, 6), (Progress("SCOOTALOO").Level, Progress("RBW_SCOOTALOO").Level));
    Assert.True(Progress("SCOOTALOO").EarnsDoubleXP && !Progress("SCOOTALOO").IsFatigued);
    StoreUtilities.LockPony(ePocketPonyId.SCOOTALOO);
    Relaunch();
    Frames(1);
    Assert.True(Store.Instance.GetProduct("STARTER_PACK").IsPurchased);
    Assert.True(StoreUtilities.IsPonyUnlocked(ePocketPonyId.SCOOTALOO)); // restored
    Assert.Equal((28, 660, 2), (GemCurrencyManager.GetFundsAmount(), BitCurrencyManager.GetFundsAmount(), Progress("SCOOTALOO").Level));
    UnityPurchasing.CompletePurchase("GemPack_Small");
    Assert.Equal(28 + 25, GemCurrencyManager.GetFundsAmount());
    Assert.Single(Store.Instance.GetProductsOfType<NonConsumableStoreProduct>(), p => p.IsPurchased);
  }

  [Fact] // E5: the order comes from the config, else the default list; the revealed flags are saved
  public void DioramaOrderAndRevealedFlags()
  {
    Launch();
    Assert.Equal("MANE_SIX", eSaddlebagDiorama.DioramaOrderList[0]);
    Assert.True(eSaddlebagDiorama.Compare(eSaddlebagDiorama.MANE_SIX, eSaddlebagDiorama.PETS) < 0);
    Hashtable config = (Hashtable)ConfigurationManager.Instance.Get("m_Values");
    config["ActiveDioramaList"] = new ArrayList { "NOT_A_DIORAMA", "PETS" };
    eSaddlebagDiorama.Refresh();
    Assert.Equal(new[] { "PETS" }, eSaddlebagDiorama.DioramaOrderList);
    Assert.Equal(12, ePocketPonyId.ALL_AVAILABLE.Count);
    config["ActiveDioramaList"] = new ArrayList { "NOT_A_DIORAMA" };
    eSaddlebagDiorama.Refresh();
    Assert.Equal(eSaddlebagDiorama.DIORAMA_ORDER_LIST, eSaddlebagDiorama.DioramaOrderList);
    eSaddlebagDiorama.SaveDioramaRevealed(eSaddlebagDiorama.RETRO_PONIES, false);
    eSaddlebagDiorama.SaveDioramaRevealed(eSaddlebagDiorama.PETS, false);
    Assert.Equal(eSaddlebagDiorama.PETS, eSaddlebagDiorama.GetUnrevealedDiorama());
    eSaddlebagDiorama.SaveDioramaRevealed(eSaddlebagDiorama.PETS);
    Relaunch();
    Assert.Equal(eSaddlebagDiorama.RETRO_PONIES, eSaddlebagDiorama.GetUnrevealedDiorama());
  }
}
