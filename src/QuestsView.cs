using TelraTia.Extensions;
using TelraTia.Timeline;
using PocketPonies.QuestSystem;
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

using ThreeFourPuzzleGame;


/// <summary>
/// Quest list tab: lays out panels, and after a collect shakes the collected panel away, loads new
/// quests and slides the rest up, blocking touches until the slide finishes.
/// </summary>
public class QuestsView : SaddlebagTabView
{
    #region Constants
    // the action key to go to settings
    public const string GO_TO_SETTINGS_ACTION_KEY = "GO_TO_SETTINGS";

    // the time it takes for a panel to move to a new position
    private const float PANEL_MOVE_TIME = 1f;

    // the offset betwen a panel and the one above it
    private static readonly Vector3 PANEL_OFFSET = new Vector3(0f, -270f, -0.1f);

    // the shake offset
    private static readonly Vector3 SHAKE_OFFSET = new Vector3(0f, 0f, -10f);


    // the hint ID
    public const string HINT_ID = "QUESTS_HINT";

    #endregion

    #region Serialized Fields
    [SerializeField]
    private QuestPanel m_QuestPanelPrefab;

    [Header("Layout")]

    // the panel anchor
    [SerializeField]
    private Transform m_PanelAnchor;

    [Header("Visuals")]

    // the color ramp shader
    [SerializeField]
    private Shader m_ColorRampShader;

    // the color ramp texture
    [SerializeField]
    private Texture m_ColorRampTexture;
    [Header("Timeline")]
    [Header("Shake")]

    //the shake timeline starter
    [SerializeField]
    private TimelineAnimationStarter m_ShakeTimelineStarter;

    // the shake anchor
    [SerializeField]
    private Transform m_ShakeAnchor;

    // the shader event
    [SerializeField]
    private TimelineShaderFloatEvent m_ShaderEvent;



    [Header("Slide")]

    // the slide timeline starter
    [SerializeField]
    private TimelineAnimationStarter m_SlidingTimelineStarter;

    // the sliding timline
    [SerializeField]
    private PlayableDirector m_SlidingTimeline;

    // the panel anchors
    [SerializeField]
    private List<Transform> m_SlidingAnchors;

    // the frame delay
    [SerializeField]
    private float m_FrameDelay;



    [Header("Audio")]

    // the collect sound effect
    [SerializeField]
    private AudioClip m_CollectSFX;
    #endregion

    // the quest panels
    private List<QuestPanel> m_QuestPanels = new List<QuestPanel>();

    // the panel material
    private Material m_PanelMaterial;

    // the panel that is being shaken
    private QuestPanel m_ShakePanel;

    // the currency being referenced
    private System.Type m_RewardCurrency;


    // whether the next quest reveal is done
    private bool m_IsNextQuestRevealComplete;

    #region Debug
    [Header("DEBUG")]

    // whether the collect button should be forcefully shown on each quest panel
    [SerializeField]
    private bool m_ForceCollectButton;
    #endregion

    // called when the view is destroyed
    protected override void OnDestroy()
    {
        base.OnDestroy();

        for (int i = 0; i < m_QuestPanels.Count; i++)
        {
            m_QuestPanels[i].CollectButton.ButtonFiredResponse -= CancelButtons;
        }
    }

    // called when the view is loaded
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        CameraUtilities.ResetCamera();

        // The forced collect button is a debug-only option and is cleared outside debug.
        if (!m_IsDebug)
        {
            // show the bottom hud
            BottomHUDController.Instance.Show(false);

            // set force collect button to false
            m_ForceCollectButton = false;
        }

        // set up the panels
        for (int i = 0; i < QuestManager.Instance.ActiveQuests.Count; i++)
        {
            CreateQuestPanel(QuestManager.Instance.ActiveQuests[i]);
            // The position is set by index, which assumes each CreateQuestPanel call appends
            // exactly one panel.
            m_QuestPanels[i].transform.localPosition = i * QuestsView.PANEL_OFFSET;
            // Pressing any collect button cancels the other panels' pressed states, so only one
            // collect proceeds.
            m_QuestPanels[i].CollectButton.ButtonFiredResponse += CancelButtons;
        }

        Telemetry.Screen_Viewed_Quests(FlowManager.Instance.SaddlebagFromView.EnumToAssetName());
    }

    // called after the view is opened
    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        // check if we havent seen the ftux
        if (!SaveManager.Instance.HasSeenQuestsCollectFtux)
        {
            // play the hint
            for (int i = 0; i < m_QuestPanels.Count; i++)
            {
                // The tutorial hint points at the first earned quest only.
                if (m_QuestPanels[i].Quest.IsEarned)
                {
                    HintManager.Instance.PlayRippleHint(HINT_ID, m_QuestPanels[i].QuestButtonPosition);
                    break;
                }
            }
            
        }
        else if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX)
        {
            HintManager.Instance.PlayRippleHint("DIORAMA_PONY_REVEAL_HINT", SingletonComponent<TopHUDController>.Instance.BackButtonPosition, startDelay: 8f);
        }
    }

    // called when the view is about to close
    public override void CloseView(Dictionary<string, object> parameters)
    {
        if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX)
        {
            HintManager.Instance.StopHint("DIORAMA_PONY_REVEAL_HINT");
        }

        HintManager.Instance.StopHint(HINT_ID);

        base.CloseView(parameters);
    }

    // creates a quest panel
    private void CreateQuestPanel(Quest quest)
    {
        QuestPanel panel = Object.Instantiate(m_QuestPanelPrefab);
        panel.Initialize(quest, m_ColorRampShader, m_ColorRampTexture, ref m_PanelMaterial, m_ForceCollectButton, OnQuestPanelCollectButtonFired, OnQuestPanelCurrencyGiven, DisableTouches, EnableTouches);
        panel.transform.parent = m_PanelAnchor;
        m_QuestPanels.Add(panel);
    }

    // called when the quest panel is collected
    private void OnQuestPanelCollectButtonFired(QuestPanel questPanel)
    {
        // The shake timeline spawns the events of the panel being collected.
        m_ShakeTimelineStarter.SetEvents(questPanel.TimelineEvents);

        m_RewardCurrency = questPanel.Quest.RewardType;

        // Until the slide finishes, EnableTouches ignores requests, including the tutorial's, so
        // touches stay blocked through the whole sequence.
        m_IsNextQuestRevealComplete = false;

        for (int i = 0; i < m_QuestPanels.Count; i++)
        {
            m_QuestPanels[i].ToggleButton(false);
        }

        AudioManager.Instance.PlaySFX(m_CollectSFX);
    }

    // called when the quest panel's currency has been given
    private void OnQuestPanelCurrencyGiven(QuestPanel questPanel)
    {
        m_ShakePanel = questPanel;

        m_ShakeAnchor.transform.localScale = Vector3.one;
        // The anchor is placed at the panel plus a forward offset, and the panel is zeroed inside
        // it so the shake moves the panel from where it was.
        m_ShakeAnchor.transform.position = questPanel.transform.position + QuestsView.SHAKE_OFFSET;

        questPanel.transform.parent = m_ShakeAnchor;
        questPanel.transform.localScale = Vector3.one;
        questPanel.transform.localPosition = Vector3.zero;

        // start the shake timeline starter
        m_ShakeTimelineStarter.Play(OnPanelShakeDone);
    }

    // called when the panel shake is done
    private void OnPanelShakeDone()
    {
        // check if the panel exists...
        if (m_ShakePanel != null)
        {
            // start the transition on to the next quest...
            OnQuestPanelCollected(m_ShakePanel);
        }
    }

    // called when the quest panel is collected
    private void OnQuestPanelCollected(QuestPanel questPanel)
    {
        // The index is read before removal; the panels below it will move up one slot.
        int panelIndex = m_QuestPanels.IndexOf(questPanel);

        // remove the panel's events
        m_QuestPanels[panelIndex].CollectButton.ButtonFiredResponse -= CancelButtons;

        // remove the panel
        m_QuestPanels.Remove(questPanel);
        Destroy(questPanel.gameObject);


        // load the next panels
        List<Quest> nextQuests = QuestManager.Instance.GetNextActiveQuests();
        for (int i = 0; i < nextQuests.Count; i++)
        {
            CreateQuestPanel(nextQuests[i]);
        }
        

        // Only panels from the removed slot down are reparented to the sliding anchors; this
        // requires at least as many anchors as panels.
        for (int i = panelIndex; i < m_QuestPanels.Count; i++)
        {
            m_QuestPanels[i].transform.parent = m_SlidingAnchors[i];
            m_QuestPanels[i].transform.localPosition = Vector3.zero;
        }

        // start the timeline slide
        m_SlidingTimeline.initialTime = m_FrameDelay * panelIndex;
        m_SlidingTimelineStarter.Play(OnSlidingDone);
    }

    // called when the sliding is done
    private void OnSlidingDone()
    {
        m_IsNextQuestRevealComplete = true;
        // The flag is set before the call because EnableTouches checks it.
        EnableTouches();

        for (int i = 0; i < m_QuestPanels.Count; i++)
        {
            m_QuestPanels[i].transform.parent = m_PanelAnchor;
        }

        for (int i = 0; i < m_QuestPanels.Count; i++)
        {
            m_QuestPanels[i].ToggleButton(true);
        }

        // check if the mystery box sequence should be going
        if (m_RewardCurrency == typeof(MysteryBoxCurrency))
        {
            FlowConstants.TriggerMysteryBoxSequence();
        }
    }

    // cancels the panel buttons
    private void CancelButtons()
    {
        for (int i = 0; i < m_QuestPanels.Count; i++)
        {
            // The button that is currently firing is left alone so its collect goes through.
            if (m_QuestPanels[i].CollectButton.State != ButtonComponent.ButtonState.ButtonFire)
            {
                m_QuestPanels[i].CollectButton.CancelButton();
            }
        }
    }

    // disables touches
    private void DisableTouches()
    {
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
    }

    // enables touches
    private void EnableTouches()
    {
        if (m_IsNextQuestRevealComplete)
        {
            SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
        }
    }
}
