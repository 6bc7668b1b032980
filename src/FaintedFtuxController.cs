/*
 * Runs a guided sequence that teaches reviving a fainted pony, started by the
 * OnFaintedPonyOnScreen game event. A circle hint closes around the pony's revive button while
 * touches are off; once it closes, a first panel appears, and dismissing it shows a second panel,
 * after which the revive button is made touchable and a ripple hint plays over it. Firing the
 * button unhooks the handler, hides the panel and stops both hints. OnCirleOutDone, the circle
 * hint's done callback, opens the revive confirmation popup. m_FtuxPony is shared by all these
 * callbacks, so each relies on StartFtux having run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class FaintedFtuxController : MonoBehaviour
{
    #region Constants
    private const string CIRCLE_HINT_ID = "FaintFtuxCircle";
    private const string RIPPLE_HINT_ID = "FaintFtuxRipple";
    private const float CIRCLE_HINT_RADIUS = 150f;
    private const string STRING_KEY_FTUX_FAINTED_SINGLE_PONY_USE_GEMS = "FTUX_FAINTED_SINGLE_PONY_USE_GEMS";
    #endregion

    #region Variables
    private PocketPony m_FtuxPony;
    #endregion

    #region Lifecycle
    private void Awake()
    {
        GameEvents.Register(GameEvent.OnFaintedPonyOnScreen, this);
    }

    private void OnDestroy()
    {
        GameEvents.Unregister(GameEvent.OnFaintedPonyOnScreen, this);
    }
    #endregion

    #region Event Handling
    private void OnFaintedPonyOnScreen(object sender, params object[] args)
    {
        // The first argument is the pony and the second an optional completion action; with no
        // pony the sequence is skipped and only that action, if given, runs.
        PocketPony pony = args.Length > 0 ? (PocketPony)args[0] : null;
        Action onCompleteAction = args.Length > 1 ? (Action)args[1] : null;
        if (pony != null)
        {
            StartFtux(pony);
        }
        else
        {
            onCompleteAction?.Invoke();
        }
    }
    #endregion

    #region Restore Pony
    private void StartFtux(PocketPony pony)
    {
        m_FtuxPony = pony;

        // Pauses revive effects through a static flag before the hint starts.
        ReviveEffectController.IsPaused = true;
        SingletonComponent<HintManager>.Instance.PlayCircleHint(CIRCLE_HINT_ID, m_FtuxPony.ReviveButton.transform.position, CIRCLE_HINT_RADIUS, onHintDone: OnCirleOutDone, layer: "GUI", onFirstCircleClosed: OnCircleInDone);
        // Touches stay off until OnCircleInDone turns them back on.
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
    }

    private void OnCircleInDone()
    {
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
        SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_FAINTED_SINGLE_PONY", m_FtuxPony.ReviveButton.transform.position, CIRCLE_HINT_RADIUS, onComplete: OnFirstPanelDismissed, msgCompleteEvent: GameEvent.OnFaintFtuxFirstPanel, msgCompleteSender: this);
    }

    private void OnFirstPanelDismissed()
    {
        // Touches are off again until OnSecondPanelShown; the second panel has no onComplete, so
        // the sequence moves on only through the revive button.
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
        SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, STRING_KEY_FTUX_FAINTED_SINGLE_PONY_USE_GEMS, m_FtuxPony.ReviveButton.transform.position, CIRCLE_HINT_RADIUS, onStarted: OnSecondPanelShown, msgCompleteSender: this);
        SingletonComponent<VisualFtuxManager>.Instance.DisableSwallowTouches();
    }

    private void OnSecondPanelShown()
    {
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
        // The revive button's touch handler is added to the allowed touches, and
        // OnReviveButtonFired removes it again.
        SingletonComponent<TouchManager>.Instance.AddToAllowableTouches(m_FtuxPony.ReviveButton.TouchHandler);
        m_FtuxPony.ReviveButton.SetEnabled(true);
        m_FtuxPony.ReviveButton.ButtonFiredResponse += OnReviveButtonFired;
        SingletonComponent<HintManager>.Instance.PlayRippleHint(RIPPLE_HINT_ID, m_FtuxPony.ReviveButton.transform.position, delay: float.MinValue);
    }

    private void OnReviveButtonFired()
    {
        // Unsubscribing first means a second press does not rerun this cleanup.
        m_FtuxPony.ReviveButton.ButtonFiredResponse -= OnReviveButtonFired;
        SingletonComponent<TouchManager>.Instance.RemoveFromAllowableTouches(m_FtuxPony.ReviveButton.TouchHandler);
        SingletonComponent<VisualFtuxManager>.Instance.Hide();
        SingletonComponent<HintManager>.Instance.StopHint(CIRCLE_HINT_ID);
        SingletonComponent<HintManager>.Instance.StopHint(RIPPLE_HINT_ID);
    }

    private void OnCirleOutDone()
    {
        Dictionary<string, object> parameters = m_FtuxPony.ReviveButton.GetReviveParameters();
        // Dictionary.Add throws if GetReviveParameters already holds an IsFTUX key.
        parameters.Add("IsFTUX", true);

        FlowManager.Instance.TriggerAction("GO_TO_REVIVE_CONFIRMATION_POPUP", parameters, null, LoadSceneMode.Additive);
    }
    #endregion

}
