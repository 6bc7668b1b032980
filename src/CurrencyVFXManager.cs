/*
 * Runs a modal visual sequence for spending coins on a boost, under a persistent singleton that
 * owns a full-screen overlay and one boost sequence instance. Initialize loads both prefabs from
 * Resources, parks the sequence offscreen, sizes the overlay to the GUI camera and hides it at
 * once. PlayBoostSequence turns off touch handling, sets up the sequence and fades the overlay in.
 * The sequence only starts once that fade ends. When the sequence finishes, it is moved offscreen
 * and the overlay fades out, and touch handling is turned back on only after that fade-out
 * completes.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System;
using TouchScript;
using UnityEngine;

/// <summary>
/// Controls Visual Sequences used for spending in game currency(coins) on boosts.
/// </summary>
public class CurrencyVFXManager : SingletonComponent<CurrencyVFXManager>
{
    const string CURRENCY_SEQUENCE_OVERLAY_PREFAB_PATH = "Prefabs/Common/CurrencySequence/Overlay";
    const string CURRENCY_BOOST_SEQUENCE_PREFAB_PATH = "Prefabs/Common/CurrencySequence/BoostSequence";
    const string CURRENCY_COIN_SEQUENCE_PREFAB_PATH = "Prefabs/Common/CurrencySequence/CoinSequence";

    /// <summary>
    /// Idle parking spot for the boost sequence, far to the left so it stays out of view between
    /// plays.
    /// </summary>
    static readonly Vector3 OFFSCREEN_POSITION = new Vector3(-2000f, 0f, 0f);
    readonly Vector3 OVERLAY_POSITION = new Vector3(0f, 0f, -60f);

    /// <summary>
    /// World units added to each overlay dimension so its edges reach past the visible area.
    /// </summary>
    const int SCALE_BUFFER = 10;
    const float OVERLAY_FADE_TIME = 0.5f;
    /// <summary>
    /// Animated fade-in stops at half alpha, while the immediate path uses full alpha.
    /// </summary>
    const float FADE_IN_TARGET = 0.5f;

    [SerializeField]
    [Header("Common")]
    Renderer m_Overlay;

    [SerializeField]
    [Header("Sequences")]
    protected BoostSequence m_BoostPurchaseSequence;

    StoppableCoroutine m_FadeCoroutine;

    /// <summary>
    /// Will do a "Spending Currency" visual sequence of the object moving to the steer target.
    /// Will also block input while sequence is done. Call back is provided to re-enable input.
    /// </summary>
    public void PlayBoostSequence(Transform steerTarget, eBoostType boostType, GameObject boost, Action onDone = null)
    {
        TouchManager.Instance.IsHandlingTouches = false;
        m_BoostPurchaseSequence.transform.localPosition = Vector3.zero;

        // Appends cleanup after the caller's callback; when onDone is null the combined delegate
        // is just OnSequenceComplete, so overlay fade-out and input restore still happen.
        onDone += OnSequenceComplete;
        m_BoostPurchaseSequence.BoostType = boostType;

        // Passing the overlay's z lets the sequence place its steer target relative to the
        // overlay's depth.
        m_BoostPurchaseSequence.InitSquence(steerTarget, m_Overlay.transform.position.z, onDone, boost);
        // StartSequence is the fade callback, so the animation begins only after the overlay
        // reaches its target alpha.
        FadeOverlay(true, m_BoostPurchaseSequence.StartSequence);
    }

    /// <summary>
    /// Initialize overlay.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        DontDestroyOnLoad(this.gameObject);

        GameObject overlayObj = Instantiate(Resources.Load<GameObject>(CURRENCY_SEQUENCE_OVERLAY_PREFAB_PATH), OVERLAY_POSITION,
                                        transform.rotation, transform);

        m_Overlay = overlayObj.GetComponent<Renderer>();

        m_BoostPurchaseSequence = Instantiate(Resources.Load<GameObject>(CURRENCY_BOOST_SEQUENCE_PREFAB_PATH), transform).GetComponent<BoostSequence>();
        m_BoostPurchaseSequence.transform.position = OFFSCREEN_POSITION;

        ResizeOverlayToScreenSize();
        FadeOverlay(false, immediate: true);
    }

    private void OnSequenceComplete()
    {
        m_BoostPurchaseSequence.transform.position = OFFSCREEN_POSITION;
        FadeOverlay(false, OnFadeOutSequenceComplete);
    }

    private void OnFadeOutSequenceComplete()
    {
        TouchManager.Instance.IsHandlingTouches = true;
    }

    private void ResizeOverlayToScreenSize()
    {
        // Orthographic size is half the view height: with size 5 and aspect 16/9, height is 10,
        // width about 17.78, and the scale becomes about 27.78 by 20.
        float worldScreenHeight = CameraManager.Instance.GUICamera.orthographicSize * 2f;
        float worldScreenWidth = CameraManager.Instance.GUICamera.aspect * worldScreenHeight;
        m_Overlay.transform.localScale = new Vector3(worldScreenWidth + SCALE_BUFFER, worldScreenHeight + SCALE_BUFFER, 0f);
    }

    private void FadeOverlay(bool fadein, Action onDoneFade = null, bool immediate = false)
    {
        if (immediate)
        {
            // Sets alpha directly and runs the callback synchronously, skipping any coroutine.
            FadeUtilities.SetRendererAlpha(m_Overlay, fadein ? 1f : 0f);

            if (onDoneFade != null)
            {
                onDoneFade();
            }
            return;
        }

        // Stops a running fade so two coroutines never drive the overlay's alpha at once.
        if (m_FadeCoroutine != null)
        {
            m_FadeCoroutine.Stop();
        }

        m_FadeCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_Overlay, fadein ? FADE_IN_TARGET : 0f,
                                                        OVERLAY_FADE_TIME, onDoneFade));
    }
}
