/// <summary>
/// Shows a popup with a boost panel, placed one depth unit below the top HUD, that closes through
/// the flow's CLOSE action. The close button, the fullscreen button and the HUD avatar button fire
/// that action, and so does the HUD back button when the previous view was challenge prep or the
/// map. Opening shows the boost panel. Closing either finishes at once for the age gate, overworld
/// and challenge prep actions, or hides the boost panel with animation and runs the base closing
/// sequence when that hide completes. The handlers added in OnViewLoaded are removed again in
/// CloseView and OnPopupViewClosed.
/// </summary>
public class ProgressionCardPopupView : PopupView
{
    private const string CHALLENGE_PREP_KEY = "CHALLENGE_PREP";
    private const string MAP_VIEW_KEY = "MAP";

    private const float BOOST_PANEL_DELAY = 0.3f;

    [UnityEngine.SerializeField]
    private UIPanel m_BoostPanel;

    [UnityEngine.Header("Closing")]
    [UnityEngine.SerializeField]
    private UIButton m_CloseButton;

    [UnityEngine.SerializeField]
    private UIButton m_FullscreenButton;

    public override void OnViewLoaded(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        m_CloseButton.ButtonFiredResponse += OnCloseButtonFired;
        m_FullscreenButton.ButtonFiredResponse += OnCloseButtonFired;

        SingletonComponent <TopHUDController>.Instance.RefreshDepth();
        SingletonComponent<TopHUDController>.Instance.AvatarButtonFiredResponse += OnCloseButtonFired;

        SingletonComponent<BottomHUDController>.Instance.RefreshDepth();

        // The back button is rerouted to close this popup only when the view shown before it was
        // challenge prep or the map.
        if (string.Compare(FlowManager.Instance.LastActiveViewKey, CHALLENGE_PREP_KEY) == 0 || string.Compare(FlowManager.Instance.LastActiveViewKey, MAP_VIEW_KEY) == 0)
        {
            SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse += OnCloseButtonFired;
            SingletonComponent<TopHUDController>.Instance.RefreshBackButtonAction(string.Empty);
        }

        base.OnViewLoaded(parameters);

        UnityEngine.Vector3 pos = transform.position;
        // Puts the popup one unit below the HUD's z; for example, a HUD ZDepth of 10 gives the
        // popup a z of 9.
        pos.z = SingletonComponent<TopHUDController>.Instance.ZDepth - 1;
        transform.position = pos;

        // This handler is removed in OnPopupViewClosed rather than CloseView, so the hide
        // animation started by StartClosingSequence can still report back to this view.
        m_BoostPanel.PanelAnimationComplete += OnBoostPanelAnimationComplete;
    }

    public override void CloseView(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        m_CloseButton.ButtonFiredResponse -= OnCloseButtonFired;
        m_FullscreenButton.ButtonFiredResponse -= OnCloseButtonFired;
        SingletonComponent<TopHUDController>.Instance.AvatarButtonFiredResponse -= OnCloseButtonFired;
        // Removing a handler that was never added does nothing in C#, so this line is harmless
        // when the back button was not rerouted.
        SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse -= OnCloseButtonFired;

        // When the close leads to the age gate, both HUD bars are hidden before the base close
        // runs.
        if (string.Compare(FlowManager.Instance.LastUsedActionKey, "GO_TO_AGE_GATE") == 0)
        {
            SingletonComponent<TopHUDController>.Instance.Hide(false);
            SingletonComponent<BottomHUDController>.Instance.Hide(false, null);
        }

        base.CloseView(parameters);
    }

    protected override void OnPopupViewOpened()
    {
        base.OnPopupViewOpened();
        m_BoostPanel.Show(true, true, false);
    }

    protected override void OnPopupViewClosed()
    {
        base.OnPopupViewClosed();

        SingletonComponent<TopHUDController>.Instance.RefreshDepth();
        SingletonComponent<BottomHUDController>.Instance.RefreshDepth();

        m_BoostPanel.PanelAnimationComplete -= OnBoostPanelAnimationComplete;
    }

    protected override void StartClosingSequence()
    {
        if (string.Compare(FlowManager.Instance.LastUsedActionKey, "GO_TO_AGE_GATE") == 0)
        {
            // For these actions the boost panel is not animated out, and the closed handling runs
            // directly.
            OnPopupViewClosed();
        }
        else if (string.Compare(FlowManager.Instance.LastUsedActionKey, "GO_TO_OVERWORLD") == 0 ||
                 string.Compare(FlowManager.Instance.LastUsedActionKey, FlowConstants.GO_TO_CHALLENGE_PREP) == 0)
        {
            // The bottom HUD is hidden first when the close leads to the overworld or to challenge
            // prep.
            SingletonComponent<BottomHUDController>.Instance.Hide(false, null);
            OnPopupViewClosed();
        }
        else
        {
            // Every other action hides the boost panel with animation. The close continues in
            // OnBoostPanelAnimationComplete once the panel reports that it is hidden.
            m_BoostPanel.Hide(true, true, false);
        }
    }

    private void OnCloseButtonFired()
    {
        FlowManager.Instance.TriggerAction("CLOSE", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    private void OnBoostPanelAnimationComplete(bool isHidden)
    {
        // Only a completion that reports the panel as hidden continues the close. Any other
        // completion is ignored.
        if (isHidden)
        {
            base.StartClosingSequence();
        }
    }
}
