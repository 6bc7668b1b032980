using PocketPonies.Discord;
using PocketPonies.Discord.Challenge;
using PocketPonies.Discord.Payoff;
using PocketPonies.QuestSystem;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View controller for the challenge payoff timeline.
/// </summary>
public class DiscordPayoffView : View
{
    #region Constants

    public const string PARAMETER_PAYOFF_DEFINITION = "PayoffDefinition";

    private const string SCREENSHOT_LAYER = "Screenshot";
    private const string NEXT_BTN_RIPPLE_HINT = "NextButtonRipple";

    /// <summary>
    /// This is longer than any fill is expected to take. The shake is stopped explicitly when a
    /// reward pauses the bar and when the fill completes.
    /// </summary>
    private const float METER_SHAKE_TIME = 10f;

    private const float COLLECTED_REWARD_COLOR_LERP_RATIO = 0.4f;
    private const float COLLECTED_REWARD_OVERLAY_SATURATION = 0.8f;

    private const float TOP_HUD_LERP_DOWN_OFFSET = 15f;
    private const float TOP_HUD_LERP_UP_OFFSET = 100f;
    private const float TOP_HUD_OFFSCREEN_LERP_TIME = 0.3f;
    private const float TOP_HUD_BOUNCE_TIME = 0.15f;

    #endregion

    #region Inspector

    [HeaderAttribute("DEBUGGING")]
    [SerializeField]
    private DiscordPayoffDefinition m_PayoffDefinition;
    [SerializeField]
    private ChallengeDefinition m_ChallengeDefinition;

    #region Screenshot

    [HeaderAttribute("Screenshots")]
    [SerializeField]
    private Renderer m_ScreenshotQuad;
    [SerializeField]
    private Renderer m_ScreenshotQuadDark;

    #endregion

    #region Timeline

    [SerializeField]
    [HeaderAttribute("Timeline")]
    private UnityEngine.Playables.PlayableDirector m_Director;
    [SerializeField]
    private CallbackEvent m_ToggleTopHudEvent;
    private bool m_IsPlaying;
    private bool m_IsSkipped;
    private bool m_IsResumed;

    #endregion

    #region Mystery Box

    [SerializeField]
    [HeaderAttribute("Mystery Box Reward Timeline")]
    private TimelineAnimationStarter m_MysteryBoxOutroTimeline;
    [SerializeField]
    private MysteryBoxRevealSprite m_MysteryBoxOutroSprite;
    [SerializeField]
    private ParticleSystem m_ConfettiCannons;
    [SerializeField]
    private CallbackEvent m_ConfettiCallback;

    #endregion

    #region Rewards

    [SerializeField]
    [HeaderAttribute("Rewards")]
    private List<TextMeshPro> m_RewardTexts;
    [SerializeField]
    private List<TextMeshPro> m_RewardThresholdTexts;
    [SerializeField]
    private List<BouncyScale> m_RewardBouncyScales;
    [SerializeField]
    private List<BouncyScale> m_RewardThresholdBouncyScales;
    [SerializeField]
    private DiscordPayoffProgressBar m_ProgressBar;
    [SerializeField]
    private ParticleSystem m_RewardCollectionBurst;
    [SerializeField]
    private ParticleSystem m_MeterFillParticles;
    [SerializeField]
    private List<Renderer> m_CollectedRewardRenderers;
    [SerializeField]
    private Camera m_ScreenshotCamera;
    private List<RenderTexture> m_RewardRenderTexture = new List<RenderTexture>();
    private readonly Color32 COLLECTED_REWARD_NUMBER_COLOR = new Color32(0, 119, 153, 255);
    private readonly Color32 COLLECTED_REWARD_OVERLAY_COLOR = new Color32(55, 39, 73, 102);

    #endregion

    #region Top HUD Animations

    [SerializeField]
    [HeaderAttribute("Top UI")]
    private Transform m_DiscordTopUI;
    [SerializeField]
    private Transform m_PauseButtonTransform;
    [SerializeField]
    private Transform m_EnemySpriteTransform;
    [SerializeField]
    private TextMeshPro m_LeftEnemyCounter;
    [SerializeField]
    private TextMeshPro m_RightEnemyCounter;
    [SerializeField]
    private CallbackEvent m_StartMoveTopHudCallback;
    private float m_InitialEnemyCounter;
    private float m_CurrentEnemyCounter;

    #endregion

    #region End Buttons

    protected List<BouncyScale> m_ButtonBounces = new List<BouncyScale>();
    [SerializeField]
    [HeaderAttribute("UI Buttons")]
    private UIButton m_NextButton;
    [SerializeField]
    private UIButton m_SkipTimelineButton;
    [SerializeField]
    private AudioClip m_NextButtonAppearSFX;

    #endregion

    #region VFX

    [SerializeField]
    [HeaderAttribute("VFX")]
    private ShakeTransform m_MeterShake;

    #endregion

    #region Debugging

    [SerializeField]
    private bool m_IsHandlingPauseManager = true;
    [SerializeField]
    private float m_TimelineUpdateSpeed = 1f;

    #endregion
    #endregion

    #region Members

    private List<TimelineBaseEvent> m_TimelineEvents = new List<TimelineBaseEvent>();

    protected Dictionary<Material, Material> m_DuplicateSharedMaterials = new Dictionary<Material, Material>();

    private Timer m_MeterFillDelayTimer = new Timer(0);
    private float m_MeterFillEndRatio;

    /// <summary>
    /// Replaced in StartMeterFill by 0.75 times the actual target ratio.
    /// </summary>
    private float m_StopMeterFillRatio = 0.75f;

    private int m_TopHudPositionIndex;
    private Timer m_TopHudTimer = new Timer(0);
    private bool m_CanUpdateTopHud;
    private List<Vector3> m_TopHudTargetPositions = new List<Vector3>();

    private bool m_IsDone;

    #endregion

    #region Unity Messages

    /// <summary>
    /// Update once per frame.
    /// </summary>
    protected virtual void Update()
    {
        if (PauseManager.Instance.IsPaused && m_IsHandlingPauseManager)
            return;

        // Ticks before the m_IsPlaying check because the fill delay starts after the intro sets
        // m_IsPlaying to false. Without this order StartMeterFill would never fire. While paused,
        // the delay is frozen too.
        m_MeterFillDelayTimer.Update();

        if (!m_IsPlaying)
            return;

        UpdateTimeline();

        if (m_CanUpdateTopHud)
        {
            m_TopHudTimer.Update();

            MoveTopHudIcons();
        }

        if(m_TimelineEvents != null)
        {
            // Events are fed only while time is within the duration, so a skip that jumps past the
            // end does not push an out-of-range time to them.
            if (m_Director.time <= m_Director.duration)
            {
                for (int i = 0; i < m_TimelineEvents.Count; i++)
                {
                    m_TimelineEvents[i].OnTimelineUpdated((float)m_Director.time);
                }
            }

            // OnIntroTimelineDone clears m_IsPlaying, so it runs only once per play.
            if (m_Director.time >= m_Director.duration)
            {
                OnIntroTimelineDone();
            }
        }
    }

    /// <summary>
    /// Called when the MonoBehaviour will be destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Copies the keys first, because assigning into the dictionary while enumerating its Keys
        // would invalidate the enumerator.
        List<Material> keys = new List<Material>(m_DuplicateSharedMaterials.Keys);

        for (int i = 0; i < keys.Count; i++)
        {
            UnityEngine.Object.Destroy(m_DuplicateSharedMaterials[keys[i]]);
            m_DuplicateSharedMaterials[keys[i]] = null;
        }

        m_DuplicateSharedMaterials.Clear();

        if (!FlowManager.IsInstanceNull)
        {
            // The challenge screenshots are released only when leaving to the overworld or to the
            // character dialog. Any other exit keeps them.
            if (FlowManager.Instance.LastUsedActionKey == "GO_TO_OVERWORLD" ||
                FlowManager.Instance.LastUsedActionKey == "GO_TO_CHARACTER_DIALOG")
            {
                FlowManager.Instance.ReleaseScreenShot("CHALLENGE_SCREENSHOT");
                FlowManager.Instance.ReleaseScreenShot("CHALLENGE_SCREENSHOT_NO_PONIES");
            }
        }

        for (int i = 0; i < m_RewardRenderTexture.Count; i++)
        {
            if (m_RewardRenderTexture[i] != null)
            {
                m_RewardRenderTexture[i].Release();
                m_RewardRenderTexture[i] = null;
            }
        }

        SingletonComponent<HintManager>.Instance.StopHint(NEXT_BTN_RIPPLE_HINT);
    }
    #endregion

    #region View

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        if (FlowManager.Instance.SavedScreenshots.ContainsKey("CHALLENGE_SCREENSHOT"))
        {
            m_ScreenshotQuad.material.mainTexture = FlowManager.Instance.SavedScreenshots["CHALLENGE_SCREENSHOT"];
        }

        if (FlowManager.Instance.SavedScreenshots.ContainsKey("CHALLENGE_SCREENSHOT_NO_PONIES"))
        {
            m_ScreenshotQuadDark.material.mainTexture = FlowManager.Instance.SavedScreenshots["CHALLENGE_SCREENSHOT_NO_PONIES"];
        }

        if (parameters.ContainsKey(PARAMETER_PAYOFF_DEFINITION))
        {
            m_PayoffDefinition = (DiscordPayoffDefinition) parameters[PARAMETER_PAYOFF_DEFINITION];
        }

        if(parameters.ContainsKey("ChallengeDefinition"))
        {
            m_ChallengeDefinition = (ChallengeDefinition) parameters["ChallengeDefinition"];
        }

        SceneInitialization();

        List<TextOutline> textOutlines = new List<TextOutline>();

        m_Director.GetComponentsInChildren<TextOutline>(textOutlines);

        for (int i = 0; i < textOutlines.Count; i++)
        {
            // Runs after SceneInitialization has written the reward texts, so the outlines match
            // the new strings.
            textOutlines[i].RefreshText();
        }

        m_Director.GetComponentsInChildren<TimelineBaseEvent>(m_TimelineEvents);

        // Sorted so OnTimelineStarted and OnTimelineUpdated reach events in their compare order.
        m_TimelineEvents.Sort();

        for (int i = 0; i < m_TimelineEvents.Count; i++)
        {
            m_TimelineEvents[i].OnTimelineStarted();
        }

        // Shows the first frame and then holds it. Playback starts in OnViewOpened.
        m_Director.Evaluate();
        m_Director.Pause();
    }

    public override void CloseView(Dictionary<string, object> parameters)
    {
        base.CloseView(parameters);

        m_IsPlaying = false;

        m_NextButton.ButtonFiredResponse -= OnNextButtonFired;
        m_SkipTimelineButton.ButtonFiredResponse -= OnSkipTimelineFired;
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        m_NextButton.ButtonFiredResponse += OnNextButtonFired;
        m_SkipTimelineButton.ButtonFiredResponse += OnSkipTimelineFired;

        // A resumed view keeps its current timeline position and does not restart.
        if (!m_IsResumed)
        {
            m_IsPlaying = true;

            // Rewinds so each fresh open plays the intro from the start.
            m_Director.time = m_Director.initialTime;
            m_Director.Play();
        }

        QuestManager.Instance.UpdateNotifications();
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        QuestManager.Instance.HideNotifications();
    }

    /// <summary>
    /// Setup initial scene values and prefabs
    /// </summary>
    private void SceneInitialization()
    {
        InitializeButtons();

        Type currecyType = null;

        int rewardAmount;

        for (int i = 0; i < m_ChallengeDefinition.CurrentMissionData.RewardTiers.Count; i++)
        {
            // m_RewardThresholdTexts needs an entry for every tier. m_RewardTexts may be shorter,
            // and tiers past its end get no amount label.
            m_RewardThresholdTexts[i].text = m_ChallengeDefinition.CurrentMissionData.RewardTiers[i].ToString();

            if (i < m_RewardTexts.Count)
            {
                rewardAmount = m_ChallengeDefinition.CurrentMissionData.GetCurrencyReward(i + 1, out currecyType);
                m_RewardTexts[i].text = rewardAmount.ToString().Trim();
            }
        }

        SetupTopHud();

        // The bar's maximum is the last tier's kill count.
        m_ProgressBar.Initialize(m_ChallengeDefinition.CurrentMissionData.RewardTiers[m_ChallengeDefinition.CurrentMissionData.RewardTiers.Count - 1], UpdateEnemyCounter, OnProgressBarPaused, OnProgressBarUpdateComplete);

        Vector3 position = m_MysteryBoxOutroTimeline.transform.position;
        // Puts the mystery box one unit below the top HUD's ZDepth.
        position.z = SingletonComponent<TopHUDController>.Instance.ZDepth - 1;

        m_MysteryBoxOutroTimeline.transform.position = position;
        m_MysteryBoxOutroSprite.SwitchBoxSprite(eMysteryBoxType.RAINBOW);
        m_MysteryBoxOutroTimeline.PrewarmEvents();

        for (int i = 0; i < m_CollectedRewardRenderers.Count; i++)
        {
            m_RewardRenderTexture.Add(null);

            RenderTexture renderedTexture = m_RewardRenderTexture[i];

            CameraUtilities.TakeScreenshot(m_ScreenshotCamera, m_RewardBouncyScales[i].transform, m_CollectedRewardRenderers[i], ref renderedTexture, "DiscordPayoffReward", SCREENSHOT_LAYER);
            // Kept in the list, so OnDestroy releases the texture the screenshot made.
            m_RewardRenderTexture[i] = renderedTexture;

            m_CollectedRewardRenderers[i].material.SetColor("_LerpColor", COLLECTED_REWARD_OVERLAY_COLOR);
            m_CollectedRewardRenderers[i].material.SetFloat("_LerpRatio", COLLECTED_REWARD_COLOR_LERP_RATIO);
            m_CollectedRewardRenderers[i].material.SetFloat("_Saturation", COLLECTED_REWARD_OVERLAY_SATURATION);

            // The collected overlay stays hidden on the first play, when nothing was earned, and
            // for tiers whose index is EarnedRewards or above. Otherwise the tier starts out marked
            // as already collected.
            if (Singleton<DiscordEventProgression>.Instance.PlayCount == 1 || Singleton<DiscordEventProgression>.Instance.EarnedRewards == 0 || Singleton<DiscordEventProgression>.Instance.EarnedRewards <= i)
            {
                m_CollectedRewardRenderers[i].gameObject.SetActive(false);
            }
            else
            {
                m_RewardThresholdTexts[i].color = COLLECTED_REWARD_NUMBER_COLOR;
                m_RewardBouncyScales[i].gameObject.SetActive(false);
            }
        }

        // Aims the fill particles at the bar's bottom anchor.
        m_MeterFillParticles.transform.LookAt(m_ProgressBar.BottomAnchorPosition);
        m_ConfettiCallback.OnEventTriggered += () =>
        {
            m_ConfettiCannons.Play(true);
        };
    }

    private void OnIntroTimelineDone()
    {
        m_IsPlaying = false;

        // With Hold extrapolation the director is left running so its last frame stays on screen.
        if (m_Director.extrapolationMode != UnityEngine.Playables.DirectorWrapMode.Hold)
            m_Director.Stop();

        if(m_PayoffDefinition.DestroyedEnemyCount > 0)
        {
            m_MeterFillDelayTimer.m_OnDone = StartMeterFill;
            // The meter waits for one full cycle of the fill particles before it starts moving.
            m_MeterFillDelayTimer.Start(m_MeterFillParticles.main.duration);
            m_MeterFillParticles.Play();
        }
        else
        {
            ShowButtons();
        }
    }

    #endregion

    #region Button Callback
    private void OnNextButtonFired()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(PARAMETER_PAYOFF_DEFINITION, m_PayoffDefinition);

        FlowManager.Instance.TriggerAction("GO_TO_OVERWORLD", parameters);
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Initializes the ends buttons
    /// </summary>
    private void InitializeButtons()
    {
        m_ButtonBounces.AddRange(m_NextButton.GetComponentsInChildren<BouncyScale>());

        for (int i = 0; i < m_ButtonBounces.Count; i++)
        {
            m_ButtonBounces[i].Initialize();
        }

        // The next button stays hidden until ShowButtons.
        m_NextButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Setup Top UI requirements
    /// </summary>
    private void SetupTopHud()
    {
        SingletonComponent<TopHUDController>.Instance.ShowDiscordTimer();

        m_InitialEnemyCounter = m_PayoffDefinition.DestroyedEnemyCount;

        SetupTopHudTimerLerpPositions(SingletonComponent<TopHUDController>.Instance.DiscordTimerAnchor.localPosition);

        m_StartMoveTopHudCallback.OnEventTriggered += StartTopHudMoveTimer;
    }

    /// <summary>
    /// Sets Next Button is active
    /// </summary>
    private void ShowButtons()
    {
        // Guards against being reached from both the zero-kill path and the bar-complete path, so
        // the sound, bounce and hint play only once.
        if (!m_NextButton.gameObject.activeSelf)
        {
            AudioManager.Instance.PlaySFX(m_NextButtonAppearSFX);
            m_NextButton.gameObject.SetActive(true);

            for (int i = 0; i < m_ButtonBounces.Count; i++)
            {
                m_ButtonBounces[i].StartBounce(null, null);
            }

            PlayNextButtonHint();
        }
    }

    private void PlayNextButtonHint()
    {
        SingletonComponent<HintManager>.Instance.PlayRippleHint(NEXT_BTN_RIPPLE_HINT, m_NextButton.transform.position, 2, TOP_HUD_LERP_DOWN_OFFSET);
    }

    /// <summary>
    /// Callback function for Skip Timeline button
    /// </summary>
    private void OnSkipTimelineFired()
    {
        if (!m_IsSkipped)
        {
            // Unsubscribing and setting m_IsSkipped make the skip act only once.
            m_SkipTimelineButton.ButtonFiredResponse -= OnSkipTimelineFired;

            m_IsSkipped = true;

            if (m_Director.playableGraph.IsPlaying())
            {
                // Jumping to the end lets the next Update call OnIntroTimelineDone.
                m_Director.time = m_Director.duration;
            }

            GameEvents.Fire(GameEvent.OnSceneSkipTriggered, this);
        }
    }

    /// <summary>
    /// We need to manually tick the playable graph since the director is in manual update mode.
    /// </summary>
    private void UpdateTimeline()
    {
        // In Manual mode the graph only advances when evaluated here. m_TimelineUpdateSpeed scales
        // it, so 2 plays the intro twice as fast.
        if (m_Director.timeUpdateMode == UnityEngine.Playables.DirectorUpdateMode.Manual)
            m_Director.playableGraph.Evaluate(Time.deltaTime * m_TimelineUpdateSpeed);
    }

    /// <summary>
    /// Callback for when Reward Meter pausers in reward segments.
    /// </summary>
    /// <param name="rewardIndex"></param>
    private void OnProgressBarPaused(int rewardIndex)
    {
        // A tier whose collected overlay is already showing was paid on an earlier play. The bar
        // resumes without paying it again.
        if(m_CollectedRewardRenderers[rewardIndex].gameObject.activeSelf)
        {
            m_ProgressBar.TogglePause(false);
            return;
        }

        m_MeterShake.StopShaking();

        Type currencyType = null;
        // GetCurrencyReward takes a 1-based tier number, hence rewardIndex + 1.
        int rewardAmount = m_ChallengeDefinition.CurrentMissionData.GetCurrencyReward(rewardIndex + 1, out currencyType);

        RepositionBurstParticles(rewardIndex);

        m_RewardCollectionBurst.Play();
        m_MeterFillParticles.Pause();

        m_RewardBouncyScales[rewardIndex].StartBounce(()=>
        {
            m_RewardBouncyScales[rewardIndex].gameObject.SetActive(false);
        }, null);

        m_RewardThresholdBouncyScales[rewardIndex].StartBounce(null, null);
        m_RewardThresholdTexts[rewardIndex].color = COLLECTED_REWARD_NUMBER_COLOR;
        m_CollectedRewardRenderers[rewardIndex].gameObject.SetActive(true);

        if (currencyType == typeof(BitCurrency))
        {
            // Subscribe before GiveCurrency so the tally's completion resumes the bar.
            // OnTallyComplete unsubscribes from both controllers because only one of them was
            // subscribed.
            SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete += OnTallyComplete;
            SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.DiscordChallengeReward, rewardAmount, false, m_RewardBouncyScales[rewardIndex].transform.position);
        }
        else if (currencyType == typeof(GemCurrency))
        {
            SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete += OnTallyComplete;
            SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.DiscordChallengeReward, rewardAmount, false, m_RewardBouncyScales[rewardIndex].transform.position);
        }
        else if(currencyType == typeof(MysteryBoxRainbowCurrency))
        {
            // This currency has no tally to wait for, so the bar resumes at once.
            m_ProgressBar.TogglePause(false);
        }
    }

    /// <summary>
    /// Callback for when reward meter is done considering anchors to indicate end of the view
    /// </summary>
    private void OnProgressBarUpdateComplete()
    {
        m_MeterShake.StopShaking();
        m_MeterFillParticles.Stop();

        m_IsDone = true;

        // Reaching the top tier replaces the continue button with the mystery box outro.
        if (m_PayoffDefinition.HighestRewardEarned)
        {
            // Clip heights are adjusted before the outro plays over the bar.
            m_ProgressBar.AdjustClipHeightsToScale();

            m_MysteryBoxOutroTimeline.Play(OnMysteryBoxOutroComplete);
        }
        else
        {
            ShowButtons();
        }
    }

    /// <summary>
    /// Callback after tally for reward is complete 
    /// </summary>
    private void OnTallyComplete()
    {
        SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete -= OnTallyComplete;
        SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete -= OnTallyComplete;

        // After the bar has finished, a late tally must not restart the shake, the particles or
        // the bar.
        if (!m_IsDone)
        {
            ShakeMeter();
            m_MeterFillParticles.Play();
            m_ProgressBar.TogglePause(false);
        }
    }


    /// <summary>
    /// Update enemy counter number based of the progress bar calculated ratio
    /// </summary>
    /// <param name="currentRatio">A ratio form 0 - 1</param>
    private void UpdateEnemyCounter(float currentRatio)
    {
        // The top HUD counts down by the top tier scaled by the ratio, while the left counter
        // below scales the initial count instead. With 25 kills, a top tier of 30 and ratio 0.4,
        // the HUD shows ceil(25 - 12) = 13 and the left counter shows ceil(25 - 10) = 15.
        int topUICounter = Mathf.CeilToInt(m_InitialEnemyCounter - (m_ChallengeDefinition.CurrentMissionData.RewardTiers[m_ChallengeDefinition.CurrentMissionData.RewardTiers.Count - 1] * currentRatio));
        SingletonComponent<TopHUDController>.Instance.SetEnemyKillCount(topUICounter);

        m_CurrentEnemyCounter = Mathf.Ceil(m_InitialEnemyCounter - (m_InitialEnemyCounter * currentRatio));
        m_LeftEnemyCounter.text = m_CurrentEnemyCounter.ToString();

        if(currentRatio >= m_StopMeterFillRatio)
        {
            if(m_MeterFillParticles.isEmitting)
            {
                ParticleSystem.EmissionModule emission = m_MeterFillParticles.emission;
                // Setting the rate to zero lets the particles already emitted finish, instead of
                // clearing them the way Stop would.
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
            }
        }
    }

    /// <summary>
    /// Starts the meter fill and also modifies the the stop ratio value incase it does not go all the way up
    /// </summary>
    private void StartMeterFill()
    {
        float meterProgress = GetMeterFillRatio();
        // Fill particles stop emitting once the bar reaches three quarters of its own target, not
        // of the full bar. A target of 0.8 cuts emission at 0.6.
        m_StopMeterFillRatio = 0.75f * meterProgress;
        m_ProgressBar.SetTargetRatio(meterProgress);
        ShakeMeter();
    }

    /// <summary>
    /// We need this to work out how much the meter needs to fill, and also how quickly slow it needs to go.
    //  We'll look at the currencies well have to give and then determine if we are half way to that currency or not and calculate
    //  a ratio.
    /// </summary>
    /// <returns></returns>
    private float GetMeterFillRatio()
    {
        // Precondition: RewardTiers is in ascending order and holds at least one tier. Reaching or
        // passing the last tier fills the whole bar, whatever the anchor ratios are.
        if (m_PayoffDefinition.DestroyedEnemyCount >= m_ChallengeDefinition.CurrentMissionData.RewardTiers[m_ChallengeDefinition.CurrentMissionData.RewardTiers.Count - 1])
            return 1;

        // Walks down from the second-highest tier, so the first match is the highest tier passed.
        // The top tier is already handled above, so index i + 1 always exists.
        for (int i = m_ChallengeDefinition.CurrentMissionData.RewardTiers.Count - 2; i >= 0; i--)
        {
            if (m_PayoffDefinition.DestroyedEnemyCount > m_ChallengeDefinition.CurrentMissionData.RewardTiers[i])
            {
                float currentProgress = m_PayoffDefinition.DestroyedEnemyCount - m_ChallengeDefinition.CurrentMissionData.RewardTiers[i];
                float currencyAmountSegment = currentProgress / (m_ChallengeDefinition.CurrentMissionData.RewardTiers[i + 1] - m_ChallengeDefinition.CurrentMissionData.RewardTiers[i]);
                // Places the kill count inside its segment between two reward anchors. With tiers
                // 10/20/30, anchor ratios 0.3/0.6/1.0 and 25 kills: (25 - 20) / (30 - 20) = 0.5,
                // so the result is 0.6 + 0.5 * 0.4 = 0.8.
                float finalPosition = m_ProgressBar.GetRewardAnchorRatio(i) + (currencyAmountSegment * (m_ProgressBar.GetRewardAnchorRatio(i + 1) - m_ProgressBar.GetRewardAnchorRatio(i)));

                // Rounded to two decimals, so 0.8333 becomes 0.83.
                return (float)System.Math.Round(finalPosition, 2);
            }
            else if (m_PayoffDefinition.DestroyedEnemyCount == m_ChallengeDefinition.CurrentMissionData.RewardTiers[i])
            {
                return m_ProgressBar.GetRewardAnchorRatio(i);
            }
        }

        // Below the first tier the fill is a straight fraction of the first anchor. With 5 kills,
        // a first tier of 10 and anchor 0.3, this gives 0.15. Zero kills never reach here, because
        // the meter fill only starts when DestroyedEnemyCount > 0.
        return (m_PayoffDefinition.DestroyedEnemyCount / (float)m_ChallengeDefinition.CurrentMissionData.RewardTiers[0]) * m_ProgressBar.GetRewardAnchorRatio(0);
    }

    /// <summary>
    /// Start meter bar shake
    /// </summary>
    private void ShakeMeter()
    {
        m_MeterShake.Shake(m_MeterShake.gameObject, METER_SHAKE_TIME);
    }

    /// <summary>
    /// Repostion the collected burst particles in the z position of the reward to be collected
    /// </summary>
    /// <param name="reward"></param>
    private void RepositionBurstParticles(int reward)
    {
        Vector3 tempPosition = m_RewardCollectionBurst.transform.position;
        float zDepth = tempPosition.z;

        tempPosition = m_RewardBouncyScales[reward].transform.position;
        tempPosition.z = zDepth;

        m_RewardCollectionBurst.transform.position = tempPosition;
    }

    /// <summary>
    /// Callback after the mystery box sequencer is done
    /// </summary>
    private void OnMysteryBoxOutroComplete()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("IsSlidingIn", false);
        parameters.Add("MYSTERY_BOX_ASSET", m_MysteryBoxOutroSprite.gameObject);

        FlowConstants.TriggerMysteryBoxSequence(parameters);
    }

    /// <summary>
    /// Starts the timer for top hud icon movement
    /// </summary>
    private void StartTopHudMoveTimer()
    {
        m_TopHudTimer.m_OnDone = ResetTopHudTimer;
        m_TopHudTimer.Start(TOP_HUD_BOUNCE_TIME);
        m_CanUpdateTopHud = true;
    }
    
    /// <summary>
    /// Setups the top hud timer target positions for the icon movement, this has the initial position/ down position and up position
    /// </summary>
    /// <param name="initialPos"></param>
    private void SetupTopHudTimerLerpPositions(Vector3 initialPos)
    {
        m_TopHudTargetPositions.Clear();
        m_TopHudTargetPositions.Add(initialPos);

        // The timer icon's path is start, then 15 units down, then 100 units above the start.
        Vector3 downPosition = initialPos;
        downPosition.y -= TOP_HUD_LERP_DOWN_OFFSET;
        m_TopHudTargetPositions.Add(downPosition);

        downPosition.y = initialPos.y + TOP_HUD_LERP_UP_OFFSET;
        m_TopHudTargetPositions.Add(downPosition);
    }

    /// <summary>
    /// Setups the top hud tally target positions for the icon movement, this has the upper position / down position and initial position 
    /// </summary>
    /// <param name="initialPos"></param>
    private void SetupTopHudTalliesLerpPositions(Vector3 initialPos)
    {
        m_TopHudTargetPositions.Clear();

        // The tallies run the timer's path in reverse: from 100 units above, down to 15 below,
        // then back to their start.
        Vector3 upPosition = initialPos;
        upPosition.y += TOP_HUD_LERP_UP_OFFSET;
        m_TopHudTargetPositions.Add(upPosition);

        upPosition.y = initialPos.y - TOP_HUD_LERP_DOWN_OFFSET;
        m_TopHudTargetPositions.Add(upPosition);

        m_TopHudTargetPositions.Add(initialPos);
    }

    /// <summary>
    /// Move top UI hud icons, this only used for Discord timer sprite and Top currencies Tallies icons
    /// </summary>
    private void MoveTopHudIcons()
    {
        // Whether the timer anchor is active decides which icon is being moved.
        if (SingletonComponent<TopHUDController>.Instance.DiscordTimerAnchor.gameObject.activeSelf)
        {
            if (m_TopHudPositionIndex < m_TopHudTargetPositions.Count - 1)
            {
                UpdateTopHudPosition(SingletonComponent<TopHUDController>.Instance.DiscordTimerAnchor);
            }
            else
            {
                SetupTopHudTalliesLerpPositions(SingletonComponent<TopHUDController>.Instance.TalliesAnchor.localPosition);

                // Snaps the tallies to the raised start point before they are shown, so they drop
                // in from above instead of popping in at rest.
                SingletonComponent<TopHUDController>.Instance.TalliesAnchor.localPosition = m_TopHudTargetPositions[0];
                SingletonComponent<TopHUDController>.Instance.ShowTallies();
                // Restarts the leg count for the tallies' own path.
                m_TopHudPositionIndex = 0;
            }
        }
        else
        {
            if (m_TopHudPositionIndex < m_TopHudTargetPositions.Count - 1)
            {
                UpdateTopHudPosition(SingletonComponent<TopHUDController>.Instance.TalliesAnchor);
            }
            else
            {
                 // The tallies have reached their rest position, so the top HUD stops updating.
                 m_CanUpdateTopHud = false;
            }
        }
    }

    /// <summary>
    /// The actual method that moves the top hud icons
    /// </summary>
    /// <param name="transform"></param>
    private void UpdateTopHudPosition(Transform transform)
    {
        // Eases each leg between consecutive target positions using the timer's ratio, so the
        // index must stay below Count - 1.
        transform.localPosition = Vector3.Lerp(m_TopHudTargetPositions[m_TopHudPositionIndex], m_TopHudTargetPositions[m_TopHudPositionIndex + 1], InterpolationAnimation.GetInterpolationRatio(0, 1, m_TopHudTimer.Ratio, InterpolationAnimation.EaseInOutType.Quad));
    }

    /// <summary>
    /// Timer callback is done callback, increases the index of the transform order positions for the current icon movement transition.
    /// </summary>
    private void ResetTopHudTimer()
    {
        if (m_CanUpdateTopHud)
        {
            // StartTime is compared with the same constant it was started with. Legs alternate
            // between 0.3 s and 0.15 s, and the first leg uses 0.15 s.
            if (m_TopHudTimer.StartTime == TOP_HUD_OFFSCREEN_LERP_TIME)
            {
                m_TopHudTimer.Start(TOP_HUD_BOUNCE_TIME);
            }
            else
            {
                m_TopHudTimer.Start(TOP_HUD_OFFSCREEN_LERP_TIME);
            }

            // Advancing the index moves the icon on to its next leg. MoveTopHudIcons switches
            // icons once the last leg is reached.
            m_TopHudPositionIndex++;
        }
    }

    #endregion
}
