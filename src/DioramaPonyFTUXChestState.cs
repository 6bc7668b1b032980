/*
 * Runs one diorama FTUX step that walks the player into the diorama chest, but only when the chest
 * FTUX has not been seen yet and the target pony's diorama has at least PONY_UNLOCK_COUNT unlocked
 * ponies; otherwise the step finishes at once. OnBegin hands OnScreenShowing and OnScreenHidden to
 * a circle hint on the chest. OnScreenShowing opens the chest popup additively. OnScreenHidden
 * starts a ripple hint and routes both the chest button and the back button to ChestButtonFired,
 * which undoes that wiring and stops both hints. The step completes in OnStateFocusGain, which
 * also gives the diorama its own chest callback back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DioramaPonyFTUXChestState : DioramaPonyFTUXState
{
    private const int PONY_UNLOCK_COUNT = 3;
    private const float HINT_RADIUS = 120.0f;
    private const string RIPPLE_HINT_ID = "CHEST_BUTTON_RIPPLE_HINT";
    private const string CIRCLE_HINT_ID = "CHEST_BUTTON_CIRCLE_HINT";
    private const float RIPPLE_DELAY_INITIAL = 2.0f;
    private const float RIPPLE_DELAY_REPEAT = 4.0f;

    private const string GO_TO_CHEST_POPUP = "GO_TO_DIORAMA_CHEST_POPUP";
    private const string DIORAMA_CHEST_VIEW = "DIORAMA_CHEST_POPUP";

    private UIButton m_ChestButton;

    public override void OnBegin()
    {
        base.OnBegin();

        // Both checks must pass. An already-seen chest FTUX skips the step whatever the pony count
        // is.
        if (!SaveManager.Instance.HasSeenDioramaChestFTUX && Singleton<PocketPonyDataManager>.Instance.GetNbPoniesUnlockedForDiorama(m_DioramaPonyFTUXContext.TargetPony.PonyId) >= PONY_UNLOCK_COUNT)
        {
            m_ChestButton = m_DioramaPonyFTUXContext.SelectedDiorama.ChestTransform.GetComponent<UIButton>();
            // Adds the chest button's touch handler to TouchManager's allowable touches.
            // OnScreenShowing clears that set again.
            SingletonComponent<TouchManager>.Instance.AddToAllowableTouches(m_ChestButton.TouchHandler);
            m_DioramaPonyFTUXContext.SelectedDiorama.UnregisterChestButtonCallback();
            SingletonComponent<HintManager>.Instance.PlayCircleHint(CIRCLE_HINT_ID, m_DioramaPonyFTUXContext.SelectedDiorama.ChestTransform.position, HINT_RADIUS, 0, OnScreenShowing, "GUI", OnScreenHidden);
        }
        else
        {
            m_IsDone = true;
        }
    }

    public override void OnStateFocusGain(Dictionary<string, object> parameters)
    {
        base.OnStateFocusGain(parameters);
        m_DioramaPonyFTUXContext.SelectedDiorama.RegisterChestButtonCallback();
        // The step counts as done only here, when focus comes back to this state, not when the
        // chest is tapped.
        m_IsDone = true;
    }

    private void ChestButtonFired()
    {
        // The handler removes itself and clears the back-button override, so later chest taps or
        // back presses do not run it again.
        m_ChestButton.ButtonFiredResponse -= ChestButtonFired;
        FlowManager.Instance.OnBackButtonPressed = null;
        SingletonComponent<HintManager>.Instance.StopHint(RIPPLE_HINT_ID);
        SingletonComponent<HintManager>.Instance.StopHint(CIRCLE_HINT_ID);
    }

    private void OnScreenShowing()
    {
        SingletonComponent<TouchManager>.Instance.ClearAllowableTouches();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("PonyList", m_DioramaPonyFTUXContext.SelectedDiorama.ItemId);
        // Only the presence of the "ChestFtux" key is supplied; its value is null.
        parameters.Add("ChestFtux", null);
        FlowManager.Instance.TriggerAction(GO_TO_CHEST_POPUP, parameters, null, LoadSceneMode.Additive);
    }

    private void OnScreenHidden()
    {
        // Passes the repeat delay (4s) and the initial delay (2s) to the ripple hint on the chest
        // position.
        SingletonComponent<HintManager>.Instance.PlayRippleHint(RIPPLE_HINT_ID, m_DioramaPonyFTUXContext.SelectedDiorama.ChestTransform.position, 0, RIPPLE_DELAY_REPEAT, null, "GUI", RIPPLE_DELAY_INITIAL);
        m_ChestButton.ButtonFiredResponse += ChestButtonFired;
        // The back button takes the same path as a chest tap, so either input stops both hints.
        FlowManager.Instance.OnBackButtonPressed = ChestButtonFired;
    }
}
