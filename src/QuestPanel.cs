using TelraTia.Extensions;
using TelraTia.TimeManagement;
using PocketPonies.QuestSystem;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in the quest list: shows a quest's goal, progress and reward, and runs the collect
/// sequence (reward grant, shine, currency tally, screenshot) before handing back to the owning
/// view.
/// </summary>
public class QuestPanel : MonoBehaviour
{
    #region Constants
    // format for the reward number new string(), 0 = number
    private const string REWARD_NUMBER_FORMAT = "x {0}";

    // format for the ratio number new string(), 0 = current total, 1 = total requirement
    private const string RATIO_NUMBER_FORMAT = "{0}/{1}";

    // the index of the panel earned color ramp point
    private const float PANEL_EARNED_COLOR_RAMP_INDEX = 1f;

    // the index of the panel not earned color ramp point
    private const float PANEL_NOT_EARNED_COLOR_RAMP_INDEX = 0f;

    // the number of color ramp colors
    private const float PANEL_TOTAL_COLOR_RAMPS = 4f;

    // how you scale this so you scale to the middle
    private static readonly Vector3 BOOST_REWARD_OFFSET = new Vector3(0f, 0f, -3f);
    #endregion

    #region Structs
    /// <summary>
    /// Maps a reward currency type name to its sprite and text colors; if no entry matches,
    /// SetupReward uses a default link with empty names and default colors.
    /// </summary>
    [Serializable]
    private struct RewardLink
    {
        // the reward currency name
        public string RewardCurrencyName;

        // the reward sprite name
        public string RewardSpriteName;

        // the text color
        public Color TextColor;

        // the outline color
        public Color OutlineColor;
    }
    #endregion

    #region Events
    // the collect button fired event
    private Action<QuestPanel> m_OnCollectButtonFired;

    // the string currency given event
    private Action<QuestPanel> m_OnCurrencyGiven;

    // the disable touches event
    private Action m_DisableTouches;

    // the enable touches event
    private Action m_EnableTouches;
    #endregion

    #region Serialized Fields
    [Header("Background Panel")]

    // the panel's sprite
    [SerializeField]
    private AlriLix m_PanelSprite;

    // the color the panel's background inner color should be if complete
    [SerializeField]
    private Color m_EarnedColor;

    // the color the panel's background inner color should be if not complete
    [SerializeField]
    private Color m_NotEarnedColor;

    [Header("Goal")]

    // the quest goal icon
    [SerializeField]
    private AlriLix m_QuestSprite;

    // the level up icon
    [SerializeField]
    private AlriLix m_LevelUpIcon;

    // the title text
    [SerializeField]
    private LocalizedText m_TitleText;

    // the ratio text
    [SerializeField]
    private BoundedText m_RatioText;

    [Header("Reward")]

    // the reward icon's rest transform
    [SerializeField]
    private Transform m_RewardAnchor;

    // the reward's sprite
    [SerializeField]
    private AlriLix m_RewardSprite;

    // the reward's text
    [SerializeField]
    private TextMeshPro m_RewardNumber;

    // the reward's shine
    [SerializeField]
    private Shine m_RewardShine;

    // the list of reward particle emitters
    [SerializeField]
    private List<ParticleSystem> m_RewardParticles;

    [SerializeField]
    private List<RewardLink> m_RewardLinks;

    // the time until the reward will be collapsed
    [SerializeField]
    private float m_RewardDisableTime;

    [Header("Scale")]
    [Header("Boost reward")]

    // the amount of time it takes the panel to scale
    [SerializeField]
    private float m_ScaleTime;

    // the scale of the reward at is largest point
    [SerializeField]
    private Vector3 m_Scale;

    // the amount of time the panel waits before the booster reward shrinks
    [SerializeField]
    [Header("Stay")]
    private float m_StayTime;

    [Header("Move")]

    // the amount of time the panel move
    [SerializeField]
    private float m_MoveTime;


    [SerializeField]
    [Header("Button")]
    // the quest button
    private UIButton m_QuestButton;

    [Header("Screenshot")]

    // the screenshot renderer
    [SerializeField]
    private Renderer m_ScreenshotRenderer;

    // the screenshot camera
    [SerializeField]
    private Camera m_ScreenshotCamera;

    // the screenshot camera root
    [SerializeField]
    private Transform m_ScreenshotRoot;

    // the screenshot shine
    [SerializeField]
    private Shine m_ScreenshotShine;

    [Header("Timeline Events")]

    // the list of events that this panel spawns from the timeline
    [SerializeField]
    private List<TimelineBaseEvent> m_TimelineEvents;
    #endregion

    // the reward timer
    private Timer m_RewardTimer = new Timer(0f, false);

    // the boost reward timer
    private Timer m_BoostRewardTimer = new Timer(0f, false);

    // the screenshot texture
    private RenderTexture m_ScreenshotTexture;

    // the start position
    private Vector3 m_StartPosition = Vector3.zero;

    // the quest object
    private Quest m_Quest;

    #region Properties
    // gets the quest object
    public Quest Quest
    {
        get
        {
            return m_Quest;
        }
    }

    // gets the list of events that this panel spawns from the timeline
    public List<TimelineBaseEvent> TimelineEvents
    {
        get
        {
            return m_TimelineEvents;
        }
    }

    // gets the position that the button is at
    public Vector3 QuestButtonPosition
    {
        // gets the position that the button is at
        get
        {
            return m_QuestButton.transform.position;
        }
    }

    // gets the button
    public UIButton CollectButton
    {
        get
        {
            return m_QuestButton;
        }
    }
    #endregion

    // update the panel
    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        // Both timers advance only while the game is unpaused, so reward collapse and boost
        // animations freeze during a pause.
        m_RewardTimer.Update();
        m_BoostRewardTimer.Update();
    }

    // called when destroyed
    private void OnDestroy()
    {
        // The screenshot render texture is created by TakeScreenshot through the ref field, so
        // this panel releases it when destroyed.
        if (m_ScreenshotTexture != null)
        {
            m_ScreenshotTexture.Release();
            m_ScreenshotTexture = null;
        }
    }

    // initializes the panel
    public void Initialize(Quest quest, Shader colorRampShader, Texture colorRampTexture, ref Material panelMaterial, bool forceCollectButton, Action<QuestPanel> onCollectButtonFired, Action<QuestPanel> onCurrencyGiven, Action disableTouches, Action enableTouches)
    {
        // Callbacks are stored before setup because SetupGoal may subscribe the collect button,
        // which later invokes them.
        m_Quest = quest;
        m_OnCollectButtonFired = onCollectButtonFired;
        m_OnCurrencyGiven = onCurrencyGiven;
        m_DisableTouches = disableTouches;
        m_EnableTouches = enableTouches;

        SetupPanelSprite(colorRampShader, colorRampTexture, ref panelMaterial);
        SetupGoal(forceCollectButton);
        SetupReward();
    }

    // toggles the button
    public void ToggleButton(bool isEnabled)
    {
        m_QuestButton.SetEnabled(isEnabled);
    }

    // sets up the panel's sprite
    private void SetupPanelSprite(Shader colorRampShader, Texture colorRampTexture, ref Material panelMaterial)
    {
        // The material is shared through the ref argument: the first panel builds it from its own
        // sprite material and the ramp shader, and later panels reuse the same instance.
        if (panelMaterial == null)
        {
            panelMaterial = new Material(m_PanelSprite.MeshRenderer.material);
            panelMaterial.shader = colorRampShader;

            panelMaterial.SetTexture("_RampTex", colorRampTexture);
        }

        m_PanelSprite.MeshRenderer.material = panelMaterial;
        // The ramp row is encoded in the green channel, so it must be set after the shared
        // material is assigned.
        m_PanelSprite.color = GetMultiColorRampColor(m_PanelSprite.color);
    }

    // sets up the quest's goal
    private void SetupGoal(bool forceCollectButton)
    {
        // The debug flag shows the collect button even on unearned quests; the ratio text is
        // hidden whenever the button is shown.
        if (m_Quest.IsEarned || forceCollectButton)
        {
            m_QuestButton.ButtonFiredResponse += OnCollectButtonFired;
            m_QuestButton.gameObject.SetActive(true);
            m_RatioText.gameObject.SetActive(false);
        }
        else
        {
            // IsEarned is always false in this branch, so the ratio always takes the not-earned
            // color.
            m_RatioText.m_TextColor = m_Quest.IsEarned ? m_EarnedColor : m_NotEarnedColor;
            m_RatioText.UpdateText(string.Format(RATIO_NUMBER_FORMAT, m_Quest.CurrentTotal, m_Quest.TotalRequirement));
            m_QuestButton.gameObject.SetActive(false);
        }

        m_TitleText.m_TextColor = m_Quest.IsEarned ? m_EarnedColor : m_NotEarnedColor;
        m_TitleText.UpdateText(QuestManager.Instance.GetTitleText(m_Quest));
        // The resolved title becomes the default text, presumably so a later reset keeps the quest
        // title.
        m_TitleText.m_DefaultText = m_TitleText.CurrentText;

        m_QuestSprite.SwitchSprite(m_Quest.GoalIconName);

        // The level-up icon is shown if any requirement is a pony level-up, regardless of how many
        // requirements there are.
        if (m_Quest.Requirements.Any((x) => x is PonyLevelUpRequirement))
        {
            m_LevelUpIcon.gameObject.SetActive(true);
        }
        else
        {
            m_LevelUpIcon.gameObject.SetActive(false);
        }
    }

    // sets up the quest resource reward
    private void SetupReward()
    {
        // set the shared variables
        m_RewardNumber.text = string.Format(REWARD_NUMBER_FORMAT, Quest.RewardAmount);

        // find the proper link for the currency
        RewardLink currentLink, rewardLink = new RewardLink();
        // Quests without a reward type never match, leaving rewardLink at its default.
        for (int i = 0; i < m_RewardLinks.Count; i++)
        {
            currentLink = m_RewardLinks[i];
            if (m_Quest.RewardType != null && currentLink.RewardCurrencyName == m_Quest.RewardType.Name)
            {
                rewardLink = m_RewardLinks[i];
                break;
            }
        }
        // update the text
        m_RewardNumber.color = rewardLink.TextColor;
        m_RewardNumber.outlineColor = rewardLink.OutlineColor;

        // update the sprite
        m_RewardSprite.SwitchSprite(rewardLink.RewardSpriteName);
    }

    // gets the correct panel's multicolored ramp color
    private Color GetMultiColorRampColor(Color startColor)
    {
        // Picks the center of a ramp row, flipped because texture V runs bottom-up: earned gives 1
        // - (1/4 + 0.125) = 0.625, not earned gives 1 - 0.125 = 0.875.
        startColor.g = 1f - Mathf.Clamp01((m_Quest.IsEarned ? PANEL_EARNED_COLOR_RAMP_INDEX : PANEL_NOT_EARNED_COLOR_RAMP_INDEX) / PANEL_TOTAL_COLOR_RAMPS + 0.125f);

        return startColor;
    }

    // called when the collect button is fired
    private void OnCollectButtonFired()
    {
        // Unsubscribing first stops a second press from collecting and rewarding the same quest
        // twice.
        m_QuestButton.ButtonFiredResponse -= OnCollectButtonFired;

        // collect the quest
        QuestManager.Instance.CollectQuest(m_Quest, false);

        // give the rewards
        GiveRewards();

        // fire the collect event
        if (m_OnCollectButtonFired != null)
        {
            m_OnCollectButtonFired(this);
        }

        // On the first collect the tutorial panel fires OnQuestRedeemed and drives touch blocking;
        // otherwise the event fires here and touches are blocked directly.
        if (!SaveManager.Instance.HasSeenQuestsCollectFtux)
        {
            VisualFtuxManager.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_DAILY_QUESTS2", 0f, null, DisableTouches, EnableTouches, GameEvent.OnQuestRedeemed, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
        }
        else
        {
            GameEvents.Fire(GameEvent.OnQuestRedeemed, this);
            DisableTouches();
        }

        // The flag is set after the check so the tutorial shows only once.
        SaveManager.Instance.HasSeenQuestsCollectFtux = true;

        HintManager.Instance.StopHint(QuestsView.HINT_ID);

        // Everything after the funds grant is visual; the currency and telemetry work above
        // happens immediately, before the shine finishes.
        m_RewardShine.StartShine(0.0f, OnRewardShineDone);
    }

    // called when the reward shine is done
    private void OnRewardShineDone()
    {
        // check if there is a currency reward 
        if (m_Quest.RewardType != null)
        {
            // give the currency
            if (m_Quest.RewardType == typeof(BitCurrency))
            {
                // The panel continues only once the HUD tally finishes; OnCurrencyGiven
                // unsubscribes from both controllers.
                SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete += OnCurrencyGiven;
                SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.QuestReward, m_Quest.RewardAmount, false, m_RewardSprite.transform.position, true);
            }
            else if (m_Quest.RewardType == typeof(GemCurrency))
            {
                SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete += OnCurrencyGiven;
                SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.QuestReward, m_Quest.RewardAmount, false, m_RewardSprite.transform.position, true);
            }
            else if (m_Quest.RewardType != typeof(BoostCurrency))
            {
                // Other non-boost currencies have no HUD tally, so the panel continues at once;
                // boost continues from the boost timer instead.
                OnCurrencyGiven();
            }

            for (int i = 0; i < m_RewardParticles.Count; i++)
            {
                m_RewardParticles[i].Play();
            }
        }

        // set up the timer
        m_RewardTimer.m_OnDone = OnRewardTimerDone;
        m_RewardTimer.Start(m_RewardDisableTime);

        // setup the boost timer
        if (m_Quest.RewardType == typeof(BoostCurrency))
        {
            // Moves the boost sprite toward the camera so it renders in front while it scales,
            // then records its world start position for the flight.
            m_RewardSprite.transform.localPosition += QuestPanel.BOOST_REWARD_OFFSET;
            m_StartPosition = m_RewardSprite.transform.position;

            m_BoostRewardTimer.m_OnUpdate = OnBoostRewardTimerUpdate;
            m_BoostRewardTimer.m_OnDone = OnBoostRewardTimerDone;
            // Total duration is scale time plus stay time plus move time, so the flight runs its
            // full length before the timer ends.
            m_BoostRewardTimer.Start(m_MoveTime + m_ScaleTime + m_StayTime);
        }
    }

    // give the rewards
    private void GiveRewards()
    {
        if (m_Quest.RewardType != null)
        {
            PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.QuestReward, m_Quest.RewardAmount, m_Quest.RewardType);
        }
    }

    // called when the reward timer is done
    private void OnRewardTimerDone()
    {
        // Boost hides its own sprite at the end of its flight, so only non-boost rewards are
        // hidden here.
        if (m_Quest.RewardType != typeof(BoostCurrency))
        {
            m_RewardSprite.gameObject.SetActive(false);
        }

        m_RewardNumber.gameObject.SetActive(false);
    }

    // called when the booster reward is updated
    private void OnBoostRewardTimerUpdate()
    {
        // Phases: grow from 1 to m_Scale during the scale time, hold during the stay time, then
        // shrink to zero while flying to the avatar button.
        if (m_BoostRewardTimer.TimeSpent < m_ScaleTime)
        {
            m_RewardSprite.transform.localScale = Vector3.Lerp(Vector3.one, m_Scale, m_BoostRewardTimer.TimeSpent / m_ScaleTime);
        }
        else if (m_BoostRewardTimer.TimeSpent >= m_ScaleTime + m_StayTime)
        {
            m_RewardSprite.transform.localScale = Vector3.Lerp(m_Scale, Vector3.zero, (m_BoostRewardTimer.TimeSpent - m_ScaleTime - m_StayTime) / m_MoveTime);
            // The position fraction matches the shrink fraction, so the flight starts after the
            // hold.
            m_RewardSprite.transform.position = Vector3.Lerp(m_StartPosition, TopHUDController.Instance.AvatarButtonPosition, (m_BoostRewardTimer.TimeSpent - m_ScaleTime - m_StayTime) / m_MoveTime);
        }
    }

    // called when the boost reward timer is done
    private void OnBoostRewardTimerDone()
    {
        m_RewardSprite.gameObject.SetActive(false);
        OnCurrencyGiven();
    }

    // called when the currency is given
    private void OnCurrencyGiven()
    {
        // Removing from both controllers is harmless when only one was subscribed, and it stops a
        // repeated tally from calling this again.
        TopHUDController.Instance.BitUIController.OnTallyComplete -= OnCurrencyGiven;
        TopHUDController.Instance.GemUIController.OnTallyComplete -= OnCurrencyGiven;

        Vector3 screenshotPosition = m_ScreenshotRenderer.transform.position;

        // Captures the panel into a texture so the shake can animate a flat image; the renderer's
        // x and y after capture are kept while its original z is restored.
        CameraUtilities.TakeScreenshot(m_ScreenshotCamera, m_ScreenshotRoot, m_ScreenshotRenderer, ref m_ScreenshotTexture, "QuestPanel", "Screenshot", 1f, CameraUtilities.ePowerOfTwo.CLOSEST);
        screenshotPosition.y = m_ScreenshotRenderer.transform.position.y;
        screenshotPosition.x = m_ScreenshotRenderer.transform.position.x;

        m_ScreenshotRenderer.transform.position = screenshotPosition;

        // After the capture the live panel content is hidden and only the screenshot remains
        // visible.
        m_ScreenshotRoot.gameObject.SetActive(false);

        if (m_OnCurrencyGiven != null)
        {
            m_OnCurrencyGiven(this);
        }
    }

    // disables touch
    private void DisableTouches()
    {
        if (m_DisableTouches != null)
        {
            m_DisableTouches();
        }
    }

    // enables touch
    private void EnableTouches()
    {
        if (m_EnableTouches != null)
        {
            m_EnableTouches();
        }
    }
}
