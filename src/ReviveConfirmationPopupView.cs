/*
 * Popup that asks the player to revive a fainted pony for gems or bits. OnViewLoaded reads the
 * currency, cost, pony and FTUX flag from its parameters and keeps only the matching purchase
 * button. It also pauses the game and takes over the back button, and OnPopupViewClosed resumes
 * the game and restores the back button. Outside FTUX, a button press spends the cost, resets the
 * pony's fatigue and closes the popup. In FTUX the player first sees a panel, is given the revive
 * cost in currency, either through the timeline's callback event or directly, and is led by circle
 * and ripple hints to the button before the revive runs.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReviveConfirmationPopupView : PopupView
{
  public const string FLOW_GO_TO_REVIVE_POPUP = "GO_TO_REVIVE_CONFIRMATION_POPUP";
  public const string PARAMETER_IS_FTUX = "IsFTUX";
  public const string PARAMETER_PONY_TO_REVIVE = "PonyId";
  public const string PARAM_REVIVE_CURRENCY = "ReviveCurrency";
  public const string PARAMETER_REVIVE_COST = "ReviveCost";
  private readonly static Vector3 CURRENCY_GIVE_POS = new Vector3(0.0f, 0.0f, -490f);
  private const string SHADER_PROPERTY_COLOR_RAMP_TEXTURE = "_RampTex";
  private const string PONY_ATLAS_DATA_PATH = "SpriteAtlases/Scenes/MysteryBoxSequence/PocketPonies/{0}_Atlas/{0}_AtlasData";
  private const float OVERLAY_ALPHA = 0.5f;
  private const string HINT_ID = "RevivePopupHint";
  private const string CIRCLE_HINT_ID = "RevivePopupCircleHint";
  [Header("DEBUGGING")]
  [SerializeField]
  [TypeSafeEnum(typeof (ePocketPonyId))]
  private string m_DebugPonyId;
  [SerializeField]
  private int m_DebugPonyLevel = 1;
  [Header("Background")]
  [SerializeField]
  private Renderer m_BlackOverlay;
  [Header("Pony")]
  [SerializeField]
  private Texture m_BaseTexture;
  [SerializeField]
  private Material m_RainbowTemplate;
  [SerializeField]
  private ReviveConfirmationPopupView.sPonySprite m_PonySprite;
  [SerializeField]
  private LocalizedText m_ReviveTitle;
  [Header("Buttons")]
  [SerializeField]
  private PurchasingUIButton m_GemButton;
  [SerializeField]
  private PurchasingUIButton m_BitButton;
  private PurchasingUIButton m_ActiveButton;
  [SerializeField]
  private UIButton m_CloseButton;
  [Header("FTUX")]
  [SerializeField]
  private TimelineAnimationStarter m_FtuxTimeline;
  [SerializeField]
  private GameObject m_GemAsset;
  [SerializeField]
  private GameObject m_BitAsset;
  [SerializeField]
  private CallbackEvent m_CallbackEvent;
  [SerializeField]
  private float m_CircleRadius;
  protected ePocketPonyId m_PonyId = ePocketPonyId.NONE;
  protected VisualFtuxPanel.ePanelType m_FtuxPanelType = VisualFtuxPanel.ePanelType.OTHER;
  protected bool m_IsFtux;
  private Type m_ReviveCurrency;
  private int m_ReviveCost;
  private FlowManager.BackButtonPressed m_PreviousBackAction;
  /// <summary>
  /// Material instances made at runtime for the pony sprite; OnDestroy destroys them.
  /// </summary>
  private List<Material> m_MaterialInstances = new List<Material>();

  protected override void OnDestroy()
  {
    base.OnDestroy();
    // Each tracked material is destroyed by hand, because Unity does not free materials created at
    // runtime when their owner is destroyed.
    for (int index = 0; index < this.m_MaterialInstances.Count; ++index)
    {
      UnityEngine.Object.Destroy(this.m_MaterialInstances[index]);
      this.m_MaterialInstances[index] = null;
    }
    this.m_MaterialInstances.Clear();
  }

  public override void OnViewLoaded(Dictionary<string, object> parameters)
  {
    if (parameters.ContainsKey(PARAMETER_IS_FTUX) && (bool) parameters[PARAMETER_IS_FTUX])
      this.m_IsFtux = true;
    if (parameters.ContainsKey(PARAM_REVIVE_CURRENCY))
      this.m_ReviveCurrency = (Type) parameters[PARAM_REVIVE_CURRENCY];
    if (this.m_ReviveCurrency != null)
    {
      // The chosen currency hides the other button and asset and hooks the matching give method to
      // the callback event, which grants the currency during the FTUX timeline.
      if (this.m_ReviveCurrency == typeof (GemCurrency))
      {
        this.m_BitButton.gameObject.SetActive(false);
        this.m_CallbackEvent.OnEventTriggered += new Action(this.GiveGems);
        this.m_ActiveButton = this.m_GemButton;
        this.m_BitAsset.SetActive(false);
      }
      else if (this.m_ReviveCurrency == typeof (BitCurrency))
      {
        this.m_GemButton.gameObject.SetActive(false);
        this.m_CallbackEvent.OnEventTriggered += new Action(this.GiveBits);
        this.m_ActiveButton = this.m_BitButton;
        this.m_GemAsset.SetActive(false);
      }
      if (parameters.ContainsKey(PARAMETER_REVIVE_COST))
        this.m_ReviveCost = (int) parameters[PARAMETER_REVIVE_COST];
      if (this.m_ActiveButton != null)
      {
        if (!this.m_ActiveButton.gameObject.activeSelf)
          this.m_ActiveButton.gameObject.SetActive(true);
        this.m_ActiveButton.Initialize(this.m_ReviveCost);
        if (this.m_IsFtux)
          this.m_ActiveButton.ClearRedirectAction();
      }
    }
    this.m_ReviveTitle.RefreshText();
    base.OnViewLoaded(parameters);
    // Paired with the Resume in OnPopupViewClosed.
    PauseManager.Instance.Pause();
    if (parameters.ContainsKey(PARAMETER_PONY_TO_REVIVE))
      this.m_PonyId = (ePocketPonyId) parameters[PARAMETER_PONY_TO_REVIVE].ToString();
    this.SetupVisuals(Singleton<PocketPonyDataManager>.Instance.GetPonyData(this.m_PonyId));
    SingletonComponent<TopHUDController>.Instance.RefreshDepth();
    this.m_ActiveButton.ButtonFiredResponse += new UIButtonResponse(this.OnReviveButtonFired);
    // The previous back handler is saved here and restored on close; in FTUX no handler is set,
    // while outside FTUX back calls CloseView.
    this.m_PreviousBackAction = FlowManager.Instance.OnBackButtonPressed;
    FlowManager.Instance.OnBackButtonPressed = null;
    if (this.m_IsFtux)
    {
      SingletonComponent<TouchManager>.Instance.ClearAllowableTouches();
      SingletonComponent<TopHUDController>.Instance.ToggleButtons(false);
      this.m_CloseButton.SetEnabled(false);
      // The disabled close button is dimmed to half alpha to match its disabled state.
      this.m_CloseButton.m_Sprite.Alpha = 0.5f;
      Telemetry.FTUX_Steps(EnumExtensions.EnumToAssetName(eTelemetryFTUXSteps.FIRST_TIME_POCKET_PONY_FAINTED_FTUX.ToString()));
      this.m_FtuxTimeline.PrewarmEvents(true);
    }
    else
    {
      this.m_FtuxTimeline.gameObject.SetActive(false);
      FlowManager.Instance.OnBackButtonPressed = new FlowManager.BackButtonPressed(this.CloseView);
    }
  }

  protected override void StartOpeningSequence()
  {
    base.StartOpeningSequence();
    // Fades the black overlay to 0.5 alpha over 0.5 seconds, starting from the zero alpha set in
    // SetupVisuals; StartClosingSequence fades it back to zero.
    this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(this.m_BlackOverlay, 0.5f, 0.5f), true);
  }

  protected override void StartClosingSequence()
  {
    base.StartClosingSequence();
    this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(this.m_BlackOverlay, 0.0f, 0.5f), true);
    SingletonComponent<HintManager>.Instance.StopHint("RevivePopupHint");
  }

  protected override void OnPopupViewOpened()
  {
    base.OnPopupViewOpened();
    if (!this.m_IsFtux)
      return;
    // Starts the FTUX chain: the panel receives StartFtuxTimeline as a callback and the
    // OnFaintFtuxGemsGiven game event.
    SingletonComponent<VisualFtuxManager>.Instance.Show(this.m_FtuxPanelType, "FTUX_FAINTED_FREE_GEMS", VisualFtuxManager.ePanelPosition.TOP, null, new Action(this.StartFtuxTimeline), null, GameEvent.OnFaintFtuxGemsGiven, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
  }

  protected override void OnPopupViewClosed()
  {
    base.OnPopupViewClosed();
    PauseManager.Instance.Resume();
    FlowManager.Instance.OnBackButtonPressed = this.m_PreviousBackAction;
  }

  private void SetupVisuals(PocketPonyData ponyData)
  {
    Color color = this.m_BlackOverlay.material.color;
    // Alpha starts at zero so the opening fade begins from a clear overlay.
    color.a = 0.0f;
    this.m_BlackOverlay.material.color = color;
    Material baseMaterial = null;
    Material rainbowMaterial = null;
    TorriDex animationData = null;
    if (ponyData != null)
    {
      if (baseMaterial == null)
        baseMaterial = ColourRamping.CreateMaterial(this.m_PonySprite.BaseSprite.MeshRenderer.sharedMaterial, this.m_BaseTexture, ColourRamping.eRampingShader.REGULAR);
      this.m_PonySprite.BaseSprite.MeshRenderer.sharedMaterial = baseMaterial;
      eElementId.SetMultiRampColor(ponyData.Element, this.m_PonySprite.BaseSprite);
      ePocketPonyId ponyId = ponyData.PonyId;
      // The stripped pony id fills both {0} slots of the atlas path; when no asset loads, the
      // sprite keeps its current collection.
      animationData = Resources.Load<TorriDex>(string.Format("SpriteAtlases/Scenes/MysteryBoxSequence/PocketPonies/{0}_Atlas/{0}_AtlasData", ePocketPonyId.StrippedPonyId(ponyId)));
      if (animationData != null)
        this.m_PonySprite.PonySprite.SwitchCollectionAndSprite(animationData);
      if (this.m_RainbowTemplate != null && ponyData.Rarity == ePocketPonyRarity.RAINBOW)
      {
        // ApplyRainbowShader can hand back a new material through the ref argument; that material
        // is tracked for OnDestroy and the local is cleared.
        PocketPony.ApplyRainbowShader(ponyId, this.m_PonySprite.PonySprite.MeshRenderer, this.m_RainbowTemplate, ref rainbowMaterial);
        if (rainbowMaterial != null)
        {
          this.m_MaterialInstances.Add(rainbowMaterial);
          rainbowMaterial = null;
        }
      }
    }
    else
      this.m_PonySprite.Root.SetActive(false);
  }

  private void OnReviveButtonFired()
  {
    // The handler unsubscribes itself first, so it runs once per load.
    this.m_ActiveButton.ButtonFiredResponse -= new UIButtonResponse(this.OnReviveButtonFired);
    if (this.m_IsFtux)
      SingletonComponent<HintManager>.Instance.StopHint("RevivePopupCircleHint");
    else if (!this.m_ActiveButton.WillTriggerRedirect)
      this.ReviveAndClose();
  }

  private void ReviveAndClose()
  {
    ReviveEffectController.IsPaused = false;
    // Marking the faint FTUX complete stops PonyStatsView from firing the fainted-pony event
    // again.
    SaveManager.Instance.HasCompletedFaintFtux = true;
    if (this.m_ReviveCurrency == typeof (GemCurrency))
      SingletonComponent<TopHUDController>.Instance.GemUIController.SpendCurrency("Revive", this.m_ReviveCost, 1, !this.m_IsFtux);
    else if (this.m_ReviveCurrency == typeof (BitCurrency))
      SingletonComponent<TopHUDController>.Instance.BitUIController.SpendCurrency("Revive", this.m_ReviveCost, 1, !this.m_IsFtux);
    Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(this.m_PonyId).ResetFatigue();
    // The pony id goes back under "PonyId", which PonyStatsView checks before logging the revive.
    FlowManager.Instance.TriggerAction("CLOSE", new Dictionary<string, object>()
    {
      {
        PARAMETER_PONY_TO_REVIVE,
        this.m_PonyId
      }
    }, null, LoadSceneMode.Additive);
  }

  private void StartFtuxTimeline()
  {
    // Touches stay off until OnCircleInDone turns them back on after the currency tally and the
    // circle hint.
    SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
    // The timeline (whose callback event grants the currency) plays only for costs above 4.
    // Smaller costs get the revive currency straight away.
    if (this.m_ReviveCost > 4)
      this.m_FtuxTimeline.Play(new Action(this.OnFtuxTimelineDone));
    else if (this.m_ReviveCurrency == typeof (BitCurrency))
      this.GiveBits();
    else
      this.GiveGems();
  }

  private void OnFtuxTimelineDone()
  {
    this.m_FtuxTimeline.gameObject.SetActive(false);
  }

  private void GiveGems()
  {
    // The handler is subscribed before the currency is given, so the tally completion reaches
    // OnCurrencyGiven.
    SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete += new Action(this.OnCurrencyGiven);
    SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.ReviveFTUX, this.m_ReviveCost, false, ReviveConfirmationPopupView.CURRENCY_GIVE_POS, false);
  }

  private void GiveBits()
  {
    SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete += new Action(this.OnCurrencyGiven);
    SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.ReviveFTUX, this.m_ReviveCost, false, ReviveConfirmationPopupView.CURRENCY_GIVE_POS, false);
  }

  private void OnCurrencyGiven()
  {
    SingletonComponent<HintManager>.Instance.PlayCircleHint("RevivePopupCircleHint", this.m_ActiveButton.transform.position, this.m_CircleRadius, 0.0f, new Action(this.ReviveAndClose), "GUI", new Action(this.OnCircleInDone));
    // The handler is removed from both controllers because only one was subscribed, and removing a
    // handler that is absent does nothing.
    SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete -= new Action(this.OnCurrencyGiven);
    SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete -= new Action(this.OnCurrencyGiven);
    // This ripple hint is stopped in StartClosingSequence.
    SingletonComponent<HintManager>.Instance.PlayRippleHint("RevivePopupHint", this.m_ActiveButton.transform.position, 0, 0.0f, null, "GUI", 0.0f);
  }

  private void OnCircleInDone()
  {
    this.m_ActiveButton.SetEnabled(true);
    SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
  }

  private void CloseView()
  {
    // Back-button handler outside FTUX; it closes without a pony id, so PonyStatsView logs no
    // revive.
    FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
  }

  [Serializable]
  private struct sPonySprite
  {
    public GameObject Root;
    public AlriLix PonySprite;
    public AlriLix BaseSprite;
  }
}
