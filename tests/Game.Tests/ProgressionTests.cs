/*
 * Tests the saved player progression: the avatar's state and rank, the limited-time offer chain
 * with its launch cap, and the daily reward calendar. Each test starts with
 * TimeUtilities.CurrentTime fixed and moves it forward to pass timers. Restart checks that saved
 * values come back. Launch adds the app launcher and runs two frames so the start-up loading can
 * happen.
 */
using System;
using PocketPonies.DailyReward;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;
using Xunit;
using State = PocketPonies.DailyReward.RewardDataProgress.eRewardState;

public class ProgressionTests : GameTest
{
  static readonly DateTime T0 = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Local);

  /// <summary>
  /// xUnit builds a new instance for each test, so every test begins with the clock at T0.
  /// </summary>
  public ProgressionTests() { TimeUtilities.CurrentTime = T0; }

  static void Launch() { new GameObject("AppLauncher").AddComponent<AppLauncher>(); Frames(2); }

  [Fact] // P3: the start loads the avatar; character, place and quest items are saved; rank counts completed missions
  public void AvatarProgressionLoadsAtStartAndSaves()
  {
    Launch();
    Assert.False(Singleton<AvatarProgression>.IsInstanceNull);
    AvatarProgression avatar = AvatarProgression.Instance;
    Assert.Equal(1, avatar.CurrentRank.RankNumber);
    avatar.PlayerId = eOverworldPlayerId.YONA;
    avatar.Location = eLocationId.HALLWAY_1;
    avatar.Position = new Vector3(1, 2, 3);
    Assert.True(avatar.AddQuestItem(eQuestItem.NONE));
    // The same item cannot be added twice; the second add returns false.
    Assert.False(avatar.AddQuestItem(eQuestItem.NONE));
    // After the restart, two completed missions give NumCompletedLevels 2 and reach the rank whose
    // threshold is 2, flagged as new.
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_3").IsCompleted = true;
    Restart();
    Launch();
    avatar = AvatarProgression.Instance;
    Assert.Equal(eOverworldPlayerId.YONA, avatar.PlayerId);
    Assert.Equal(new Vector3(1, 2, 3), avatar.Position);
    Assert.True(avatar.HasQuestItem(eQuestItem.NONE));
    Assert.Equal(2, avatar.NumCompletedLevels);
    Assert.Equal(2, avatar.CurrentRank.RankNumber);
    Assert.True(avatar.IsNewRank);
    // Completing a quest moves its item from held to completed, and a completed item cannot be
    // added again.
    avatar.CompleteQuest(eQuestItem.NONE);
    Assert.False(avatar.AddQuestItem(eQuestItem.NONE));
    Assert.True(avatar.HasCompletedQuest(eQuestItem.NONE) && !avatar.HasQuestItem(eQuestItem.NONE));
  }

  [Fact] // ranks: thresholds 0, 2, 5, 9; the last rank has no next step; master groups
  public void RankThresholds()
  {
    AvatarProgression avatar = AvatarProgression.Instance;
    // Four steps give a progress of 4. With thresholds 0, 2, 5 and 9 that is rank 2, progress 4 -
    // 2 = 2 within the rank, and 5 - 2 = 3 needed for the next rank.
    for (int i = 0; i < 4; i++) avatar.AddToRankProgression();
    Assert.Equal(2, avatar.CurrentRank.RankNumber);
    Assert.Equal(2, avatar.CurrRankProgression);
    Assert.Equal(3, avatar.NextRankRequirement);
    Assert.Equal(eMysteryBoxType.RARE, avatar.RankingReward);
    Assert.False(avatar.IsMasterProgressionComplete(4, PocketPonies.Overworld.eOverworldNPCId.RAINBOW_DASH));
    // The fifth step reaches threshold 5: rank 3, with rank 2 as the previous rank.
    avatar.AddToRankProgression();
    Assert.Equal(3, avatar.CurrentRank.RankNumber);
    Assert.Equal(2, avatar.PreviousRank.RankNumber);
    Assert.True(avatar.IsMasterProgressionComplete(5, PocketPonies.Overworld.eOverworldNPCId.RAINBOW_DASH));
    // Fifteen steps pass the last threshold of 9. The last rank reports 0 needed, and
    // GetRankData(99) returns that last rank.
    for (int i = 0; i < 10; i++) avatar.AddToRankProgression();
    Assert.Equal(4, avatar.CurrentRank.RankNumber);
    Assert.Equal(0, avatar.NextRankRequirement);
    Assert.Equal(4, avatar.GetRankData(99).RankNumber);
  }

  [Fact] // P4: the first showing starts the clock; offers follow one another; a purchase ends them, across a restart
  public void LimitedTimeOffersChainFromSavedStart()
  {
    LimitedTimeOfferManager offers = LimitedTimeOfferManager.Instance;
    Assert.Equal("LIMITED_TIME_OFFER_3", offers.GetCurrentLimitedTimeOffer().BundleID); // no start saved: timed offers are over
    offers.SaveLimitedTimeOfferStart();
    Assert.Equal("LIMITED_TIME_OFFER_1", offers.GetCurrentLimitedTimeOffer().BundleID);
    // Ninety minutes in, the second offer is current. Its start is saved at T0 + 60 minutes in
    // UTC, so the first offer lasted 60 minutes.
    TimeUtilities.CurrentTime = T0.AddMinutes(90);
    Restart();
    offers = LimitedTimeOfferManager.Instance;
    offers.SaveLimitedTimeOfferStart(); // saved once only
    Assert.Equal("LIMITED_TIME_OFFER_2", offers.GetCurrentLimitedTimeOffer().BundleID);
    Assert.Equal(T0.ToUniversalTime().AddMinutes(60), offers.GetCurrentOfferStartTime());
    // By 500 minutes the chain has reached its last offer, whose Duration is 0.
    TimeUtilities.CurrentTime = T0.AddMinutes(500);
    Assert.Equal(0, offers.GetCurrentLimitedTimeOffer().Duration);
    // The purchase is saved: after a restart there is no current offer.
    offers.OnLimitedTimeOfferPurchase();
    Restart();
    Assert.Null(LimitedTimeOfferManager.Instance.GetCurrentLimitedTimeOffer());
  }

  [Fact] // launch frequency 1: every other launch; the never-ending offer shows at most twice
  public void LaunchFrequencyCap()
  {
    LimitedTimeOfferManager offers = LimitedTimeOfferManager.Instance;
    offers.SaveLimitedTimeOfferStart();
    // Each read of CanShowOnLaunch counts as one launch, so four reads give true, false, true,
    // false.
    bool[] timed = { offers.CanShowOnLaunch, offers.CanShowOnLaunch, offers.CanShowOnLaunch, offers.CanShowOnLaunch };
    Assert.Equal(new[] { true, false, true, false }, timed);
    TimeUtilities.CurrentTime = T0.AddMinutes(500);
    int shown = 0;
    // For the last offer, eight reads allow only two showings.
    for (int i = 0; i < 8; i++) if (offers.CanShowOnLaunch) shown++;
    Assert.Equal(2, shown);
  }

  [Fact] // P5: claim a box, the next one opens after its cooldown, the calendar wraps, all across a restart
  public void DailyRewardClaimCooldownWrap()
  {
    DailyRewardManager daily = DailyRewardManager.Instance;
    // No box is claimable until UpdateRewardBoxes has run.
    Assert.False(daily.CanClaimReward(0));
    Assert.False(daily.CanClaimReward(7));
    daily.UpdateRewardBoxes();
    Assert.True(daily.CanClaimReward(0));
    daily.OnPostClaim(0);
    // Claiming the first box starts a one-day cooldown, so box 1 opens only when the clock reaches
    // T0 + 1 day.
    Assert.Equal(TimeSpan.FromDays(1), daily.GetCurrentCooldown());
    Frames(2);
    Assert.False(daily.CanClaimReward(1));
    TimeUtilities.CurrentTime = T0.AddDays(1);
    Frames(2);
    Assert.True(daily.CanClaimReward(1));
    daily.OnPostClaim(1);
    daily.UpdateRewardBoxes();
    daily.OnPostClaim(2); // last box of the first calendar
    // The second calendar has two boxes and a 12-hour cooldown.
    Assert.Equal(1u, daily.DataProgress.m_CalenderIndex);
    Assert.Equal(2, daily.DataProgress.m_RewardData.Count);
    Assert.Equal(TimeSpan.FromHours(12), daily.GetCurrentCooldown());
    Restart();
    daily = DailyRewardManager.Instance;
    Assert.Equal(1u, daily.DataProgress.m_CalenderIndex);
    // After the restart the last claimed box reads -1, while the last claim time is still T0 + 1
    // day.
    Assert.Equal(-1, daily.LastClaimedBoxID);
    Assert.Equal(T0.AddDays(1), daily.LastClaimedTime);
    daily.UpdateRewardBoxes();
    daily.OnPostClaim(0);
    daily.UpdateRewardBoxes();
    daily.OnPostClaim(1);
    Assert.Equal(0u, daily.DataProgress.m_CalenderIndex); // wraps to the first calendar
  }
}
