using System;
using System.Collections;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

/// <summary>
/// Shows the FTUX narrator panel (VisualFtuxPanel) at a height, at the top or bottom of the screen, or
/// clear of a circled target. Once shown it fires its message event with a callback and its argument
/// (none when not given): the listener (a voiceover handler) plays the line and calls back when it
/// ends, and the panel completes once the voice-overs are done if none calls back; the panel then
/// hides and the completion callbacks run. A panel swallows the touches under it unless told otherwise.
/// </summary>
public class VisualFtuxManager : SingletonComponent<VisualFtuxManager>
{
    public enum ePanelPosition
    {
        TOP,
        BOTTOM
    }

    private const float TOP_HEIGHT = 350f;
    private const float BOTTOM_HEIGHT = -350f;

    private VisualFtuxPanel m_Panel;
    private bool m_IsSwallowingTouches;
    /// <summary>
    /// Counts the panels shown, so a voiceover that ends after its panel was replaced completes nothing.
    /// </summary>
    private int m_ShowCount;
    /// <summary>
    /// The completion of the panel shown last.
    /// </summary>
    private Action<VoiceoverResource> m_OnLineDone;

    /// <summary>
    /// Whether the panel shows and takes every touch, keeping it from everything under it.
    /// </summary>
    public bool IsSwallowingTouches { get { return m_IsSwallowingTouches && m_Panel.gameObject.activeSelf; } }

    protected override void Initialize()
    {
        base.Initialize();
        m_Panel = new GameObject("VisualFtuxPanel").AddComponent<VisualFtuxPanel>();
        m_Panel.transform.SetParent(transform);
        m_Panel.gameObject.SetActive(false);
    }

    public void Show(VisualFtuxPanel.ePanelType type, string textKey, ePanelPosition position, Action onShowing, Action onStarted, Action onComplete,
        GameEvent? msgCompleteEvent, object msgCompleteSender, VisualFtuxPanel.ePanelNarrator narrator, Action onVoiceoverDone = null, string msgArg = null)
    {
        Show(type, textKey, position == ePanelPosition.TOP ? TOP_HEIGHT : BOTTOM_HEIGHT, onShowing, onStarted, onComplete, msgCompleteEvent, msgCompleteSender,
            narrator, onVoiceoverDone, msgArg);
    }

    /// <summary>
    /// The panel goes to the half of the screen that the circle around the target leaves free. A message argument is
    /// the key of the line the listener plays: the event is fired with the key alone, and the panel completes once the
    /// voice-overs are done.
    /// </summary>
    public void Show(VisualFtuxPanel.ePanelType type, string textKey, Vector3 target, float radius, Action onShowing = null, Action onStarted = null,
        Action onComplete = null, GameEvent? msgCompleteEvent = null, object msgCompleteSender = null,
        VisualFtuxPanel.ePanelNarrator narrator = VisualFtuxPanel.ePanelNarrator.TWILIGHT, string msgArg = null)
    {
        float height = target.y - radius < 0f ? TOP_HEIGHT : BOTTOM_HEIGHT;
        if (msgArg == null)
        {
            Show(type, textKey, height, onShowing, onStarted, onComplete, msgCompleteEvent, msgCompleteSender, narrator);
            return;
        }

        Show(type, textKey, height, onShowing, onStarted, onComplete, null, null, narrator);
        GameEvents.Fire(msgCompleteEvent.Value, msgCompleteSender, msgArg);
        StartCoroutine(CompleteAfterVoiceovers(m_OnLineDone));
    }

    public void Show(VisualFtuxPanel.ePanelType type, string textKey, float height, Action onShowing, Action onStarted, Action onComplete,
        GameEvent? msgCompleteEvent, object msgCompleteSender, VisualFtuxPanel.ePanelNarrator narrator, Action onVoiceoverDone = null, string msgArg = null)
    {
        int show = ++m_ShowCount;
        m_IsSwallowingTouches = true;

        if (onShowing != null)
        {
            onShowing();
        }

        m_Panel.Show(type, textKey, narrator, height);

        if (onStarted != null)
        {
            onStarted();
        }

        Action<VoiceoverResource> onLineDone = voiceover =>
        {
            if (show != m_ShowCount || !m_Panel.gameObject.activeSelf)
            {
                return;
            }

            Hide();

            if (onVoiceoverDone != null)
            {
                onVoiceoverDone();
            }

            if (onComplete != null)
            {
                onComplete();
            }
        };

        m_OnLineDone = onLineDone;
        if (msgCompleteEvent.HasValue)
        {
            GameEvents.Fire(msgCompleteEvent.Value, msgCompleteSender, msgArg == null ? new object[] { onLineDone } : new object[] { onLineDone, msgArg });
            StartCoroutine(CompleteAfterVoiceovers(onLineDone));
        }
    }

    private IEnumerator CompleteAfterVoiceovers(Action<VoiceoverResource> onLineDone)
    {
        do
        {
            yield return null;
        }
        while (SingletonComponent<VoiceoverManager>.Instance.IsPlaying);

        onLineDone(null);
    }

    /// <summary>
    /// Hides the panel at once; its completion callbacks do not run.
    /// </summary>
    public void Hide(Action onHiding = null, Action onHidden = null)
    {
        if (onHiding != null)
        {
            onHiding();
        }

        m_Panel.gameObject.SetActive(false);

        if (onHidden != null)
        {
            onHidden();
        }
    }

    /// <summary>
    /// Lets the touches through the panel shown, to what is under it.
    /// </summary>
    public void DisableSwallowTouches()
    {
        m_IsSwallowingTouches = false;
    }
}
