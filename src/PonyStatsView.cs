/*
 * Stats screen that lists ponies in diorama order and lets a scroll controller centre one of them.
 * The list holds only rainbow ponies or only classic ponies, depending on whether rainbow mode is
 * on for the diorama. Loading builds the list and picks the starting pony from the "PonyID"
 * parameter, and opening starts an FTUX state when one was passed under "FTUXState". Scroll-end
 * notices mark the centred unlocked pony as selected and may fire the fainted-pony event.
 * Regaining focus refreshes the pages and brings back the music clip that was playing when the
 * view loaded.
 */
using TelraTia.Extensions;
using PocketPonies.PonyStatsPage;
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PonyStatsView : View
{
  public const string FTUX_STATE_KEY = "FTUXState";
  public const string SELECTED_PONY_ID_KEY = "PonyID";
  private readonly List<ePocketPonyId> m_OrderedPonies = new List<ePocketPonyId>();
  private string m_FTUXStateId = string.Empty;
  private AudioClip m_LastPlayingMusic;
  [SerializeField]
  private StatPageScrollItemController m_ScrollItemController;
  [Header("FTUX")]
  [SerializeField]
  private StatPageFTUXContext m_FTUXContext;
  [Header("DEBUGGING")]
  [TypeSafeEnum(typeof (ePocketPonyId))]
  [SerializeField]
  private string m_SelectedPonyId;
  [Header("Debug UI")]
  [SerializeField]
  private Text m_UnlockButtonText;
  [Space]
  [SerializeField]
  private GameObject m_ReviveDebugParent;
  [SerializeField]
  private Text m_ReviveButtonText;
  [Space]
  [SerializeField]
  private InputField m_LevelUpDebugInputField;
  [SerializeField]
  private Text m_LevelPlaceholderText;
  [SerializeField]
  private GameObject m_LevelUpDebugParent;
  [Space]
  [SerializeField]
  private InputField m_XPDebugInputField;
  [SerializeField]
  private Text m_XPPlaceholderText;
  [SerializeField]
  private GameObject m_XPDebugParent;

  public override void OnViewLoaded(Dictionary<string, object> parameters)
  {
    base.OnViewLoaded(parameters);
    this.Initialize(parameters);
    // Captured after Initialize; CloseView stops the music if this is null, and GainFocus resyncs
    // to it if it is not.
    this.m_LastPlayingMusic = AudioManager.Instance.PlayingMusicClip;
    Telemetry.Pony_Stats_Selected(EnumExtensions.EnumToAssetName(this.m_ScrollItemController.CentredPonyId.Value));
  }

  protected override void StartOpeningSequence()
  {
    SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, "OPEN_SADDLEBAG_PONIES", null);
    SingletonComponent<BottomHUDController>.Instance.Hide(false, null);
    base.StartOpeningSequence();
  }

  protected override void OnViewOpened()
  {
    base.OnViewOpened();
    if (string.IsNullOrEmpty(this.m_FTUXStateId))
      return;
    this.m_FTUXContext.StartFTUX(this.m_FTUXStateId);
  }

  public override void CloseView(Dictionary<string, object> parameters)
  {
    // Sent under "LAST_VIEWED_PONY_ID_KEY" so the next view can read which pony was centred.
    parameters.Add("LAST_VIEWED_PONY_ID_KEY", this.m_ScrollItemController.CentredPonyId);
    if (this.m_LastPlayingMusic == null)
      AudioManager.Instance.StopMusic(false);
    base.CloseView(parameters);
  }

  public override void GainFocus(Dictionary<string, object> parameters)
  {
    base.GainFocus(parameters);
    SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, "OPEN_SADDLEBAG_PONIES", null);
    // FTUX focus handling runs only when an FTUX state id was passed at load.
    if (!string.IsNullOrEmpty(this.m_FTUXStateId))
      this.m_FTUXContext.GainFocus(parameters);
    this.Refresh();
    // Matches the "PonyId" key that the revive popup sends with its CLOSE action, so a revive is
    // logged only on return from that popup with a pony.
    if (FlowManager.Instance.LastActiveViewKey == "REVIVE_CONFIRMATION_POPUP" && this.m_Parameters.ContainsKey("PonyId"))
      Telemetry.Pony_Stats_Pony_Revived();
    if (!(this.m_LastPlayingMusic != null))
      return;
    AudioManager.Instance.SyncMusicTrackToUIMusic(this.m_LastPlayingMusic, true);
    AudioManager.Instance.SetMusicAsLooping(true);
  }

  public override void OnNotify(ISubject subject, object args)
  {
    base.OnNotify(subject, args);
    // Only the item manager's "ScrollEnded" message is handled; other subjects and messages stop
    // here after the base call.
    if (!(subject is StatPageItemManager) || string.Compare((string) args, "ScrollEnded") != 0)
      return;
    StatPage centredStatPage = this.m_ScrollItemController.CentredStatPage;
    Telemetry.Pony_Stats_Selected(EnumExtensions.EnumToAssetName(centredStatPage.PonyId.Value));
    if (centredStatPage != null && centredStatPage.Progression != null && StoreUtilities.IsPonyUnlocked(centredStatPage.PonyId))
    {
      centredStatPage.Progression.HasBeenSelected = true;
      // The fainted-pony event fires only while the faint FTUX is not yet complete and only for a
      // fatigued pony.
      if (!SaveManager.Instance.HasCompletedFaintFtux && centredStatPage.Progression.IsFatigued)
        GameEvents.Fire(GameEvent.OnFaintedPonyOnScreen, this, centredStatPage);
    }
    this.DebugUpdateButtonText();
  }

  private void Initialize(Dictionary<string, object> parameters)
  {
    this.m_OrderedPonies.Clear();
    bool isRainbow = RainbowMode.IsEnabled(RainbowMode.eLocation.DIORAMA);
    // Walks the dioramas in DioramaOrderList order and keeps each pony of the active mode; for
    // example, with rainbow mode on, a diorama holding one classic pony and one rainbow pony adds
    // only the rainbow one.
    for (int index = 0; index < eSaddlebagDiorama.DioramaOrderList.Count; ++index)
    {
      eSaddlebagDiorama key = (eSaddlebagDiorama) eSaddlebagDiorama.DioramaOrderList[index];
      if (eSaddlebagDiorama.DIORAMA_CONTENT.ContainsKey(key))
      {
        List<ePocketPonyId> dioramaContent = (List<ePocketPonyId>) eSaddlebagDiorama.DIORAMA_CONTENT[(eSaddlebagDiorama) eSaddlebagDiorama.DioramaOrderList[index]];
        for (int i = 0; i < dioramaContent.Count; ++i)
        {
          if (isRainbow && ePocketPonyId.ALL_RAINBOW.Contains(dioramaContent[i]) || !isRainbow && ePocketPonyId.ALL_CLASSIC.Contains(dioramaContent[i]))
            this.m_OrderedPonies.Add(dioramaContent[i]);
        }
      }
    }
    // The filtered list needs at least one pony, since its first entry is the default when no
    // "PonyID" is passed.
    ePocketPonyId defaultPony = this.m_OrderedPonies[0];
    if (parameters.ContainsKey("PonyID"))
      defaultPony = (ePocketPonyId) parameters["PonyID"].ToString();
    this.m_ScrollItemController.Initialize(this.m_OrderedPonies, defaultPony);
    this.DebugUpdateButtonText();
    if (!parameters.ContainsKey("FTUXState"))
      return;
    // Kept for OnViewOpened, which starts the FTUX, and for GainFocus, which forwards focus to it.
    this.m_FTUXStateId = parameters["FTUXState"].ToString();
  }

  private void Refresh()
  {
    this.m_ScrollItemController.Refresh();
    this.DebugUpdateButtonText();
  }

  private void StandaloneScene()
  {
    // Runs only when no FlowManager exists: it sets up localization, data, configuration and lock
    // state by hand, then calls OnViewLoaded and OnViewOpened directly.
    if (!FlowManager.IsInstanceNull)
      return;
    LocalizationManager.Instance.InitWithSavedLanguage();
    if (DataServerClient.IsInstanceNull)
      DataServerClient.Instance.Initialize("MyLittlePonyPocketPonies1.5.1", LocalizationManager.Instance.Language, null, DataServerClient.eDataServerCallbackMode.Single);
    if (ConfigurationManager.IsInstanceNull)
      ConfigurationManager.Instance.Initialize();
    StoreUtilities.InitializePonyLockState();
    eSaddlebagDiorama.DioramaOrderList = eSaddlebagDiorama.DIORAMA_ORDER_LIST;
    bool isRainbow = false;
    Dictionary<string, object> dictionary = new Dictionary<string, object>();
    // When the inspector debug pony is set, it becomes the starting pony and decides whether
    // diorama rainbow mode is switched on.
    if (this.m_SelectedPonyId != (string) ePocketPonyId.NONE)
    {
      dictionary.Add("PonyID", this.m_SelectedPonyId);
      isRainbow = ePocketPonyId.ALL_RAINBOW.Contains((ePocketPonyId) this.m_SelectedPonyId);
    }
    RainbowMode.ToggleMode(RainbowMode.eLocation.DIORAMA, isRainbow);
    this.OnViewLoaded(dictionary);
    this.OnViewOpened();
  }

  private void DebugUpdateButtonText()
  {
  }

  private void UnlockPony(ePocketPonyId ponyId)
  {
  }

  private void LockPony(ePocketPonyId ponyId)
  {
  }

  public void DebugToggleUnlock()
  {
  }

  public void DebugToggleRevive()
  {
  }

  public void DebugSetLevel()
  {
  }

  public void DebugSetXP()
  {
  }
}
