/*
 * Animates the main-menu character swap. The current avatar slides toward the far off-screen
 * anchor, and the newly selected character is instantiated once its load finishes. The new
 * character then slides in from the start anchor to an on-screen point while its name renderers
 * fade back in. UpdateAvatar starts the load, and StartCharacterSwitchTransition drives the
 * movement, with Update lerping the controller's position by the timer's ratio while m_ShouldMove
 * is set. One Timer serves both legs, and its completion callback is swapped between
 * SwitchCharacter and OnCharacterMovedOnScreen. Touch handling stays off from the transition's
 * start until the final fade completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;
using PocketPonies.Utilities;

public class MainMenuCharacterTransition : MonoBehaviour
{
    private const float MOVE_TIME = 0.7f;
    private const float FADE_TIME = 0.2f;
    private const string AVATAR_POSITION_ANCHOR_NAME = "Anchor_AvatarSelection";

    [SerializeField] private MainMenuCharacter m_CharacterController = null;

    [SerializeField] private GameObject m_CharacterName = null;
    /// <summary>
    /// Shared by the off-screen and on-screen legs; its m_OnDone is reassigned before each Start.
    /// </summary>
    private Timer m_MoveTimer = new Timer(MOVE_TIME);
    private List<Renderer> m_CharacterNameRenderers = new List<Renderer>();

    [Header("Anchors")]
    [SerializeField] private Transform m_OnScreenAnchor = null;
    [SerializeField] private Transform m_OffScreenAnchorStart = null;
    [SerializeField] private Transform m_OffScreenAnchorEnd = null;

    private CharacterSelection m_Character = null;

    private System.Action m_SwitchCharacter = null;
    private System.Action m_OnTransitionDone = null;

    private Vector3 m_StartPos;
    private Vector3 m_EndPos;

    /// <summary>
    /// Gates the lerp in Update; set when the exit leg starts and cleared only when the entry leg
    /// finishes.
    /// </summary>
    private bool m_ShouldMove;

    /// <summary>
    /// Non-null while a Load coroutine runs; InstantiateCharacter polls it to wait for loading.
    /// </summary>
    private Coroutine m_CharacterLoading = null;
    private Coroutine m_CharacterInstantiating = null;
    private StoppableCoroutine m_FadeCoroutine = null;

    public MainMenuCharacter CharacterController
    {
        get
        {
            return m_CharacterController;
        }
    }

    private void Update()
    {
        if (m_ShouldMove && m_MoveTimer != null)
        {
            m_MoveTimer.Update();
            UpdateAvatarPosition(m_MoveTimer.Ratio);
        }
    }

    public void Initialize()
    {
        m_ShouldMove = false;

        m_CharacterNameRenderers.AddRange(m_CharacterName.GetComponentsInChildren<Renderer>());
        // The name starts fully transparent until a transition fades it in.
        FadeName(0f);
    }

    public void UpdateAvatar(CharacterSelection character, bool isPlayingTransition = true)
    {
        m_Character = character;
        // Cancels any instantiation still waiting on an earlier load before a new load begins.
        if (m_CharacterInstantiating != null)
        {
            StopCoroutine(m_CharacterInstantiating);
            m_CharacterInstantiating = null;
        }

        if (m_CharacterLoading != null)
        {
            StopCoroutine(m_CharacterLoading);
        }

        // The callback clears m_CharacterLoading, which releases InstantiateCharacter's wait; with
        // isPlayingTransition false the character is instantiated and handed to the controller
        // immediately, with no movement.
        m_CharacterLoading = StartCoroutine(m_Character.Load(() =>
        {
            m_CharacterLoading = null;

            if (!isPlayingTransition)
            {
                m_Character.Instantiate();
                m_CharacterController.UpdateCharacter(m_Character.Id, m_Character.CharacterAnimation);
            }
        }));
    }

    public void StartCharacterSwitchTransition(System.Action onAvatarOffScreen = null, System.Action onTransitionComplete = null)
    {
        m_SwitchCharacter = onAvatarOffScreen;
        m_OnTransitionDone = onTransitionComplete;

        m_StartPos = m_CharacterController.transform.position;
        // The exit leg runs from wherever the avatar currently stands to the far off-screen
        // anchor.
        m_EndPos = m_OffScreenAnchorEnd.position;

        TransitionStart();
    }

    public void FadeName(float alpha, System.Action onDone = null)
    {
        if (m_FadeCoroutine != null)
        {
            m_FadeCoroutine.Stop();
        }

        // Stopping the previous fade first keeps two fades from writing the same renderers' alpha
        // at once.
        m_FadeCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_CharacterNameRenderers, alpha, FADE_TIME, onDone));
    }

    private void TransitionStart()
    {
        TouchManager.Instance.IsHandlingTouches = false;
        StartMoveCharacter();
        FadeName(0f);
    }

    private void StartMoveCharacter()
    {
        m_FadeCoroutine = null;

        //Move current character off screen
        if(m_Character == null)
        {
            // With no character selected, the slide-out is skipped: the avatar is placed at the
            // entry anchor and the swap runs immediately.
            m_CharacterController.transform.position = m_OffScreenAnchorStart.position;

            SwitchCharacter();
        }
        else
        {
            m_ShouldMove = true;
            m_MoveTimer.m_OnDone = SwitchCharacter;
            m_MoveTimer.Start();
        }
    }

    private void SwitchCharacter()
    {
        m_CharacterInstantiating = StartCoroutine(InstantiateCharacter());
    }

    private IEnumerator InstantiateCharacter()
    {
        // Yields one frame at a time until the load callback clears m_CharacterLoading.
        while(m_CharacterLoading != null)
        {
            yield return null;
        }

        m_Character.Instantiate();

        if (m_SwitchCharacter != null)
        {
            m_SwitchCharacter();
        }

        // The controller takes the new character's id and animation, with or without an off-screen callback.
        m_CharacterController.UpdateCharacter(m_Character.Id, m_Character.CharacterAnimation);

        m_CharacterController.UpdateFacingDirection(false);

        // The entry leg starts at the other off-screen anchor, not where the exit leg ended.
        m_StartPos = m_OffScreenAnchorStart.position;

        Transform anchor = this.transform;
        TransformUtilities.FindTransformContainingName(AVATAR_POSITION_ANCHOR_NAME, m_CharacterController.transform, ref anchor, false, false);

        //We retain the anchor's X distance from the center.
        Vector3 endPos = m_OnScreenAnchor.position;
        // Example: controller at x=2 and anchor child at x=-1 gives an offset of 3, so the target
        // is the on-screen anchor shifted 3 along x; Abs makes the shift always positive.
        endPos.x += Mathf.Abs(m_CharacterController.transform.position.x - anchor.position.x);
        m_EndPos = endPos;

        // The same timer is restarted for the entry leg; Update keeps lerping because m_ShouldMove
        // is still true.
        m_MoveTimer.m_OnDone = OnCharacterMovedOnScreen;
        m_MoveTimer.Start();

        m_CharacterInstantiating = null;
    }

    private void OnCharacterMovedOnScreen()
    {
        m_ShouldMove = false;

        m_CharacterController.UpdateFacingDirection(false);
        // TransitionEnd runs only after the name has faded fully in.
        FadeName(1.0f, TransitionEnd);
    }

    private void TransitionEnd()
    {
        m_FadeCoroutine = null;

        if(m_OnTransitionDone != null)
        {
            m_OnTransitionDone();
        }

        // Touches return only here, after the caller's completion callback has run.
        TouchManager.Instance.IsHandlingTouches = true;
    }

    private void UpdateAvatarPosition(float ratio)
    {
        // A ratio of 0 gives m_StartPos, 1 gives m_EndPos, and 0.5 gives the midpoint.
        m_CharacterController.transform.position = Vector3.Lerp(m_StartPos, m_EndPos, ratio);
    }
}
