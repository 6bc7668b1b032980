using System.Collections.Generic;
using System.Linq;
using PocketPonies.QuestSystem;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// P8-P12: the quest list, the event quests screen, the quest item popup, the pony stats page and the rank card,
/// opened through the flow on scenes wired as their scene files would be (PlayerDataScenes).
/// </summary>
public class PlayerDataTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public PlayerDataTests()
  {
    SceneManager.sceneLoaded += PlayerDataScenes.Wire;
    // As AppLauncher: the top bar; the flow starts on a plain view.
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= PlayerDataScenes.Wire;
    base.Dispose();
  }

  static T Open<T>(string action, Dictionary<string, object> parameters = null) where T : View
  {
    Assert.True(Flow.TriggerAction(action, parameters));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is T));
    return (T)Flow.CurrentView;
  }

  static int Gems { get { return PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(GemCurrency)); } }

  /// <summary>Three specials in a battle: the quest USE_SPECIALS (5 gems) is earned.</summary>
  static void EarnSpecialsQuest()
  {
    ChallengeStatistics.Instance.StartNewChallenge("MISSION_2", new List<string> { "FLUTTERSHY" }, new List<string> { "NONE" }, 3, false);
    for (int i = 0; i < 3; i++) ChallengeStatistics.Instance.PonyStatistics[ePocketPonyId.FLUTTERSHY].OnSpecialEvent();
    QuestWrapper.UpdateQuests<SpecialRequirement>(true);
  }

  [Fact] // P8: an earned quest's collect pays its reward once; its panel goes and the next quest slides in
  public void Quest_list_collect_pays_once_and_the_next_quest_takes_the_place()
  {
    EarnSpecialsQuest();
    QuestsView view = Open<QuestsView>("GO_TO_QUESTS");
    List<QuestPanel> panels = (List<QuestPanel>)view.Get("m_QuestPanels");
    Assert.Equal(new[] { "DEFEAT_PARASPRITES", "USE_SPECIALS", "CLEAR_FIRST_MISSION" }, panels.Select(panel => panel.Quest.Id));
    QuestPanel earned = panels[1];
    Assert.True(earned.CollectButton.gameObject.activeSelf);
    Assert.False(panels[0].CollectButton.gameObject.activeSelf);

    earned.CollectButton.OnButtonFire();
    earned.CollectButton.OnButtonFire();
    Assert.Equal(5, Gems);
    Assert.True(earned.Quest.IsCollected);
    Assert.False(TouchManager.Instance.IsHandlingTouches);

    Assert.True(Wiring.RunUntil(() => earned == null && TouchManager.Instance.IsHandlingTouches, 600));
    Assert.Equal(new[] { "DEFEAT_PARASPRITES", "CLEAR_FIRST_MISSION", "SPECIALS_OF_TWO_PONIES" }, panels.Select(panel => panel.Quest.Id));
    Assert.Equal(5, Gems);
    Assert.True(SaveManager.Instance.HasSeenQuestsCollectFtux);
  }

  [Fact] // P9: while the themed event runs, the event quests screen lists the active event quest's sub-quests; a collect pays once, tallies on the top bar and gives touches back; the first visit voices its line
  public void Event_quests_screen_collects_a_sub_quest_once_and_voices_its_first_visit()
  {
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("UPSELL_COLLECTION_2", 100, 1, 100, false));
    try
    {
      TimeUtilities.CurrentTime = new System.DateTime(2018, 12, 24);
      ChallengeStatistics.Instance.StartNewChallenge("MISSION_2", new List<string> { "FLUTTERSHY", "SCOOTALOO" }, new List<string> { "NONE", "NONE" }, 3, false);
      ChallengeStatistics.Instance.PonyStatistics[ePocketPonyId.FLUTTERSHY].OnSpecialEvent();
      ChallengeStatistics.Instance.PonyStatistics[ePocketPonyId.SCOOTALOO].OnSpecialEvent();
      QuestWrapper.UpdateQuests<SpecialRequirement>(true);

      Open<EventQuestsScreenView>("GO_TO_THEMED_QUESTS_SCREEN", new Dictionary<string, object> { { EventQuestsScreenView.BACK_ACTION_KEY, "OPEN_SADDLEBAG_PONIES" } });
      Assert.Equal("OPEN_SADDLEBAG_PONIES", TopHUDController.Instance.CurrentBackButtonAction);
      EventQuestsPanel[] panels = Object.FindObjectsOfType<EventQuestsPanel>();
      Assert.Equal(new[] { "WINTER_DEFEAT_PARASPRITES", "WINTER_SPECIALS_OF_PONIES" }, panels.Select(panel => panel.Quest.Id));
      Assert.False(panels[0].CollectButton.gameObject.activeSelf);
      Assert.True(ThemedEventProgression.HasSeenMapButtonFtux);
      AudioSource voice = SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.GetComponent<AudioSource>();
      Assert.True(Wiring.RunUntil(() => voice.isPlaying, 60));
      Assert.Equal("UPSELL_COLLECTION_2", voice.clip.name);

      panels[1].CollectButton.OnButtonFire();
      panels[1].CollectButton.OnButtonFire();
      Assert.Equal(300, PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(BitCurrency)));
      Assert.False(TouchManager.Instance.IsHandlingTouches);
      Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 600));
      Assert.Equal(300, PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(BitCurrency)));
      Assert.Equal(0.5f, ((Transform)Flow.CurrentView.Get("m_ItemManager").Get("m_ProgressBarFill")).localScale.x);

      Restart();
      Assert.True(EventQuestManager.Instance.ActiveQuest.QuestRequirements[1].IsCollected);
    }
    finally
    {
      bundle.Unload(true);
      typeof(TimeUtilities).GetField("m_CurrentTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }
  }

  [Fact] // P10: a found quest item goes into the avatar's carried items and the tray, then the popup closes; an item already completed closes it too, adding nothing
  public void Quest_item_popup_adds_the_item_to_the_tray_once_and_closes()
  {
    Dictionary<string, object> item = new Dictionary<string, object> { { QuestItemPopupView.PARAMETER_QUEST_ITEM, "APPLE_BASKET" } };
    QuestItemPopupView popup = Open<QuestItemPopupView>("GO_TO_QUEST_ITEM_POPUP", item);
    Assert.Equal(new[] { "APPLE_BASKET" }, AvatarProgression.Instance.CarriedQuestItems);
    QuestAsset asset = popup.GetComponentInChildren<QuestItemUI>().GetRevealItem(eQuestItem.APPLE_BASKET);
    Assert.False(asset.Sprite.MeshRenderer.enabled);
    Assert.True(Wiring.RunUntil(() => asset.Sprite.MeshRenderer.enabled, 600));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !(Flow.CurrentView is QuestItemPopupView), 600));

    AvatarProgression.Instance.CompleteQuest(eQuestItem.APPLE_BASKET);
    Open<QuestItemPopupView>("GO_TO_QUEST_ITEM_POPUP", item);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !(Flow.CurrentView is QuestItemPopupView), 600));
    Assert.Empty(AvatarProgression.Instance.CarriedQuestItems);
  }
}
