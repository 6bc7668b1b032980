/*
 * Plays the reveal of one quest item and then flies it into its slot in the quest UI. The item
 * comes from the QUEST_ITEM parameter, or from the serialized default if that parameter is absent.
 * Opening adds the item to the UI, hides the slot's renderer and plays a timeline. Update drives
 * the rest in stages, using two flags and two timers. When the timeline ends, particles play and a
 * timer calls OnRevealDone, which bounces the item and fades the god ray. The item then eases into
 * its slot, the slot is shown, and the tray bounces. Last, the fade-out renderers fade away and
 * the CLOSE action fires.
 */
using TelraTia.Extensions;

public class QuestItemPopupView : View
{
    public const string PARAMETER_QUEST_ITEM = "QUEST_ITEM";

    /// <summary>
    /// The localization key is the raw item string with PANEL_ in front; an item value FOO gives
    /// PANEL_FOO.
    /// </summary>
    private const string LOCALIZED_KEY_FORMAT = "PANEL_{0}";

    [UnityEngine.Header("Assets")]
    [UnityEngine.SerializeField]
    private TextOutline m_ItemText;
    [UnityEngine.SerializeField]
    private AlriLix m_ItemSprite;

    [UnityEngine.Header("Timeline")]
    [UnityEngine.SerializeField]
    private UnityEngine.Playables.PlayableDirector m_Timeline;
    [UnityEngine.SerializeField]
    private System.Collections.Generic.List<TimelineBaseEvent> m_TimelineEvents;

    [UnityEngine.SerializeField]
    private QuestItemUI m_QuestUI;

    [UnityEngine.Header("Scale Up")]
    [UnityEngine.SerializeField]
    private BouncyScale m_Bounce;

    [UnityEngine.Header("Go To UI")]
    [UnityEngine.SerializeField]
    private UIButton m_Button;
    /// <summary>
    /// Length of the flight to the UI slot, in seconds. Update divides the elapsed time by it to
    /// get the progress.
    /// </summary>
    [UnityEngine.SerializeField]
    private float m_TimeToReach;
    [UnityEngine.SerializeField]
    private UnityEngine.Renderer m_GodrayRenderer;
    [UnityEngine.SerializeField]
    private System.Collections.Generic.List<UnityEngine.Renderer> m_FadeOutRenderers;
    [UnityEngine.SerializeField]
    private BouncyScale m_QuestItemTrayBounce;

    [UnityEngine.Header("Particle Systems")]
    [UnityEngine.SerializeField]
    private UnityEngine.ParticleSystem m_ConfettiCannons;
    [UnityEngine.SerializeField]
    private UnityEngine.ParticleSystem m_CenterExplosion;

    /// <summary>
    /// Seconds elapsed in the current flight. OnItemScaledUp sets it to zero when a flight starts.
    /// </summary>
    private float m_Time;
    /// <summary>
    /// Update checks this flag before m_IsGoingToUI, so the timeline stage always takes priority
    /// over the flight stage.
    /// </summary>
    private bool m_TimelineIsRunning;
    private bool m_IsGoingToUI;

    private UnityEngine.Vector3 m_StartPosition = UnityEngine.Vector3.zero;
    private UnityEngine.Vector3 m_StartScale = UnityEngine.Vector3.zero;
    private UnityEngine.Vector3 m_TargetScale = UnityEngine.Vector3.zero;

    private UnityEngine.Vector3 m_TempPosition = UnityEngine.Vector3.zero;

    [TypeSafeEnum(typeof(eQuestItem))]
    [UnityEngine.Header("Quest Item")]
    [UnityEngine.SerializeField]
    private string m_QuestItem = (string)eQuestItem.NONE;

    private QuestAsset m_TargetQuestAsset;

    private Timer m_QuestUIAnimationTimer;
    /// <summary>
    /// This timer starts with 0 seconds; OnTimelineDone gives it its real length before starting
    /// it.
    /// </summary>
    private Timer m_ParticleTimer = new Timer(0);

    protected override void Start()
    {
        base.Start();
        // The timer takes the quest panel's animation duration. Update uses it, so Start must have
        // run before Update.
        m_QuestUIAnimationTimer = new Timer(m_QuestUI.QuestItemUIPanel.m_AnimationDuration);

        // With no FlowManager the scene is running on its own. It sets up localization, the data
        // server and configuration, then calls OnViewLoaded and OpenView itself, which the flow
        // would otherwise call.
        if (FlowManager.IsInstanceNull)
        {
            LocalizationManager.Instance.InitWithSavedLanguage();

            if (DataServerClient.IsInstanceNull)
            {
                DataServerClient.Instance.Initialize("YOUR_DATA_SERVER_APP_ID", LocalizationManager.Instance.Language, null, DataServerClient.eDataServerCallbackMode.Single);
            }

            if (ConfigurationManager.IsInstanceNull)
            {
                ConfigurationManager.Instance.Initialize();
            }

            CameraManager.Instance.name = CameraManager.Instance.name;

            // Load the view, since we started directly from the scene
            OnViewLoaded(new System.Collections.Generic.Dictionary<string, object>());

            // Open the view, since we started directly from the scene
            OpenView(new System.Collections.Generic.Dictionary<string, object>());
        }
    }

    private void Update()
    {
        // While the game is paused, neither the timers nor the animation advance.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_QuestUIAnimationTimer.Update();
        m_ParticleTimer.Update();

        // Each frame of the timeline stage, the director's current time is passed to every listed
        // event.
        if (m_TimelineIsRunning)
        {
            for (int i = 0; i < m_TimelineEvents.Count; i++)
            {
                m_TimelineEvents[i].OnTimelineUpdated((float)m_Timeline.time);
            }

            if (m_Timeline.time >= m_Timeline.duration)
            {
                OnTimelineDone();
            }
        }
        else if (m_IsGoingToUI)
        {
            m_Time += UnityEngine.Time.deltaTime;

            // When m_Time is a quarter of m_TimeToReach, the raw t is 0.25. It goes through the
            // QuadIn easing before it is used to lerp position and scale.
            float t = m_Time / m_TimeToReach;
            t = InterpolateValue.GetValue(InterpolateValue.EaseType.QuadIn, t, 1, 0);
            m_TempPosition = UnityEngine.Vector3.Lerp(m_StartPosition, m_TargetQuestAsset.transform.position, t);
            // The target's position is read every frame, so the item follows the slot even if the
            // slot moves. It stays one unit below the slot on z.
            m_TempPosition.z = m_TargetQuestAsset.transform.position.z - 1f;

            m_ItemSprite.transform.position = m_TempPosition;
            m_ItemSprite.transform.localScale = UnityEngine.Vector3.Lerp(m_StartScale, m_TargetScale, t);

            if (m_Time >= m_TimeToReach)
            {
                // Bump up to full size
                m_ItemSprite.transform.position = UnityEngine.Vector3.Lerp(m_StartPosition, m_TargetQuestAsset.transform.position, 1f);
                // Both lerps use 1, so the item ends at exactly the target scale. The final
                // position uses the slot's own z, not the slot's z minus one.
                m_ItemSprite.transform.localScale = UnityEngine.Vector3.Lerp(m_StartScale, m_TargetScale, 1f);

                m_IsGoingToUI = false;

                OnQuestUIDone();
            }
        }
        else if (m_QuestUIAnimationTimer.IsDone)
        {
            // Once the tray bounce has started this timer and it finishes, the fade-out renderers
            // fade to 0 over the bounce's TotalTime, and then the view closes.
            m_QuestUIAnimationTimer.Reset();

            StartCoroutine(PocketPonies.Utilities.FadeUtilities.FadeRenderer(m_FadeOutRenderers, 0, m_Bounce.TotalTime, () => Close()));
        }
    }

    public override void OnViewLoaded(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // If the parameter is absent, the serialized m_QuestItem is kept.
        if (parameters.ContainsKey(PARAMETER_QUEST_ITEM))
        {
            m_QuestItem = parameters[PARAMETER_QUEST_ITEM].ToString();
        }

        // The sprite name is the item's asset name with _LG added.
        m_ItemSprite.SwitchSprite(string.Format("{0}_LG", EnumExtensions.EnumToAssetName(m_QuestItem)));
        m_ItemText.SetKey(string.Format(LOCALIZED_KEY_FORMAT, m_QuestItem));

        m_QuestUI.Initialize();
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        // Add the quest item to the UI.
        m_QuestUI.AddItem(((eQuestItem)m_QuestItem));

        // Get the UI object we will use for animating to
        m_TargetQuestAsset = m_QuestUI.GetRevealItem((eQuestItem)m_QuestItem);
        // The slot stays invisible until the flying sprite lands; OnQuestUIDone turns it back on.
        m_TargetQuestAsset.Sprite.MeshRenderer.enabled = false;

        // Play Timeline
        m_Timeline.Play();

        for (int i = 0; i < m_TimelineEvents.Count; i++)
        {
            m_TimelineEvents[i].OnTimelineStarted();
        }
        m_TimelineIsRunning = true;
    }

    private void OnTimelineDone()
    {
        m_TimelineIsRunning = false;

        m_ConfettiCannons.Play(true);

        m_CenterExplosion.Play();
        // The timer runs one second past the explosion; an explosion of 2 seconds gives 3 seconds.
        m_ParticleTimer.StartTime = (m_CenterExplosion.main.duration + 1);
        m_ParticleTimer.m_OnDone = OnRevealDone;

        m_ParticleTimer.Start();
    }

    private void OnRevealDone()
    {
        // Cleanup the timeline
        m_Timeline.Stop();

        // Scale up
        m_Bounce.StartBounce();

        m_QuestUI.Show();

        // The god ray fades out over the same TotalTime as the bounce, and the flight starts when
        // the fade finishes.
        StartCoroutine(PocketPonies.Utilities.FadeUtilities.FadeRenderer(m_GodrayRenderer, 0, m_Bounce.TotalTime, () => OnItemScaledUp()));
    }

    private void OnItemScaledUp()
    {
        m_StartScale = m_ItemSprite.transform.localScale;

        // With no target asset, m_IsGoingToUI stays false and no flight starts.
        if (m_TargetQuestAsset != null)
        {
            // Calculate target scale
            m_TargetScale = m_ItemSprite.transform.localScale * (m_TargetQuestAsset.Width / m_ItemSprite.MeshRenderer.bounds.size.x);

            m_Time = 0;
            m_IsGoingToUI = true;
        }
    }

    private void OnQuestUIDone()
    {
        // The flying sprite is swapped for the real slot sprite at the moment it lands.
        m_ItemSprite.gameObject.SetActive(false);
        m_TargetQuestAsset.Sprite.MeshRenderer.enabled = true;

        m_QuestItemTrayBounce.StartBounce(0, () => OnQuestItemTrayBounceDone());
    }

    private void OnQuestItemTrayBounceDone()
    {
        m_QuestUI.Hide();

        // Starting this timer arms the last stage in Update, which fades the renderers and closes
        // the view.
        m_QuestUIAnimationTimer.Start();
    }

    private void Close()
    {
        FlowManager.Instance.TriggerAction("CLOSE", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }
}
