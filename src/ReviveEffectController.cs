/*
 * Drives a pony's fatigue look and the revive sequence that ends it, while subclasses supply the
 * purchase button through the virtual hooks. Initialize binds a PocketPonyProgression, and Refresh
 * then picks a state. While the pony is fatigued, its renderers are captured into an overlay
 * texture and the VFX are shown. Once fatigue ends, HideEffect plays the revive timeline and sound
 * and resets fatigue, then OnReviveDone restores the renderers and fires OnReviveComplete. Update
 * polls the progression each frame unless paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.CyteTec;
using TelraTia.Extensions;
using TelraTia.Purchasing;
using TelraTia.Utilities;
using UnityEngine;
using UnityEngine.Purchasing;


public class ReviveEffectController : MonoBehaviour
{
    //-------------------------------------------------------------------------
    // VARIABLES
    //-------------------------------------------------------------------------

    [Header("VFX")]
    [SerializeField]
    private GameObject m_VFXRoot;

    [SerializeField]
    [Space]
    private Transform m_DizzyRoot;
    [SerializeField]
    private ParticleSystem m_DizzyParticles;

    [SerializeField]
    private Camera m_OverlayCamera;
    [SerializeField]
    private Renderer m_OverlayRenderer;
    /// <summary>
    /// Filled by reference in TakeScreenshot from ShowEffect; released only through
    /// CleanRenderTexture, from OnReviveDone or OnDestroy.
    /// </summary>
    private RenderTexture m_RenderTexture;

    [SerializeField]
    [Header("Revive Sequence")]
    private TimelineAnimationStarter m_TimelineStarter;
    /// <summary>
    /// When true, Refresh on a non-fatigued pony only hides the button instead of starting a
    /// revive; Refresh clears it whenever it sees fatigue.
    /// </summary>
    private bool m_IsPlayingReviveAnimation;

    [SerializeField]
    private Transform m_ScaleAnchor;

    /// <summary>
    /// Stopped and nulled on disable, destroy or rebinding; PlayReviveSFX also nulls it once the
    /// sound has played.
    /// </summary>
    private StoppableCoroutine m_ReviveSFXTrigger;
    
    private const string SFX_PATH = "MLPPP_BS_Revive";

    
    // Public Variables:

    public bool IsFatigued => null != m_Progression && m_Progression.IsFatigued;
    public bool IsAnimating => null != m_TimelineStarter && m_TimelineStarter.IsPlaying;
    /// <summary>
    /// True once FatigueTimeLeft is zero or negative; false while no progression is bound.
    /// </summary>
    public bool IsReviveCooldownEnabled => null != m_Progression && m_Progression.FatigueTimeLeft <= TimeSpan.Zero;

    protected Action<ePocketPonyId> m_OnReviveComplete;


    // Serialized Variables:

    [Header("Revive")]
    [SerializeField]
    private bool m_IsHandlingPauseManager = true;
    

    // Private Variables:

    private List<Renderer> m_RenderersToAffect = new List<Renderer>();
    /// <summary>
    /// Static, so setting IsPaused halts Update for every instance at once.
    /// </summary>
    private static bool m_IsPaused = false;

    private BouncyScale m_ButtonRoot;
    


    // Protected Variables:

    protected PocketPonyProgression m_Progression;
    /// <summary>
    /// Set by subclasses in InitializeActiveButton. HideEffect plays the revive timeline only while
    /// it is true, and OnReviveDone clears it so a finished revive does not replay.
    /// </summary>
    protected bool m_IsInitialized;


    //-------------------------------------------------------------------------
    // PUBLIC METHODS
    //-------------------------------------------------------------------------

    public Action<ePocketPonyId> OnReviveComplete
    {
        get { return m_OnReviveComplete; }
        set { m_OnReviveComplete = value; }
    }

    static public bool IsPaused
    {
        get { return m_IsPaused; }
        set { m_IsPaused = value; }
    }



#region monobehaviour
    
    protected virtual void OnDestroy()
    {
        CleanRenderTexture();

        if (null != m_ReviveSFXTrigger)
        {
            m_ReviveSFXTrigger.Stop();
            m_ReviveSFXTrigger = null;
        }
    }
    
    /// <summary>
    /// Also runs when Refresh sets enabled to false, just before HideEffect starts the revive, so
    /// the timeline and sound are stopped first and then started afresh.
    /// </summary>
    private void OnDisable()
    {
        if (null != m_TimelineStarter)
        {
            m_TimelineStarter.ForceStop();
        }

        if (null != m_ReviveSFXTrigger)
        {
            m_ReviveSFXTrigger.Stop();
            m_ReviveSFXTrigger = null;
        }
    }
    

    void Update()
    {
        // && binds before ||, so the PauseManager is consulted only when m_IsHandlingPauseManager
        // is set; a missing progression or the static pause flag always skips OnUpdate.
        if (m_IsHandlingPauseManager && PauseManager.Instance.IsPaused ||
            null == m_Progression ||
            m_IsPaused)
        {
            return;
        }

        OnUpdate();
    }

#endregion 



    //-------------------------------------------------------------------------
    // PUBLIC METHODS
    //-------------------------------------------------------------------------

    public virtual void Initialize(PocketPonyProgression progression)
    {
        if (null != m_TimelineStarter)
        {
            m_TimelineStarter.PrewarmEvents();
        }

        // Rebinding the same pony only re-evaluates its state, keeping the current button and any
        // revive in progress.
        if (null != m_Progression &&
            m_Progression.PonyId == progression.PonyId)
        {
            Refresh();

            return;
        }

        ResetInitialization();

        if (null != m_ReviveSFXTrigger)
        {
            m_ReviveSFXTrigger.Stop();
            m_ReviveSFXTrigger = null;
        }

        if (null != m_TimelineStarter)
        {
            m_TimelineStarter.ForceStop();
        }

        // The callback is detached while HideEffect runs: with m_IsInitialized just cleared,
        // HideEffect can reach OnReviveDone, which would otherwise invoke it for the previous pony
        // or with no progression.
        Action<ePocketPonyId> onReviveComplete = m_OnReviveComplete;
        m_OnReviveComplete = null;
        HideEffect();
        m_OnReviveComplete = onReviveComplete;

        m_Progression = progression;
        // A pony bound while not fatigued is marked as mid-revive, so Refresh hides the button
        // rather than playing a revive that was never needed.
        m_IsPlayingReviveAnimation = !IsFatigued;

        if (null == m_ButtonRoot)
        {
            m_ButtonRoot = GetComponentInChildren<BouncyScale>(true);
        }

        if (null != m_ButtonRoot)
        {
            m_ButtonRoot.gameObject.SetActive(true);
            m_ButtonRoot.Initialize(false);
            m_ButtonRoot.StopBounce(false);
        }

        InitializeActiveButton();
    }

    /// <summary>
    /// Stores the caller's list itself, so later changes to it are seen by ShowEffect and
    /// OnReviveDone.
    /// </summary>
    public void Initialize(PocketPonyProgression progression, List<Renderer> renderersToAffect)
    {
        m_RenderersToAffect = renderersToAffect;

        Initialize(progression);
    }

    /// <summary>
    /// Fatigued shows the effect and enables the component so Update keeps polling. Not fatigued
    /// with no revive flagged hides the effect, which starts the revive. Otherwise only the button
    /// is hidden.
    /// </summary>
    public void Refresh()
    {
        if (IsFatigued)
        {
            enabled = true;
            m_IsPlayingReviveAnimation = false;

            ShowEffect();
        }
        else if (!m_IsPlayingReviveAnimation)
        {
            // Disabling stops Update, so OnUpdate cannot call Refresh again while the revive
            // plays.
            enabled = false;

            HideEffect();
        }
        else
        {
            Hide();
        }
    }

    public virtual void Show()
    {
        if (null != m_ButtonRoot)
        {
            // On first show, or while the root is inactive, the root is activated and
            // OnBounceInDone is handed to StartBounce; otherwise the hook runs at once.
            if (!m_IsInitialized ||
                !m_ButtonRoot.gameObject.activeSelf)
            {
                m_ButtonRoot.gameObject.SetActive(true);
                m_ButtonRoot.StartBounce(OnBounceInDone);

                return;
            }
        }
        
        OnBounceInDone();
    }

    public virtual void Hide()
    {
        if (null != m_ButtonRoot &&
            m_ButtonRoot.gameObject.activeSelf)
        {
            m_ButtonRoot.gameObject.SetActive(false);
        }
    }



    //-------------------------------------------------------------------------
    // PRIVATE METHODS
    //-------------------------------------------------------------------------

    #region virtual_methods
    
    protected virtual void ResetInitialization()
    {
        m_IsInitialized = false;
    }

    protected virtual void InitializeActiveButton() { }

    protected virtual void OnUpdate()
    {
        // This is where the end of fatigue is noticed; Refresh then takes the pony into the
        // revive.
        if (!m_Progression.IsFatigued)
        {
            Refresh();
        }
    }

    protected virtual void OnBounceInDone() { }

    #endregion



    private void ShowEffect()
    {
        Show();

        // Without an overlay camera or any renderers to capture, this falls back to hiding the
        // overlay, VFX and particles.
        if (null != m_OverlayCamera &&
            m_RenderersToAffect.Count > 0)
        {
            for (int i = 0; i < m_RenderersToAffect.Count; i++)
            {
                m_RenderersToAffect[i].enabled = true;
            }

            m_OverlayRenderer.enabled = true;
            PocketPonies.Utilities.CameraUtilities.TakeScreenshot(m_OverlayCamera,
                                                                  m_RenderersToAffect,
                                                                  m_OverlayRenderer,
                                                                  ref m_RenderTexture);

            // The real renderers are hidden after the capture, so only their overlay image is
            // drawn until OnReviveDone enables them again.
            for (int i = 0; i < m_RenderersToAffect.Count; i++)
            {
                m_RenderersToAffect[i].enabled = false;
            }

            // Only z is taken from the first renderer; the overlay keeps its x and y.
            Vector3 position = m_OverlayRenderer.transform.position;
            position.z = m_RenderersToAffect[0].transform.position.z;
            m_OverlayRenderer.transform.position = position;

            if (null != m_ScaleAnchor)
            {
                m_ScaleAnchor.transform.position = m_OverlayRenderer.transform.position;

                m_OverlayRenderer.transform.localPosition = Vector3.zero;
            }

            if (null != m_VFXRoot)
            {
                m_VFXRoot.SetActive(true);
            }

            if (null != m_DizzyRoot)
            {
                position = m_OverlayRenderer.transform.position;
                // The dizzy root is placed at the overlay's x, at the top of the first renderer's
                // bounds, plus DIZZY_OFFSET. With a bounds max y of 50 and the overlay at (3, 0,
                // 20), it goes to (3, 60, 19).
                position.y = m_RenderersToAffect[0].bounds.max.y;
                position += DIZZY_OFFSET;

                m_DizzyRoot.position = position;

                if (null != m_DizzyParticles)
                {
                    m_DizzyParticles.Play();
                }
            }
        }
        else
        {
            if (null != m_OverlayRenderer)
            {
                m_OverlayRenderer.enabled = false;
            }

            if (null != m_VFXRoot)
            {
                m_VFXRoot.SetActive(false);
            }

            if (null != m_DizzyParticles)
            {
                m_DizzyParticles.Stop();
            }
        }
    }

    private void HideEffect()
    {
        Hide();

        // Returning here leaves the call to OnReviveDone to the running timeline.
        if (null != m_TimelineStarter &&
            m_TimelineStarter.IsPlaying)
        {
            // Don't hide if we're still playing our Revive animation.
            return;
        }

        if (null != m_TimelineStarter &&
            m_IsInitialized)
        {
            m_IsPlayingReviveAnimation = true;

            m_ReviveSFXTrigger = this.StartStoppableCoroutine(PlayReviveSFX(), true);
            // Fatigue is reset before the timeline starts, so IsFatigued is already false while
            // the revive plays.
            m_Progression.ResetFatigue();
            m_TimelineStarter.Play(OnReviveDone);
        }
        else
        {
            OnReviveDone();
        }
    }

    private IEnumerator PlayReviveSFX()
    {
        // Polls once per frame, so the sound waits until the PauseManager resumes.
        while (PauseManager.Instance.IsPaused)
        {
            yield return null;
        }

        AudioManager.Instance.PlaySFX(SFX_PATH);

        m_ReviveSFXTrigger = null;
    }

    private void SetRenderersEnabled(Renderer[] textRenderers, bool isEnabled)
    {
        if (null != textRenderers)
        {
            foreach (var renderer in textRenderers)
            {
                renderer.enabled = isEnabled;
            }
        }
    }

    /// <summary>
    /// Undoes ShowEffect: the VFX and overlay are turned off, the real renderers come back on, and
    /// the capture is released. The callback gets the pony's ID and is then cleared, so it fires
    /// once per assignment.
    /// </summary>
    private void OnReviveDone()
    {
        if (null != m_VFXRoot)
        {
            m_VFXRoot.SetActive(false);
        }

        if (null != m_OverlayRenderer)
        {
            m_OverlayRenderer.enabled = false;
        }

        for (int i = 0; i < m_RenderersToAffect.Count; i++)
        {
            m_RenderersToAffect[i].enabled = true;
        }

        CleanRenderTexture();

        if (null != m_OnReviveComplete)
        {
            m_OnReviveComplete(m_Progression.PonyId);

            m_OnReviveComplete = null;
        }

        m_IsInitialized = false;
    }

    private void CleanRenderTexture()
    {
        // Release frees the texture's hardware resources; nulling the field keeps a later call
        // from releasing it twice.
        if (null != m_RenderTexture)
        {
            m_RenderTexture.Release();
            m_RenderTexture = null;
        }
    }



    //-------------------------------------------------------------------------
    // CONSTANTS
    //-------------------------------------------------------------------------

    private static readonly Vector3 DIZZY_OFFSET = new Vector3(0.0f, 10.0f, -1.0f);
}
