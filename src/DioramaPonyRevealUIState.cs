/*
 * Animates the reveal screen's title and two arrows into their resting places and sets up the HUD
 * back button. Initialize records the resting positions on first use and derives the offset
 * points, and OnBegin starts the title timer, plays a sound when completed dioramas exist, picks
 * the back action and fades the god rays. Each timer's done callback advances its phase and
 * restarts it: the title goes Down, Up, Final, End, and entering Final starts the arrow fade-in
 * and the arrow timer, whose phases go Out, In, Final, End. UpdateState moves the pieces while
 * their timers run and marks the state done once both reach End.
 */
using TelraTia.Extensions;
using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

public class DioramaPonyRevealUIState : DioramaPonyRevealState
{
    /// <summary>
    /// Title phases: drop from off screen to 20 below rest, rise to 10 above rest, settle at rest,
    /// then stop.
    /// </summary>
    private enum eTitleStates
    {
        Down,
        Up,
        Final,
        End
    }

    /// <summary>
    /// Arrow phases, each 0.2 long: Out moves from the offset start to rest, In moves from rest to
    /// 15 off rest, Final returns to rest, End stops.
    /// </summary>
    private enum eArrowStates
    {
        Out,
        In,
        Final,
        End
    }

    // Constants
    private const string STORE_VIEW_KEY = "SADDLEBAG_STORE";
    private const string VIDEO_PLAYER_VIEW_KEY = "VIDEO_PLAYER_VIEW";
    private const float TITLE_OFFSET = 20.0f;
    /// <summary>
    /// The left arrow starts this far along +x from rest and the right arrow this far along -x.
    /// </summary>
    private const float ARROW_OFFSET = 30.0f;

    // SerializeField
    [SerializeField]
    private SaddlebagPonyItemManager m_SaddlebagPonyItemManager;
    [SerializeField]
    private GameObject m_Title;
    [SerializeField]
    private Transform m_TitleOffscreenTransform;
    [SerializeField]
    private AlriLix m_LeftArrow;
    [SerializeField]
    private AlriLix m_rightArrow;

    /// <summary>
    /// SFX
    /// </summary>
    [Header("SFX")]
    [SerializeField]
    private AudioClip m_CompletedDioramaSlideInSFX;

    // Timer
    private Timer m_TitleTimer = new Timer(0.0f);
    private float m_TitleDownStateDuration = 0.5f;
    private float m_TitleUpStateDuration = 0.15f;
    private float m_TitleEndStateDuration = 0.15f;

    private float m_ArrowStateDuration = 0.2f;
    private Timer m_ArrowTimer = new Timer(0.0f);

    // Vectors
    private Vector3 m_TitleDownEndPosition;
    private Vector3 m_TitleUpEndPosition;
    private Vector3 m_TitleFinalPosition;

    private eTitleStates m_CurrentTitleState;

    private eArrowStates m_CurrentArrowState;

    private Vector3 m_LeftArrowBeginPosition;
    private Vector3 m_LeftArrowInPosition;
    private Vector3 m_LeftArrowFinalPosition;

    private Vector3 m_RightArrowBeginPosition;
    private Vector3 m_RightArrowInPosition;
    private Vector3 m_RightArrowFinalPosition;

    // Temp
    private Vector3 m_TitleTempPos;
    private Vector3 m_TitleLerpBeginPos;
    private Vector3 m_TitleLerpEndPos;
    private Vector3 m_LeftArrowTempPos;
    private Vector3 m_LeftArrowLerpBeginPos;
    private Vector3 m_LeftArrowLerpEndPos;
    private Vector3 m_RightArrowTempPos;
    private Vector3 m_RightArrowLerpBeginPos;
    private Vector3 m_RightArrowLerpEndPos;


    // Coroutines
    private StoppableCoroutine m_ArrowFadeCoroutine;

    // Booleans
    private bool m_IsInitialized = false;

    /// <summary>
    /// On destroy
    /// </summary>
    override protected void OnDestroy()
    {
        // Base call
        base.OnDestroy();

        // Stops the arrow fade if it is still running when the state is destroyed.
        if (m_ArrowFadeCoroutine != null)
        {
            m_ArrowFadeCoroutine.Stop();
            m_ArrowFadeCoroutine = null;
        }
    }

    override public void UpdateState()
    {
        m_TitleTimer.Update();
        m_ArrowTimer.Update();

        // Positions change only while a timer is running; the arrow timer stays idle until the
        // title enters Final.
        if (m_TitleTimer.IsStarted == true)
        {
            UpdateTitlePosition();
        }

        if (m_ArrowTimer.IsStarted == true)
        {
            UpdateArrowPositions();
        }

        // Done only when both phase chains have reached End.
        if (m_CurrentTitleState == eTitleStates.End && m_CurrentArrowState == eArrowStates.End)
        {
            // End state
            m_IsDone = true;
        }
    }

    /// <summary>
    /// On begin
    /// </summary>
    override public void OnBegin()
    {
        // Base call
        base.OnBegin();

        // Start title timer
        m_SaddlebagPonyItemManager.UpdateTitle(true, false);
        // Only the title timer starts here; UpdateTitleState starts the arrow timer later.
        m_TitleTimer.Start();

		// Plays when any completed diorama ids are recorded.
		if (m_DioramaPonyRevealContext.CompletedDioramaIds.Count > 0)
		{
			AudioManager.Instance.PlaySFX(m_CompletedDioramaSlideInSFX);
		}

		// Check saved back action
		if (string.IsNullOrEmpty(FlowManager.Instance.SavedBackAction) == false && (string.Compare(FlowManager.Instance.SavedBackAction, "GO_TO_FAILED_PAYOFF") != 0 && string.Compare(FlowManager.Instance.SavedBackAction, "GO_TO_SUCCESS_PAYOFF") != 0) && string.Compare(FlowManager.Instance.LastActiveViewKey, "MYSTERY_BOX_SEQUENCE") != 0 && string.Compare(FlowManager.Instance.LastActiveViewKey, "MYSTERY_BOX_DUPLICATE_PONY") != 0)
        {
            // The first matching branch sets the back button: a saved back action is reused unless
            // it is a payoff action or the last active view was a mystery box view.
            SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, FlowManager.Instance.SavedBackAction);
        }
        // Back action for store view
        else if (string.Compare(m_DioramaPonyRevealContext.LastViewKey, STORE_VIEW_KEY) == 0 || string.Compare(m_DioramaPonyRevealContext.LastViewKey, VIDEO_PLAYER_VIEW_KEY) == 0)
        {
            SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, "GO_TO_MAP");
        }
        else if (SaveManager.Instance.Hallway1FTUX == true)
        {
            // During Hallway1FTUX the back button goes to the character dialog, or to the
            // overworld when neither the start nor the end screenshot is saved.
            string backAction = "GO_TO_CHARACTER_DIALOG";
            if (FlowManager.Instance.SavedScreenshots.ContainsKey("SCREENSHOT_END") == false && FlowManager.Instance.SavedScreenshots.ContainsKey("SCREENSHOT_START") == false)
            {
                backAction = "GO_TO_OVERWORLD";
            }

            SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, backAction);
        }
        else if (string.Compare(SingletonComponent<TopHUDController>.Instance.CurrentBackButtonAction, FlowConstants.GO_TO_CHALLENGE_PREP) == 0 || string.Compare(FlowManager.Instance.SavedBackAction, FlowConstants.GO_TO_CHALLENGE_PREP) == 0)
        {
            // Challenge prep wins when either the HUD's current action or the saved action is
            // GO_TO_CHALLENGE_PREP.
            SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, FlowConstants.GO_TO_CHALLENGE_PREP);
        }
        else if (string.IsNullOrEmpty(FlowManager.Instance.SavedBackAction) == false && string.Compare(FlowManager.Instance.SavedBackAction, "GO_TO_MAP") == 0 && (string.Compare(FlowManager.Instance.LastActiveViewKey, "MYSTERY_BOX_SEQUENCE") == 0 || string.Compare(FlowManager.Instance.LastActiveViewKey, "MYSTERY_BOX_DUPLICATE_PONY") == 0))
        {
            // A saved GO_TO_MAP coming from a mystery box view is kept.
            SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, FlowManager.Instance.SavedBackAction);
        }
        else
        {
            // Revert back to default
            FlowManager.Instance.SavedBackAction = "GO_TO_OVERWORLD";
            // The default also overwrites the saved back action, so the check below and later
            // readers see GO_TO_OVERWORLD.
            SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, FlowManager.Instance.SavedBackAction);
        }

        // The bottom HUD call is skipped when the saved action is a payoff action.
        if (FlowManager.Instance.SavedBackAction != "GO_TO_FAILED_PAYOFF" && FlowManager.Instance.SavedBackAction != "GO_TO_SUCCESS_PAYOFF")
        {
            SingletonComponent<BottomHUDController>.Instance.Show(false, null);
        }

        // Fade out godrays
        m_DioramaPonyRevealContext.FadeGodRays();
    }

    /// <summary>
    /// On end
    /// </summary>
    override public void OnEnd()
    {
        // Base call
        base.OnEnd();

        // Reset timers
        m_TitleTimer.Reset();
        m_ArrowTimer.Reset();
    }

    /// <summary>
    /// Initialize
    /// </summary>
    override public void Initialize()
    {
        // Base call
        base.Initialize();

        // Set up initial positions
        if (m_IsInitialized == false)
        {
            // Resting positions are read from where the transforms sit in the scene.
            m_TitleFinalPosition = m_Title.transform.localPosition;
            m_LeftArrowFinalPosition = m_LeftArrow.transform.localPosition;
            m_RightArrowFinalPosition = m_rightArrow.transform.localPosition;
            m_IsInitialized = true;
        }

        // The offset positions are made again from the base ones, so the offsets below apply once.
        m_TitleDownEndPosition = m_TitleUpEndPosition = m_TitleFinalPosition;
        m_LeftArrowBeginPosition = m_LeftArrowInPosition = m_LeftArrowFinalPosition;
        m_RightArrowBeginPosition = m_RightArrowInPosition = m_RightArrowFinalPosition;

        // Offset to normalize positions
        m_TitleDownEndPosition.y -= TITLE_OFFSET;
        // Worked example: with the title resting at y = 0, it drops to -20, rises to 10, then
        // settles at 0.
        m_TitleUpEndPosition.y += 10.0f;

        // Set initial position
        m_Title.transform.localPosition = m_TitleOffscreenTransform.position;

        // Reset title state
        m_CurrentTitleState = eTitleStates.Down;
        // The title timer runs the Down phase first and calls UpdateTitleState when done.
        m_TitleTimer.StartTime = m_TitleDownStateDuration;
        m_TitleTimer.m_OnDone = UpdateTitleState;
        m_TitleLerpBeginPos = m_TitleOffscreenTransform.position;
        m_TitleLerpEndPos = m_TitleDownEndPosition;

        // Hide arrows
        m_LeftArrow.Alpha = 0.0f;
        // Arrows start invisible; the fade started in UpdateTitleState raises them to alpha 1.
        m_rightArrow.Alpha = 0.0f;

        // Reset arrow state
        m_CurrentArrowState = eArrowStates.Out;
        m_ArrowTimer.StartTime = m_ArrowStateDuration;
        // The arrow timer uses one duration for every phase, so UpdateArrowState only resets it.
        m_ArrowTimer.m_OnDone = UpdateArrowState;

        // Add offsets to make positions correct
        m_LeftArrowBeginPosition.x += ARROW_OFFSET;
        // Worked example: a left arrow resting at x = 0 moves from 30 to 0, then 0 to 15, then 15
        // to 0; the right arrow mirrors this with -30 and -15.
        m_LeftArrowInPosition.x += 15.0f;

        m_RightArrowBeginPosition.x -= ARROW_OFFSET;
        m_RightArrowInPosition.x -= 15.0f;

        // Reset start and end positions
        m_LeftArrowLerpBeginPos = m_LeftArrowBeginPosition;
        // The Out phase lerps from the begin offset to rest.
        m_LeftArrowLerpEndPos = m_LeftArrowFinalPosition;

        m_RightArrowLerpBeginPos = m_RightArrowBeginPosition;
        m_RightArrowLerpEndPos = m_RightArrowFinalPosition;
    }

    /// <summary>
    /// Update title position
    /// </summary>
    private void UpdateTitlePosition()
    {
        // Get current position
        m_TitleTempPos = m_Title.transform.localPosition;

        // Lerp value
        m_TitleTempPos = Vector3.Lerp(m_TitleLerpBeginPos, m_TitleLerpEndPos, InterpolateValue.GetValue(InterpolateValue.EaseType.QuadInOut, m_TitleTimer.Ratio, 1.0f, 0.0f));
        m_Title.transform.localPosition = m_TitleTempPos;
    }

    /// <summary>
    /// Update arrow positions
    /// </summary>
    private void UpdateArrowPositions()
    {
        // Get current position
        m_LeftArrowTempPos = m_LeftArrow.transform.localPosition;

        // Left arrow
        m_LeftArrowTempPos = Vector3.Lerp(m_LeftArrowLerpBeginPos, m_LeftArrowLerpEndPos, InterpolateValue.GetValue(InterpolateValue.EaseType.QuadInOut, m_ArrowTimer.Ratio, 1.0f, 0.0f));
        m_LeftArrow.transform.localPosition = m_LeftArrowTempPos;

        m_RightArrowTempPos = m_rightArrow.transform.localPosition;

        // Right arrow
        m_RightArrowTempPos = Vector3.Lerp(m_RightArrowLerpBeginPos, m_RightArrowLerpEndPos, InterpolateValue.GetValue(InterpolateValue.EaseType.QuadInOut, m_ArrowTimer.Ratio, 1.0f, 0.0f));
        m_rightArrow.transform.localPosition = m_RightArrowTempPos;
    }

    /// <summary>
    /// Update title state
    /// </summary>
    private void UpdateTitleState()
    {
        // Runs when the title timer finishes; each case sets the next phase's duration and lerp
        // endpoints.
        switch (m_CurrentTitleState)
        {
            case eTitleStates.Down:
                {
                    m_CurrentTitleState = eTitleStates.Up;
                    m_TitleTimer.StartTime = m_TitleUpStateDuration;
                    // Reset followed by the Start after the switch restarts the timer for the new
                    // phase.
                    m_TitleTimer.Reset();
                    m_TitleLerpBeginPos = m_TitleDownEndPosition;
                    m_TitleLerpEndPos = m_TitleUpEndPosition;
                    break;
                }
            case eTitleStates.Up:
                {
                    m_CurrentTitleState = eTitleStates.Final;
                    m_TitleTimer.StartTime = m_TitleEndStateDuration;
                    m_TitleTimer.Reset();
                    m_TitleLerpBeginPos = m_TitleUpEndPosition;
                    m_TitleLerpEndPos = m_TitleFinalPosition;

                    // Start arrow fade and timers
                    m_ArrowFadeCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeAlriLixs(new List<AlriLix>() { m_LeftArrow, m_rightArrow }, m_TitleEndStateDuration, 1.0f), true);
                    m_ArrowTimer.Start();
                    break;
                }
            case eTitleStates.Final:
                {
                    m_CurrentTitleState = eTitleStates.End;

                    // Set to end state
                    m_Title.transform.localPosition = m_TitleFinalPosition;
                    // Returns without restarting the timer, after snapping the title to rest.
                    return;
                }
        }

        m_TitleTimer.Start();
    }

    /// <summary>
    /// Update arrow state
    /// </summary>
    private void UpdateArrowState()
    {
        switch (m_CurrentArrowState)
        {
            case eArrowStates.Out:
                {
                    m_CurrentArrowState = eArrowStates.In;
                    // The arrow duration never changes, so only a reset is needed before the
                    // restart below.
                    m_ArrowTimer.Reset();
                    m_LeftArrowLerpBeginPos = m_LeftArrowFinalPosition;
                    m_LeftArrowLerpEndPos = m_LeftArrowInPosition;
                    m_RightArrowLerpBeginPos = m_RightArrowFinalPosition;
                    m_RightArrowLerpEndPos = m_RightArrowInPosition;
                    break;
                }
            case eArrowStates.In:
                {
                    m_CurrentArrowState = eArrowStates.Final;
                    m_ArrowTimer.Reset();
                    m_LeftArrowLerpBeginPos = m_LeftArrowInPosition;
                    m_LeftArrowLerpEndPos = m_LeftArrowFinalPosition;
                    m_RightArrowLerpBeginPos = m_RightArrowInPosition;
                    m_RightArrowLerpEndPos = m_RightArrowFinalPosition;
                    break;
                }
            case eArrowStates.Final:
                {
                    m_CurrentArrowState = eArrowStates.End;
                    // Returns without restarting, leaving the arrow timer stopped at End.
                    return;
                }
        }

        m_ArrowTimer.Start();
    }
}
