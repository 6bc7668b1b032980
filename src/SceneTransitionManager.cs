/*
 * Persistent singleton that coordinates screen-covering transitions (circle, wipe, fade, door) and
 * captures screenshots. Each hide method claims the single m_CurrentTransition slot through
 * SetCurrentTransition, which refuses a second hide while one is pending. ShowScreen reveals the
 * screen with whichever transition was recorded and resets the slot to NONE, so hide and show
 * calls work in pairs. Door transitions coordinate the player's walk with a circle transition. A
 * counter waits for both to finish, and Update keeps re-projecting the circle origin while one is
 * active. Screenshots render through a dedicated camera, which copies the main camera's framing
 * into a reused 512x512 render texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using PocketPonies.Overworld.Utilities;
using UnityStandardAssets.ImageEffects;

public class SceneTransitionManager : SingletonComponent<SceneTransitionManager>
{
    /// <summary>
    /// Instantiated under this object in Initialize; it supplies the screenshot camera and the
    /// ScreenWipe.
    /// </summary>
    private const string SCENE_TRANSITION_MANAGER_PREFAB_PATH = "Prefabs/Utilities/SceneTransitionManager/SceneTransitionManagerPrefab";
    private const string FADE_QUAD_PATH = "Prefabs/Utilities/SceneTransitionManager/FadeToColorQuad";
    public const string SCREENSHOT_TRANSITION_KEY = "ScreenshotTransition";

    private enum eTransition
    {
        CIRCLE,
        WIPE,
        FADE,
        DOOR,
        NONE
    }

    private const float DOOR_TRANSITION_CHARACTER_MOVE_TIME = 2.0f;
    private const float DOOR_TRANSITION_CIRCLE_DELAY_TIME = 1.0f;
    private const float PONY_WALK_SPEED = 400f;
    /// <summary>
    /// Horizontal distance that decides whether a door hide walks a curved MoveToDoor path or a
    /// straight walk.
    /// </summary>
    private const float MIN_DIST_FOR_DOOR_TRANSITION_CURVE = 200f;
    private const float SCREEN_WIPE_TIME = 1f;
    private const float DEFAULT_FADE_TIME = 0.75f;

    [SerializeField]
    [Header("Screenshots")]
    private Camera m_ScreenshotCamera;

    /// <summary>
    /// Created lazily on the first screenshot and reused by every later capture until
    /// ReleaseScreenShot clears it.
    /// </summary>
    private RenderTexture m_RenderTexture;
    private BlurOptimized m_BlurComponent;

    [SerializeField]
    [Header("Fade To Color")]
    private MeshRenderer m_FadeToColorQuad;

    private Action m_OnFadeComplete;
    private float m_TimeForFade = DEFAULT_FADE_TIME;
    private Color m_FadeColor = Color.white;
    private Action m_DoorTranstionCallback;
    /// <summary>
    /// -1 means idle. DoorTransitionShowScreen sets it to 2, and each completion decrements it
    /// until it reaches 0.
    /// </summary>
    private int m_DoorTransitionCount = -1;

    private ScreenWipe m_ScreenWipe;
    /// <summary>
    /// Transition whose hide has been started and not yet revealed; NONE means a new hide may
    /// start.
    /// </summary>
    private eTransition m_CurrentTransition = eTransition.NONE;
    private Vector3 m_CircleOrigin = Vector3.zero;
    /// <summary>
    /// While true, Update re-projects m_CircleOrigin from main-camera space into GUI space every
    /// frame.
    /// </summary>
    private bool m_CanUpdateCircleTransition = false;
    private PlayableCharacterController m_Player;

    /// <summary>
    /// True while a show animation runs; ShowScreen with no recorded transition uses it to decide
    /// whether to call onDone at once.
    /// </summary>
    private bool m_IsInTransition = false;

    private void Update()
    {
        if (this.m_CanUpdateCircleTransition)
        {
            // Re-projected each frame so the circle stays aligned with m_CircleOrigin as the
            // main-camera view changes.
            CircleTransitionManager.Instance.UpdateOrigin(m_CircleOrigin.MainCameraToGUICameraWorldSpace(), Vector2.zero, false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        ReleaseScreenShot();
    }

    #region Screenshot
    public RenderTexture TakeScreenshot(string layerToCapture = "Default", bool useBlur=true)
    {
        List<string> capture = new List<string>() { layerToCapture };

        return TakeScreenshot(capture, useBlur);
    }

    public RenderTexture TakeScreenshot(List<string> layersToCapture, bool useBlur = true)
    {
        int cullingMask = 0;
        foreach (string layer in layersToCapture)
        {
            // Each layer name sets its bit, e.g. layers 0 and 8 give mask 1 | 256 = 257. An
            // unknown name gives -1 from NameToLayer, and because C# masks the shift count, that
            // sets bit 31.
            cullingMask |= 1 << LayerMask.NameToLayer(layer);
        }

        return TakeScreenshot(cullingMask, useBlur);
    }

    public RenderTexture TakeScreenshot(LayerMask mask, bool useBlur = true)
    {
        return TakeScreenshot(mask.value, useBlur);
    }

    public RenderTexture TakeScreenshot(int cullingMask, bool useBlur = true)
    {
        if (this.m_RenderTexture == null)
        {
            CameraUtilities.AssignRenderTexture(ref this.m_RenderTexture, "TransitionScreenshot", 512, 512);
            this.m_ScreenshotCamera.targetTexture = this.m_RenderTexture;
        }

        // Copies the main camera's size, aspect and position so the capture frames the same view.
        this.m_ScreenshotCamera.orthographicSize = CameraManager.Instance.MainCamera.orthographicSize;
        this.m_ScreenshotCamera.aspect = CameraManager.Instance.MainCamera.aspect;
        this.m_ScreenshotCamera.transform.position = CameraManager.Instance.MainCamera.transform.position;

        if (this.m_BlurComponent == null)
        {
            this.m_BlurComponent = this.m_ScreenshotCamera.GetComponent<BlurOptimized>();
        }

        // Blur is optional: if the camera has no BlurOptimized, useBlur has no effect.
        if (this.m_BlurComponent != null)
        {
            this.m_BlurComponent.enabled = useBlur;
        }

        this.m_ScreenshotCamera.cullingMask = cullingMask;
        this.m_ScreenshotCamera.Render();

        // The same texture object is returned on every call, so a later capture overwrites what
        // earlier callers hold.
        return this.m_RenderTexture;
    }

    public void ReleaseScreenShot()
    {
        if (this.m_RenderTexture != null)
        {
            this.m_RenderTexture.Release();
            this.m_RenderTexture = null;
        }
    }
    #endregion  // Screenshot


    public void ShowScreen(Action onDone, bool immediate = false)
    {
        // OnTransitionDone is appended after the caller's callback, so m_IsInTransition clears
        // after the caller's code runs. This also makes onDone non-null from here on.
        onDone += OnTransitionDone;

        switch (this.m_CurrentTransition)
        {
            case eTransition.CIRCLE:
                if (immediate)
                {
                    // ShowScreenImmediate takes no callback; onDone is invoked synchronously
                    // further down.
                    CircleTransitionManager.Instance.ShowScreenImmediate();
                }
                else
                {
                    this.m_IsInTransition = true;
                    CircleTransitionManager.Instance.ShowScreen(onDone);
                }
                break;
            case eTransition.WIPE:
                // Wipe and fade ignore the immediate flag and always animate.
                immediate = false;
                this.m_IsInTransition = true;
                m_ScreenWipe.WipeTransition(ScreenWipe.eWipeTransitionState.Show, SCREEN_WIPE_TIME, onDone);
                break;
            case eTransition.FADE:
                immediate = false;
                this.m_IsInTransition = true;
                this.m_OnFadeComplete = onDone;
                // Fades the quad to alpha 0. Since the slot is reset below, OnFadeComplete
                // disables the quad, unless another hide has claimed the slot by then.
                StartCoroutine(FadeUtilities.FadeRenderer(this.m_FadeToColorQuad, 0f, m_TimeForFade, OnFadeComplete));
                break;
            default:
                // With no recorded transition, onDone runs at once only if no show animation is in
                // progress; otherwise this call's onDone is not invoked.
                immediate = !this.m_IsInTransition;
                break;
        }

        if (immediate && onDone != null)
        {
            onDone.Invoke();
        }

        // Frees the slot so the next hide can claim it.
        this.m_CurrentTransition = eTransition.NONE;
    }

    /// <summary>
    /// This triggers a circle transitions at the center of the screen
    /// Default origin is at the center of the screen
    /// </summary>
    public void CircleTransitionHideScreen(Action onDone = null)
    {
        CircleTransitionHideScreen(new CircleTransitionManager.Parameters(), onDone);
    }

    public void CircleTransitionHideScreen(CircleTransitionManager.Parameters paramters, Action onDone = null)
    {
        // If another transition holds the slot, a warning is logged, the hide is skipped and
        // onDone is not invoked.
        if (this.SetCurrentTransition(eTransition.CIRCLE))
        {
            CircleTransitionManager.Instance.HideScreen(paramters, onDone);
        }
    }

    public void ScreenWipeHide(Action onDone)
    {
        if (this.SetCurrentTransition(eTransition.WIPE))
        {
            m_ScreenWipe.WipeTransition(ScreenWipe.eWipeTransitionState.Hide, SCREEN_WIPE_TIME, onDone);
        }
    }

    public void SetFadeParameters(float timeForFade = DEFAULT_FADE_TIME, bool hideScreen = false)
    {
        SetFadeTime(timeForFade);
        SetFadeColour(hideScreen);
    }

    public void SetFadeParameters(Color color, float timeForFade = DEFAULT_FADE_TIME, bool hideScreen = false)
    {
        SetFadeTime(timeForFade);
        SetFadeColour(color, hideScreen);
    }

    public void SetFadeTime(float timeForFade = DEFAULT_FADE_TIME)
    {
        this.m_TimeForFade = timeForFade;
    }

    public void SetFadeColour(bool hideScreen = false)
    {
        SetFadeColour(Color.white, hideScreen);
    }

    public void SetFadeColour(Color color, bool hideScreen = false)
    {
        // Stored so HideScreen can fade up to this colour's alpha.
        this.m_FadeColor = color;
        this.m_FadeToColorQuad.material.color = this.m_FadeColor;
        
        // The slot is claimed only when hideScreen is true. The quad then appears at once at the
        // set colour, with no fade.
        if (hideScreen && SetCurrentTransition(eTransition.FADE))
        {
            this.m_FadeToColorQuad.enabled = true;
        }
    }

    public void HideScreen(Action onDone = null)
    {
        if (SetCurrentTransition(eTransition.FADE))
        {
            this.m_OnFadeComplete = onDone;
            this.m_FadeToColorQuad.enabled = true;
            // Starts fully transparent and fades up to m_FadeColor.a over m_TimeForFade.
            FadeUtilities.SetRendererAlpha(this.m_FadeToColorQuad, 0f);
            StartCoroutine(FadeUtilities.FadeRenderer(this.m_FadeToColorQuad, this.m_FadeColor.a, m_TimeForFade, OnFadeComplete));
        }
    }

    public void HideScreen(Color color, float timeForFade = DEFAULT_FADE_TIME, Action onDone = null)
    {
        // Fade settings are overwritten only when no transition is pending, so a call that will be
        // refused does not alter a running fade.
        if (this.m_CurrentTransition == eTransition.NONE)
        {
            SetFadeParameters(color, timeForFade);
        }
        
        HideScreen(onDone);
    }

    public void DoorTransitionShowScreen(PlayableCharacterController character, Vector3 targetPosition, Vector3 circleTransitionOrigin, Action onDone)
    {
        // Door show does not go through SetCurrentTransition; it simply forces the slot free.
        this.m_CurrentTransition = eTransition.NONE;
        this.m_CircleOrigin = circleTransitionOrigin;
        this.m_DoorTranstionCallback = onDone;
        // Two completions are awaited: the circle reveal and the pony's move end. The callback
        // fires after both, in either order.
        this.m_DoorTransitionCount = 2;

        Vector2 origin = this.m_CircleOrigin.MainCameraToGUICameraWorldSpace();

        CircleTransitionManager.Parameters parameters = new CircleTransitionManager.Parameters
        {
            Origin = origin
        };

        CircleTransitionManager.Instance.ShowScreen(parameters, OnDoorTransitionComplete);

        this.m_Player = character;
        this.m_Player.Stop();

        this.m_Player.OnPonyMoveEnd += OnDoorTransitionComplete;
        this.m_Player.MoveToSpeed(targetPosition, PONY_WALK_SPEED, true);

        // Starts per-frame origin tracking; OnDoorTransitionComplete stops it.
        this.m_CanUpdateCircleTransition = true;
    }

    public void DoorTransitionHideScreen(PlayableCharacterController character, DoorEntityData doorData, Action onDone)
    {
        // Claims the DOOR slot; other hides are refused until a ShowScreen resets it.
        if (!SetCurrentTransition(eTransition.DOOR))
        {
            return;
        }
        
        this.m_CircleOrigin = doorData.CircleTransitionOrigin;
        this.m_DoorTranstionCallback = onDone;

        this.m_Player = character;
        this.m_Player.Stop();

        if (doorData.WalkOffScreenBeforeCircleTransition)
        {
            //  Walk player offscreen, then do circle transition when player is hidden
            this.m_Player.OnPonyMoveEnd += OnDoorHiddenTransitionComplete;
            this.m_Player.MoveToSpeed(doorData.TransitionStartTargetPosition, PONY_WALK_SPEED, true);
        }
        else
        {
            // Heading towards screen, so we animate all movement until slightly off screen.
            //  Then start the circle transtion immediately offscreen, but continue pony movement to end position.
            Vector3 moveToEnd = this.m_Player.transform.position;
            moveToEnd.x = doorData.TransitionEndTargetPosition.x;

            // E.g. player x = 0 and target x = 300 gives 300 > 200, so the curved path is used and
            // the circle starts at its midpoint; at x = 150 the distance is 150, so it is a
            // straight walk.
            if (Mathf.Abs(this.m_Player.transform.position.x - moveToEnd.x) > MIN_DIST_FOR_DOOR_TRANSITION_CURVE)
            {
                //  Player is far enough from target: Complete circle transtion and finish pony movement at the same time
                this.m_Player.OnMidDoorTransition += OnDoorHiddenTransitionComplete;
                this.m_Player.MoveToDoor(this.m_Player.transform.position, moveToEnd, doorData.TransitionStartTargetPosition, PONY_WALK_SPEED);
            }
            else
            {
                //  Player is already close: Just walk to position and start hide
                this.m_Player.MoveToSpeed(doorData.TransitionStartTargetPosition, PONY_WALK_SPEED, true);
                // In this branch the circle starts right away, without waiting for the walk to
                // finish.
                DoorCircleTransition(this.m_CircleOrigin, onDone);
            }
        }
    }

    protected override void Initialize()
    {
        base.Initialize();

        // Survives scene loads, so a hide in one scene can be revealed in the next.
        DontDestroyOnLoad(gameObject);

        GameObject.Instantiate(Resources.Load<GameObject>(SCENE_TRANSITION_MANAGER_PREFAB_PATH), transform.position, transform.rotation, transform);
        // Found after the prefab is instantiated, so it picks up the prefab's camera as this
        // object's first child Camera.
        this.m_ScreenshotCamera = GetComponentInChildren<Camera>();

        GameObject fadeQuad = GameObject.Instantiate(Resources.Load<GameObject>(FADE_QUAD_PATH), this.transform.position, this.transform.rotation, this.transform);
        this.m_FadeToColorQuad = fadeQuad.GetComponent<MeshRenderer>();

        this.m_ScreenWipe = GetComponentInChildren<ScreenWipe>();
        // The wipe is initialized here, so ScreenWipeHide and the WIPE reveal depend on Initialize
        // having run.
        this.m_ScreenWipe.Initialize();
    }

    private bool SetCurrentTransition(eTransition transition)
    {
        if (this.m_CurrentTransition == eTransition.NONE)
        {
            this.m_CurrentTransition = transition;
            return true;
        }
        else
        {
            Debug.LogWarning("Another transition has already started.");
            return false;
        }
    }

    private void OnTransitionDone()
    {
        this.m_IsInTransition = false;
    }

    private void OnDoorTransitionComplete()
    {
        m_DoorTransitionCount--;

        // At zero the counter is reset to -1, so that a stray later event does not fire the
        // callback a second time.
        if (this.m_DoorTransitionCount == 0)
        {
            this.m_DoorTransitionCount = -1;

            this.m_Player.OnPonyMoveEnd -= OnDoorTransitionComplete;

            if (this.m_DoorTranstionCallback != null)
            {
                this.m_CanUpdateCircleTransition = false;
                this.m_DoorTranstionCallback();
            }
        }
    }

    private void OnDoorHiddenTransitionComplete()
    {
        // Both OnPonyMoveEnd and OnMidDoorTransition subscriptions are removed from the player.
        this.m_Player.OnPonyMoveEnd -= OnDoorHiddenTransitionComplete;
        this.m_Player.OnMidDoorTransition -= OnDoorHiddenTransitionComplete;

        DoorCircleTransition(this.m_CircleOrigin, this.m_DoorTranstionCallback);
    }

    private void DoorCircleTransition(Vector3 circleTransitionOrigin, Action onDone)
    {
        Vector2 origin = circleTransitionOrigin.MainCameraToGUICameraWorldSpace();
        CircleTransitionManager.Parameters parameters = new CircleTransitionManager.Parameters
        {
            Origin = origin
        };

        // Tracking stops once the circle has closed, then the caller's onDone runs. It is invoked
        // without a null check, so door hides need a non-null callback.
        CircleTransitionManager.Instance.HideScreen(parameters, () => {
            this.m_CanUpdateCircleTransition = false;
            onDone();
        });

        this.m_DoorTransitionCount++;
        this.m_CanUpdateCircleTransition = true;
    }

    private void OnFadeComplete()
    {
        this.m_IsInTransition = false;
        if(this.m_OnFadeComplete != null)
        {
            this.m_OnFadeComplete();
        }

        // The quad is hidden only when no hide holds the slot. After a fade hide the slot is FADE,
        // so the quad stays on, covering the screen.
        if(this.m_CurrentTransition == eTransition.NONE)
        {
            this.m_FadeToColorQuad.enabled = false;
        }
    }
}
