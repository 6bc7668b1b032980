/*
 * Runs a full-screen circular wipe by animating properties of an instanced overlay material:
 * HideScreen closes the circle over the screen (FADING_IN, then FADED_IN) and ShowScreen opens it
 * (FADING_OUT, then FADED_OUT, overlay deactivated). Each call sizes and places the overlay,
 * records start and end radii, origins, colour and alpha, pushes the start values to the material
 * and sets the state. Update then runs FadeUpdate each frame, easing the values over the fade time
 * and finally firing the one pending callback. Initialize creates the material the rest of the
 * code writes to, so it must run before any transition.
 */
using System;
using System.Collections;
using UnityEngine;

public class CircleTransitionManager : SingletonComponent<CircleTransitionManager>
{
    #region Enums
    /// <summary>
    /// FADED_IN means the overlay covers the screen and FADED_OUT means the screen is visible; only
    /// the two FADING values make Update animate.
    /// </summary>
    public enum eTransitionState
    {
        FADED_IN,
        FADING_IN,
        FADED_OUT,
        FADING_OUT
    }
    #endregion

    #region Parameters

    /// <summary>
    /// Per-call settings for HideScreen and ShowScreen; a fresh instance means radius 0 at origin
    /// (0,0) over 0.75 seconds in black with alpha 1. Both calls overwrite its Color alpha, so a
    /// reused instance carries the overlay's alpha forward.
    /// </summary>
    public class Parameters
    {
        public float Radius = default;
        public float SecondRadius = default;
        public bool FadeToAlpha = false;
        public bool FadeToColor = false;
        /// <summary>
        /// When true, the start radius is read back from the material instead of computed and
        /// origins are not animated, so a new call picks up where the current circle stands.
        /// </summary>
        public bool Continue = false;
        /// <summary>
        /// Null puts the overlay back at the position it had when Initialize ran.
        /// </summary>
        public Vector3? Position = null;
        public bool PlaySecondCircle = false;

        public Vector2 Origin = Vector2.zero;
        public Vector2 SecondOrigin = Vector2.zero;

        public float Alpha = 1.0f;
        public float TotalFadeTime = 0.75f;

        public Color Color = Color.black;
    }

    #endregion

    #region Constants

    public const string TRANSITION_ORIGIN_KEY = "TransitionOrigin";

    private const string TRANSITION_SHADER = "Landano Studios/Circle Transition Android";


    // string names of the shader properties
    private const string RESOLUTION_PROPERTY = "_Resolution";
    private const string ORIGIN_PROPERTY = "_Origin";
    private const string SECOND_ORIGIN_PROPERTY = "_SecondOrigin";
    private const string RADIUS_PROPERTY = "_Radius";
    private const string SECOND_RADIUS_PROPERTY = "_SecondRadius";
    private const string FUZZ_RATIO_PROPERTY = "_FuzzRatio";

    /// <summary>
    /// World units added to both overlay dimensions beyond the camera's view.
    /// </summary>
    private const int SCALE_BUFFER = 10;

    #endregion

    #region MembersAssigned In Inspector

    // overlay for handling the transition. We will look for the material inside this object
    [SerializeField]
    [Header("Overlay")]
    protected GameObject m_Overlay = null;

    /// <summary>
    /// Captured in Initialize from the overlay's position.
    /// </summary>
    private Vector3 m_StartPosition = new Vector3();

    [SerializeField]
    [Header("Transition Audio")]
    protected AudioClip m_TransitionOutOfScene = null;

    [SerializeField]
    protected AudioClip m_TransitionIntoScene = null;

    #endregion

    #region Members
    [SerializeField]
    [Header("Transition Info")]
    protected float m_TotalFadeTime = 0.75f;

    [SerializeField]
    protected Color m_FadeColor = Color.black;

    [SerializeField]
    protected InterpolateValue.EaseType m_FadeInEaseType = InterpolateValue.EaseType.QuadIn;

    [SerializeField]
    protected InterpolateValue.EaseType m_FadeOutEaseType = InterpolateValue.EaseType.QuadOut;

    [SerializeField]
    [Tooltip("The ratio of the radius will be fuzzy along the circles edge.")]
    [Range(0.0f, 1.0f)]
    protected float m_EdgeFuzzRatio = 0.10f;

    /// <summary>
    /// Starts as FADED_OUT, so a first ShowScreen completes at once while a first HideScreen
    /// animates.
    /// </summary>
    private eTransitionState m_State = eTransitionState.FADED_OUT;

    /// <summary>
    /// Per-instance copy of the overlay renderer's material, created in Initialize and destroyed in
    /// OnDestroy; HideScreen and ShowScreen read it without a null check, so Initialize must have
    /// found a renderer.
    /// </summary>
    private Material m_OverlayMaterial = null;

    private Shader m_TransitionShader = null;

    // origin of where the player is fading from. setting this allows supports starting a fade from any screen position
    private Vector2 m_TransitionOrigin = Vector2.zero;

    // We can add another circle
    private Vector2 m_SecondTransitionOrigin = Vector2.zero;
    /// <summary>
    /// Set on every Hide or Show call; when false the second circle copies the first circle's
    /// origin and radii.
    /// </summary>
    private bool m_CanPlaySecondCircle = false;

    // The minimum shader radius value
    private float m_StartRadius = 0.0f;

    // The maximum shader radius value
    private float m_EndRadius = 0.0f;

    // The minimum Second shader radius value
    private float m_SecondStartRadius = 0.0f;

    // The maximum Second shader radius value
    private float m_SecondEndRadius = 0.0f;

    private float m_StartAlpha = 1.0f;

    private float m_EndAlpha = 1.0f;

    private Color m_StartColor = Color.black;

    private bool m_FadeToAlpha = false;

    private bool m_FadeToColor = false;

    /// <summary>
    /// Set per call from Parameters.Continue; when true the ratio updates leave the shader origins
    /// untouched.
    /// </summary>
    private bool m_ContinueTransition = false;

    /// <summary>
    /// Current fade time of the current fade
    /// </summary>
    private float m_CurrentFadeTime = 0.0f;

    /// <summary>
    /// Callback to denote the end of the fade
    /// </summary>
    private System.Action m_OnDone = null;
    #endregion

    #region Properties
    public bool InTransition
    {
        get { return m_State == eTransitionState.FADING_IN || m_State == eTransitionState.FADING_OUT; }
    }

    /// <summary>
    /// Writing State directly changes how Update, HideScreen and ShowScreen behave without touching
    /// the overlay or the material.
    /// </summary>
    public eTransitionState State { get => m_State; set => m_State = value; }

    #endregion

    #region Unity API

    /// <summary>
    /// Nothing animates until Initialize has created the material, and the faded states need no
    /// per-frame work.
    /// </summary>
    void Update()
    {
        if (m_OverlayMaterial != null)
        {
            // update fades
            switch (m_State)
            {
                case eTransitionState.FADING_IN:
                case eTransitionState.FADING_OUT:
                    FadeUpdate();
                    break;
            }
        }
    }

    /// <summary>
    /// The material was made with Instantiate, so it is destroyed together with this component.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // destroy the overlay material to release it's memory
        if (m_OverlayMaterial != null)
        {
            Destroy(m_OverlayMaterial);
            m_OverlayMaterial = null;
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// This hides the screen using the assigned transition values
    /// </summary>
    /// <param name="onDone"> callback when the hiding has reached the full circle </param>
    public void HideScreen(Action onDone = null)
    {
        // With default Parameters the circle shrinks from fully open to radius 0 around origin
        // (0,0) over 0.75 seconds.
        HideScreen(new Parameters(), onDone);
    }


    /// <summary>
    /// This hides the screen using the specified origin
    /// </summary>
    public void HideScreen(Parameters parameters, Action onDone = null)
    {
        m_Overlay.gameObject.SetActive(true);

        // Any callback still pending from an earlier call is replaced here and never runs.
        m_OnDone = onDone;

        m_CanPlaySecondCircle = parameters.PlaySecondCircle;

        // screen is already hidden, don't have to do anything
        if (m_State == eTransitionState.FADED_IN && !m_CanPlaySecondCircle)
        {
            // The screen is already covered, so the callback runs at once and no animation or
            // sound plays; a requested second circle still forces the animation path.
            OnScreenHidden();
        }
        else
        {
            ScaleOverlayToScreenSize();

            if (!parameters.Position.HasValue)
            {
                m_Overlay.transform.position = m_StartPosition;
            }
            else
            {
                m_Overlay.transform.position = parameters.Position.Value;
            }

            m_CurrentFadeTime = 0.0f;
            // The inspector fade time is replaced by the Parameters value on every call.
            m_TotalFadeTime = parameters.TotalFadeTime;
            m_ContinueTransition = parameters.Continue;

            m_TransitionOrigin = parameters.Origin;
            // A fresh hide starts from the radius reaching the farthest screen corner, so the
            // circle begins fully open; CalculateFadedOutRadius reads m_TransitionOrigin, which is
            // why the origin is assigned first.
            m_StartRadius = m_ContinueTransition ? GetShaderRadius() : CalculateFadedOutRadius();
            m_EndRadius = parameters.Radius;

            if (m_CanPlaySecondCircle)
            {
                m_SecondTransitionOrigin = parameters.SecondOrigin;
                // When continuing, the second circle grows from 0 rather than from its current
                // shader value.
                m_SecondStartRadius = m_ContinueTransition ? 0.0f : CalculateFadedOutRadius();
                m_SecondEndRadius = parameters.SecondRadius;
            }
            else
            {
                // Without a second circle it mirrors the first, so both shader circles move
                // together.
                m_SecondTransitionOrigin = m_TransitionOrigin;
                m_SecondStartRadius = m_StartRadius;
                m_SecondEndRadius = m_EndRadius;
            }

            // Colour and alpha are animated separately, so the target colour takes the material's
            // current alpha; this writes into the caller's Parameters object.
            parameters.Color.a = m_OverlayMaterial.color.a;
            m_FadeToColor = parameters.FadeToColor;
            // With FadeToColor the fade starts from the material's current colour; otherwise the
            // overlay jumps straight to the target colour.
            m_StartColor = m_FadeToColor ? m_OverlayMaterial.color : parameters.Color;
            m_FadeColor = parameters.Color;

            // SetTransitionShader applies m_StartColor and both start radii, so it must follow the
            // assignments above; SetTransitionValues then writes origins, resolution, radii and
            // edge fuzz.
            SetTransitionShader();

            SetTransitionValues();

            m_FadeToAlpha = parameters.FadeToAlpha;
            m_StartAlpha = m_FadeToAlpha ? m_OverlayMaterial.color.a : parameters.Alpha;
            m_EndAlpha = parameters.Alpha;

            // Without FadeToAlpha the start and end alpha are equal, so this sets the final alpha
            // at once.
            SetOverlayTransparency(m_StartAlpha);

            AudioManager.Instance.PlayUISFX(m_TransitionOutOfScene, true);

            // we can start the transition now
            m_State = eTransitionState.FADING_IN;
        }
    }


    /// <summary>
    /// Hides the screen instantly
    /// </summary>
    public void HideScreenImmediate()
    {
        m_Overlay.gameObject.SetActive(true);
        OnScreenHidden();
    }

    /// <summary>
    /// This shows the screen using the assigned transition values
    /// </summary>
    /// <param name="onDone">callback when the showing has reached the end of the circle </param>
    public void ShowScreen(Action onDone = null)
    {
        ShowScreen(new Parameters(), onDone);
    }


    /// <summary>
    /// This shows the screen using the specified origin
    /// </summary>
    public void ShowScreen(Parameters parameters, Action onDone = null)
    {
        m_OnDone = onDone;
        m_CanPlaySecondCircle = parameters.PlaySecondCircle;

        // screen is already showing, don't have to do anything
        if (m_State == eTransitionState.FADED_OUT)
        {
            // Unlike HideScreen, a requested second circle does not force an animation: the
            // callback fires, the overlay is deactivated and the asset unload starts.
            OnScreenShown();
        }
        else
        {
            ScaleOverlayToScreenSize();

            if (!parameters.Position.HasValue)
            {
                m_Overlay.transform.position = m_StartPosition;
            }
            else
            {
                m_Overlay.transform.position = parameters.Position.Value;
            }

            m_CurrentFadeTime = 0.0f;
            m_TotalFadeTime = parameters.TotalFadeTime;
            m_ContinueTransition = parameters.Continue;

            m_TransitionOrigin = parameters.Origin;
            // Opening runs from the given radius (0 by default, a closed circle) out to the radius
            // that reaches the farthest corner.
            m_StartRadius = parameters.Continue ? GetShaderRadius() : parameters.Radius;
            m_EndRadius = CalculateFadedOutRadius();

            if (m_CanPlaySecondCircle)
            {
                m_SecondTransitionOrigin = parameters.SecondOrigin;
                m_SecondStartRadius = parameters.Continue ? GetShaderSecondRadius() : parameters.SecondRadius;
                m_SecondEndRadius = CalculateFadedOutRadius();
            }
            else
            {
                m_SecondTransitionOrigin = m_TransitionOrigin;
                m_SecondStartRadius = m_StartRadius;
                m_SecondEndRadius = m_EndRadius;
            }

            parameters.Color.a = m_OverlayMaterial.color.a;
            m_FadeToColor = parameters.FadeToColor;
            m_StartColor = m_FadeToColor ? m_OverlayMaterial.color : parameters.Color;
            // When continuing, the target colour is the material's colour as it stands before
            // SetTransitionShader overwrites it with m_StartColor.
            m_FadeColor = m_ContinueTransition ? m_OverlayMaterial.color : parameters.Color;

            SetTransitionShader();

            SetTransitionValues();

            m_FadeToAlpha = parameters.FadeToAlpha;
            m_StartAlpha = m_FadeToAlpha ? m_OverlayMaterial.color.a : parameters.Alpha;
            m_EndAlpha = m_ContinueTransition ? m_OverlayMaterial.color.a : parameters.Alpha;

            // set the transparency of the overlay
            SetOverlayTransparency(parameters.Alpha);

            if (!AudioManager.IsInstanceNull)
            {
                AudioManager.Instance.PlayUISFX(m_TransitionIntoScene, true);
            }
            // we can start the transition now
            m_State = eTransitionState.FADING_OUT;
        }
    }

    /// <summary>
    /// Shows the screen instantly
    /// </summary>
    public void ShowScreenImmediate()
    {
        // Fires whatever callback an earlier Hide or Show call left pending, deactivates the
        // overlay and starts the asset unload.
        OnScreenShown();
    }

    /// <summary>
    /// Sets the start color manually
    /// Must call this after HideScreen or ShowScreen
    /// </summary>
    public void SetStartColor(Color color)
    {
        // HideScreen and ShowScreen assign m_StartColor and the material colour themselves, so
        // calling this before them has no lasting effect; the material's alpha is kept.
        m_StartColor = color;
        SetOverlayColor(m_StartColor);
    }

    /// <summary>
    /// Both origins take origin unless updateSecondOrigin is true; during a non-continuing fade the
    /// next frame rescales these stored origins, so the change shows from then on.
    /// </summary>
    public void UpdateOrigin(
        Vector2 origin, 
        Vector2 secondOrigin = default, 
        bool updateSecondOrigin = false )
    {
        m_TransitionOrigin = m_SecondTransitionOrigin = origin;
        if (updateSecondOrigin)
        {
            m_SecondTransitionOrigin = secondOrigin;
        }


        UpdateShaderOrigin(m_TransitionOrigin);
        UpdateShaderSecondOrigin(m_SecondTransitionOrigin);
    }

    /// <summary>
    /// Sets up the transition for the screen. Once this is called, the current fade in progress will be finished.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        // we're not childed in a prefab, so don't destroy on load
        if (transform.parent == null)
        {
            // Only a root object can be kept across scene loads; a parented one lives and dies
            // with its parent.
            DontDestroyOnLoad(this.gameObject);
        }

        if (m_Overlay != null)
        {
            m_TransitionShader = Shader.Find(TRANSITION_SHADER);

            // get the renderer from this game object
            Renderer tempRenderer = m_Overlay.GetComponentInChildren<Renderer>();
            if (tempRenderer != null)
            {
                // A copy is made and put back on the renderer so shader and property changes
                // affect only this overlay, not every user of the shared material asset.
                m_OverlayMaterial = Instantiate(tempRenderer.sharedMaterial);
                tempRenderer.sharedMaterial = m_OverlayMaterial;

                SetTransitionShader();
            }

            m_StartPosition = m_Overlay.transform.position;
        }

        // The overlay stays inactive until the first HideScreen; ShowScreen does not reactivate
        // it.
        m_Overlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates the fade for the screen transition
    /// </summary>
    private void FadeUpdate()
    {
        // update the fade
        if (m_CurrentFadeTime < m_TotalFadeTime)
        {
            // The first frame, at time 0, skips the ratios so the start values written by
            // HideScreen or ShowScreen show for one frame.
            if (m_CurrentFadeTime > 0.0f)
            {
                // set changes to transition shader
                UpdateRatios();
            }

            // step through the fade timer
            m_CurrentFadeTime = Mathf.Min(m_CurrentFadeTime + Time.deltaTime, m_TotalFadeTime);
        }
        else
        {
            // apply the final values before finishing the fade
            if (m_CurrentFadeTime > 0.0f)
            {
                // The time was clamped to the total, so this final pass applies the exact end
                // values; with a fade time of 0 the first Update lands here at time 0 and finishes
                // without applying any.
                UpdateRatios();
            }

            // we're done with the fade, reset everything
            OnFadeDone();
        }
    }

    /// <summary>
    /// Cleanup the fader when it's done
    /// </summary>
    private void OnFadeDone()
    {
        switch (m_State)
        {
            case eTransitionState.FADING_IN:
                OnScreenHidden();
                break;

            case eTransitionState.FADING_OUT:
                OnScreenShown();
                break;
        }
    }

    private void OnScreenHidden()
    {
        // The overlay is left active so it keeps covering the screen.
        m_State = eTransitionState.FADED_IN;

        if (m_OnDone != null)
        {
            // The field is cleared before the call so a callback that starts another HideScreen or
            // ShowScreen keeps its newly assigned callback.
            Action temp = m_OnDone;
            m_OnDone = null;

            temp();
        }
    }

    private void OnScreenShown()
    {
        m_Overlay.gameObject.SetActive(false);

        m_State = eTransitionState.FADED_OUT;

        if (m_OnDone != null)
        {
            Action temp = m_OnDone;
            m_OnDone = null;

            temp();
        }

        // The unload starts only after the callback has run.
        StartCoroutine(UnloadUnused());
    }

    private void UpdateRatios()
    {
        switch (m_State)
        {
            case eTransitionState.FADING_IN:
                UpdateFadeInRatios();
                break;

            case eTransitionState.FADING_OUT:
                UpdateFadeOutRatios();
                break;
        }
    }

    /// <summary>
    /// Updates the ratios for a FADING_IN transition
    /// </summary>
    private void UpdateFadeInRatios()
    {
        // The eased factor drives every lerp below: factor 0 gives the start values and factor 1
        // the end values, so a radius going from 12.4 to 0 is 6.2 at factor 0.5.
        float radiusPercentage = InterpolateValue.GetValue(m_FadeInEaseType,
            m_CurrentFadeTime / m_TotalFadeTime, 1.0f, 0.0f);

        // With a second circle, the first is held at its end radius and only the second animates.
        if (m_CanPlaySecondCircle)
        {
            UpdateShaderRadius(m_EndRadius);
            UpdateShaderSecondRadius(Mathf.Lerp(m_SecondStartRadius, m_SecondEndRadius, radiusPercentage));
        }
        else
        {
            UpdateShaderRadius(Mathf.Lerp(m_StartRadius, m_EndRadius, radiusPercentage));
            UpdateShaderSecondRadius(Mathf.Lerp(m_SecondStartRadius, m_SecondEndRadius, radiusPercentage));
        }

        // A fresh fade scales the origins by the factor, so at factor 0 the circle is centred on
        // (0,0) and at 1 on the stored origin.
        if (!m_ContinueTransition)
        {
            UpdateShaderOrigin(m_TransitionOrigin * radiusPercentage);
            UpdateShaderSecondOrigin(m_SecondTransitionOrigin * radiusPercentage);
        }

        if (m_FadeToColor)
        {
            SetOverlayColor(Color.Lerp(m_StartColor, m_FadeColor, radiusPercentage));
        }

        if (m_FadeToAlpha)
        {
            SetOverlayTransparency(Mathf.Lerp(m_StartAlpha, m_EndAlpha, radiusPercentage));
        }
    }

    /// <summary>
    /// Updates the ratios for a FADING_OUT transition
    /// </summary>
    private void UpdateFadeOutRatios()
    {
        float radiusPercentage = InterpolateValue.GetValue(m_FadeOutEaseType,
             m_CurrentFadeTime / m_TotalFadeTime, 1.0f, 0.0f);
        UpdateShaderRadius(Mathf.Lerp(m_StartRadius, m_EndRadius, radiusPercentage));
        UpdateShaderSecondRadius(Mathf.Lerp(m_SecondStartRadius, m_SecondEndRadius, radiusPercentage));

        // Opening moves the origins the other way, from the stored origin at factor 0 toward (0,0)
        // at factor 1.
        if (!m_ContinueTransition)
        {
            UpdateShaderOrigin(m_TransitionOrigin * (1.0f - radiusPercentage));
            UpdateShaderSecondOrigin(m_SecondTransitionOrigin * (1.0f - radiusPercentage));
        }

        if (m_FadeToColor)
        {
            SetOverlayColor(Color.Lerp(m_StartColor, m_FadeColor, radiusPercentage));
        }

        if (m_FadeToAlpha)
        {
            SetOverlayTransparency(Mathf.Lerp(m_StartAlpha, m_EndAlpha, radiusPercentage));
        }
    }

    /// <summary>
    /// Writes the whole start state to the material; each property is skipped when the current
    /// shader lacks it.
    /// </summary>
    private void SetTransitionValues()
    {
        UpdateShaderOrigin(m_TransitionOrigin);
        UpdateShaderSecondOrigin(m_SecondTransitionOrigin);

        // our overlay is scaled to match the screen space exactly, so resolution is the overlay local scale
        if (m_OverlayMaterial.HasProperty(RESOLUTION_PROPERTY))
        {
            // Depends on ScaleOverlayToScreenSize having run first, since the overlay's scale is
            // taken as the resolution.
            m_OverlayMaterial.SetVector(RESOLUTION_PROPERTY, m_Overlay.transform.localScale);
        }

        if (m_OverlayMaterial.HasProperty(RADIUS_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(RADIUS_PROPERTY, m_StartRadius);
        }

        if (m_OverlayMaterial.HasProperty(SECOND_RADIUS_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(SECOND_RADIUS_PROPERTY, m_SecondStartRadius);
        }

        if (m_OverlayMaterial.HasProperty(FUZZ_RATIO_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(FUZZ_RATIO_PROPERTY, m_EdgeFuzzRatio);
        }
    }

    /// <summary>
    /// Calculates the max shader radius based on how far out the screen corners are from the fade origin
    /// </summary>
    private float CalculateFadedOutRadius()
    {
        // Treats the GUI camera's view as centred on (0,0) and returns the distance from the
        // origin to the corner in the opposite quadrant, which is the farthest corner. Example:
        // orthographic size 5 and aspect 16/9 give half sizes 8.89 by 5; origin (2, 1) selects
        // corner (-8.89, -5) and returns about 12.43, while origin (0, 0) returns about 10.20.
        float verticalSize = CameraManager.Instance.GUICamera.orthographicSize * 2;
        float horizontalSize = CameraManager.Instance.GUICamera.aspect * verticalSize;

        float screenX = horizontalSize / 2;
        float screenY = verticalSize / 2;

        screenX = m_TransitionOrigin.x >= 0 ? -screenX : screenX;
        screenY = m_TransitionOrigin.y >= 0 ? -screenY : screenY;

        float distance = Vector2.Distance(new Vector2(screenX, screenY), m_TransitionOrigin);
        return distance;
    }

    /// <summary>
    /// Like the other shader setters, this writes nothing when the current shader lacks the
    /// property.
    /// </summary>
    private void UpdateShaderOrigin(Vector2 origin)
    {
        if (m_OverlayMaterial.HasProperty(ORIGIN_PROPERTY))
        {
            m_OverlayMaterial.SetVector(ORIGIN_PROPERTY, origin);
        }
    }

    private void UpdateShaderSecondOrigin(Vector2 origin)
    {
        if (m_OverlayMaterial.HasProperty(SECOND_ORIGIN_PROPERTY))
        {
            m_OverlayMaterial.SetVector(SECOND_ORIGIN_PROPERTY, origin);
        }
    }

    private void UpdateShaderRadius(float radius)
    {
        if (m_OverlayMaterial != null && m_OverlayMaterial.HasProperty(RADIUS_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(RADIUS_PROPERTY, radius);
        }
    }

    private void UpdateShaderSecondRadius(float radius)
    {
        if (m_OverlayMaterial != null && m_OverlayMaterial.HasProperty(SECOND_RADIUS_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(SECOND_RADIUS_PROPERTY, radius);
        }
    }

    /// <summary>
    /// Returns 0 when there is no material or no such property, so a continued fade then starts
    /// from a closed circle.
    /// </summary>
    private float GetShaderRadius()
    {
        if (m_OverlayMaterial != null && m_OverlayMaterial.HasProperty(RADIUS_PROPERTY))
        {
            return m_OverlayMaterial.GetFloat(RADIUS_PROPERTY);
        }

        return 0.0f;
    }

    private float GetShaderSecondRadius()
    {
        if (m_OverlayMaterial != null && m_OverlayMaterial.HasProperty(SECOND_RADIUS_PROPERTY))
        {
            return m_OverlayMaterial.GetFloat(SECOND_RADIUS_PROPERTY);
        }

        return 0.0f;
    }

    /// <summary>
    /// Also resets the material colour to m_StartColor, which is why HideScreen and ShowScreen
    /// assign it first; in Initialize this applies the default black and radius 0.
    /// </summary>
    private void SetTransitionShader()
    {
        if (m_OverlayMaterial != null)
        {
            m_OverlayMaterial.shader = m_TransitionShader;
            m_OverlayMaterial.color = m_StartColor;

            UpdateShaderRadius(m_StartRadius);
            UpdateShaderSecondRadius(m_SecondStartRadius);
        }
    }

    /// <summary>
    /// Example: orthographic size 5 and aspect 16/9 give a view of 17.78 by 10, so the scale
    /// becomes (27.78, 20, 0).
    /// </summary>
    private void ScaleOverlayToScreenSize()
    {
        float orthographicSize = CameraManager.Instance.GUICamera.orthographicSize * 2;
        float screenWidth = CameraManager.Instance.GUICamera.aspect * orthographicSize;
        m_Overlay.transform.localScale = new Vector3(screenWidth + SCALE_BUFFER, orthographicSize + SCALE_BUFFER, 0);
    }

    /// <summary>
    /// Changes only alpha and keeps the colour; SetOverlayColor below does the reverse.
    /// </summary>
    private void SetOverlayTransparency(float alpha)
    {
        Color color = m_OverlayMaterial.color;
        color.a = alpha;
        m_OverlayMaterial.color = color;
    }

    private void SetOverlayColor(Color color)
    {
        color.a = m_OverlayMaterial.color.a;
        m_OverlayMaterial.color = color;
    }

    // we move this call to a coroutine so that the unload happens AFTER the fade completes
    IEnumerator UnloadUnused()
    {
        // GC.Collect runs only once the unload operation has finished.
        AsyncOperation op = Resources.UnloadUnusedAssets();
        yield return op;

        GC.Collect();
    }

    #endregion
}
