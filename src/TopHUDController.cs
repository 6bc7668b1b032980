using System;
using UnityEngine;

/// <summary>
/// The bar at the top of every screen; it carries the bit and gem counters, which show the balances
/// once it starts, the back button, whose action the device back button runs too, and the counters'
/// tally buttons, which open the store at their currency's packs.
/// </summary>
public class TopHUDController : SingletonComponent<TopHUDController>
{
    #region Constants

    private const string OPEN_SADDLEBAG_STORE = "OPEN_SADDLEBAG_STORE";
    private const string GO_TO_PROGRESSION_CARD_POPUP = "GO_TO_PROGRESSION_CARD_POPUP";

    /// <summary>
    /// How far up the bar slides to leave the screen: the height the GUI camera shows.
    /// </summary>
    private const float HIDDEN_OFFSET = 1920f;

    #endregion

    #region Unity Members

    [SerializeField]
    private BitUIController m_BitUIController = null;

    [SerializeField]
    private GemUIController m_GemUIController = null;

    [SerializeField]
    private UIButton m_BackButton = null;

    /// <summary>
    /// The avatar's rank button; pressed, it opens the rank card.
    /// </summary>
    [SerializeField]
    private UIButton m_AvatarButton = null;

    [SerializeField]
    private UIButton m_BitTallyButton = null;

    [SerializeField]
    private UIButton m_GemTallyButton = null;

    /// <summary>
    /// The Discord challenge's timer and enemy count, shown instead of the currency tallies.
    /// </summary>
    [SerializeField]
    private Transform m_DiscordTimerAnchor = null;

    [SerializeField]
    private BoundedText m_EnemyKillCount = null;

    [SerializeField]
    private Transform m_TalliesAnchor = null;

    #endregion

    #region Fields

    private string m_BackButtonAction = string.Empty;

    private bool m_IsQuestNotificationShown;

    private bool m_IsHidden;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the bit tally is pressed while something listens (the open store); else the tally opens the store.
    /// </summary>
    public event Action BitTallyButtonFiredResponse;

    /// <summary>
    /// Raised when the gem tally is pressed while something listens (the open store); else the tally opens the store.
    /// </summary>
    public event Action GemTallyButtonFiredResponse;

    /// <summary>
    /// Raised when the avatar button is pressed while something listens (the open rank card); else the button opens the rank card.
    /// </summary>
    public event Action AvatarButtonFiredResponse;

    /// <summary>
    /// Raised when the back button is pressed, before its action runs.
    /// </summary>
    public event Action BackButtonFiredResponse;

    #endregion

    #region Properties

    public BitUIController BitUIController { get { return m_BitUIController; } }

    public GemUIController GemUIController { get { return m_GemUIController; } }

    public Vector3 AvatarButtonPosition { get { return m_AvatarButton.transform.position; } }

    /// <summary>
    /// The bar's panel (the bar itself), in front of which a tutorial lifts what it shows.
    /// </summary>
    public GameObject TopHUDPanel { get { return gameObject; } }

    /// <summary>
    /// The flow action the back button runs; empty runs nothing.
    /// </summary>
    public string CurrentBackButtonAction { get { return m_BackButtonAction; } }

    public Vector3 BackButtonPosition { get { return m_BackButton.transform.position; } }

    public Transform DiscordTimerAnchor { get { return m_DiscordTimerAnchor; } }

    public Transform TalliesAnchor { get { return m_TalliesAnchor; } }

    /// <summary>
    /// The bar's depth; what shows in front of it stands nearer.
    /// </summary>
    public float ZDepth { get { return transform.position.z; } }

    public bool IsQuestNotificationShown { get { return m_IsQuestNotificationShown; } }

    #endregion

    #region Public Methods

    /// <summary>
    /// Brings the bar back to its place on screen with its back button in the given state and running backAction;
    /// onShown is called once it is there (at once: the bar does not slide here, whether inState asks it or not).
    /// </summary>
    public void Show(bool inState, TopHUDBackButton.eState eState, string backAction = "", Action onShown = null)
    {
        if (m_IsHidden)
        {
            transform.localPosition -= new Vector3(0f, HIDDEN_OFFSET, 0f);
            m_IsHidden = false;
        }

        RefreshBackButtonAction(backAction);

        if (onShown != null)
        {
            onShown();
        }
    }

    /// <summary>
    /// Takes the bar off screen, up past the top, where no finger reaches its buttons (at once, whether inState asks
    /// its slide or not); its counters go on counting there.
    /// </summary>
    public void Hide(bool inState)
    {
        if (!m_IsHidden)
        {
            transform.localPosition += new Vector3(0f, HIDDEN_OFFSET, 0f);
            m_IsHidden = true;
        }
    }

    /// <summary>
    /// Enables or disables every button of the bar.
    /// </summary>
    public void ToggleButtons(bool isEnabled)
    {
        m_BackButton.SetEnabled(isEnabled);
        ToggleTallyButtons(isEnabled);
    }

    public void ToggleTallyButtons(bool isEnabled)
    {
        m_BitTallyButton.SetEnabled(isEnabled);
        m_GemTallyButton.SetEnabled(isEnabled);
    }

    /// <summary>
    /// The back button, and the device back button, run backAction from now on.
    /// </summary>
    public void RefreshBackButtonAction(string backAction)
    {
        m_BackButtonAction = backAction ?? string.Empty;
        FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;
    }

    /// <summary>
    /// The device's back button acts as the top bar's back button again (a tutorial or popup may have
    /// taken it).
    /// </summary>
    public void RefreshAndroidBackButton()
    {
        FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;
    }

    /// <summary>
    /// Puts the bar back in front of the views after a popup came or went; it stands in front of the views, the popups
    /// and their overlay (its prefab's z, -20), so the order stays.
    /// </summary>
    public void RefreshDepth()
    {
    }

    /// <summary>
    /// The Discord timer and enemy count take the tallies' place.
    /// </summary>
    public void ShowDiscordTimer()
    {
        m_DiscordTimerAnchor.gameObject.SetActive(true);
        m_TalliesAnchor.gameObject.SetActive(false);
    }

    /// <summary>
    /// The currency tallies come back in the Discord timer's place.
    /// </summary>
    public void ShowTallies()
    {
        m_DiscordTimerAnchor.gameObject.SetActive(false);
        m_TalliesAnchor.gameObject.SetActive(true);
    }

    public void SetEnemyKillCount(int count)
    {
        m_EnemyKillCount.UpdateText(count.ToString());
    }

    /// <summary>
    /// Shows the avatar's rank again after it changed; the rank card is a scene object not built here.
    /// </summary>
    public void RefreshAvatarRank()
    {
    }

    /// <summary>
    /// Shows or hides the mark telling of quests to collect (drawn on a scene object not built here).
    /// </summary>
    public void ToggleQuestNotification(bool isShown)
    {
        m_IsQuestNotificationShown = isShown;
    }

    /// <summary>
    /// Shows the number of unlocked ponies again after unlocks; the counter is a scene object not built here.
    /// </summary>
    public void UpdatePonyCount()
    {
    }

    #endregion

    #region Unity's Message Pump

    private void Awake()
    {
        // The bar stays through every scene.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        m_BitUIController.Initialize();
        m_GemUIController.Initialize();

        m_BackButton.ButtonFiredResponse += OnBackButtonFired;
        m_AvatarButton.ButtonFiredResponse += OnAvatarButtonFired;
        m_BitTallyButton.ButtonFiredResponse += OnBitTallyButtonFired;
        m_GemTallyButton.ButtonFiredResponse += OnGemTallyButtonFired;
    }

    #endregion

    #region Private Methods

    private void OnBackButtonFired()
    {
        if (BackButtonFiredResponse != null)
        {
            BackButtonFiredResponse();
        }

        if (!string.IsNullOrEmpty(m_BackButtonAction))
        {
            FlowManager.Instance.TriggerAction(m_BackButtonAction);
        }
    }

    private void OnAvatarButtonFired()
    {
        if (AvatarButtonFiredResponse != null)
        {
            AvatarButtonFiredResponse();
        }
        else
        {
            FlowManager.Instance.TriggerAction(GO_TO_PROGRESSION_CARD_POPUP);
        }
    }

    private void OnBitTallyButtonFired()
    {
        if (BitTallyButtonFiredResponse != null)
        {
            BitTallyButtonFiredResponse();
        }
        else
        {
            OpenStore(SaddlebagStoreTabView.BIT_STORE_KEY);
        }
    }

    private void OnGemTallyButtonFired()
    {
        if (GemTallyButtonFiredResponse != null)
        {
            GemTallyButtonFiredResponse();
        }
        else
        {
            OpenStore(SaddlebagStoreTabView.GEM_STORE_KEY);
        }
    }

    private void OpenStore(string sectionKey)
    {
        FlowManager.Instance.TriggerAction(OPEN_SADDLEBAG_STORE, new System.Collections.Generic.Dictionary<string, object> { { sectionKey, true } });
    }

    #endregion
}
