/*
 * Drives the diorama title's visuals: its line blur, its colors, glow, particles and shine when
 * the diorama is completed, the double XP banner's bounce in and out, and the reveal effects for
 * an upsell pony. The completed look is tracked only by whether the shine's game object is active.
 * UpdateDioramaTitle lets SetupTitleForBanner read that flag before changing it, so transitions
 * run once per change of state. Start picks the iPad or iPhone layout, which chooses the banner
 * bounces and, on iPad only, the title anchor and collider shifts. PlayUpsellVFX sets the reward
 * that ResetUpsellPony later clears.
 */
using TelraTia.Extensions;
using PocketPonies.UI;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaddlebagVFXController : MonoBehaviour
{
    [Serializable]
    private struct sBannerBounces
    {
        public TransformBounce BounceIn;
        public TransformBounce BounceOut;
    }

    private const int SINGLE_LINE_TITLE_BLUR = 2;
    private const int MULTILINE_TITLE_BLUR = 1;
    private const float COMPLETED_DIROAMA_TITLE_BOUNDS_X_OFFSET = 64f;
    private const float COMPLETED_DIORAMA_TITLE_X_OFFSET = 42.6f;
    private const float COMPLETED_DIORAMA_IPHONE_Y_OFFSET = 12f;
    private const float UPSELL_PONY_SHINE_START_DELAY = 0.5f;
    private const int UPSELL_PULSE_CYCLES = 2;
    private const float UPSELL_DELAY_BETWEEN_CYCLES = 2f;
    private readonly Color32[] STANDARD_DIORAMA_TITLE_COLORS = new Color32[]
    {
        new Color32(247, 101, 167, 255),
        new Color32(156, 39, 108, 255)
    };
    private readonly Color32[] COMPLETED_DIORAMA_TITLE_COLORS = new Color32[]
    {
        new Color32(229, 179, 4, 255),
        new Color32(166, 113, 0, 255)
    };
    /// <summary>
    /// Diorama names listed here get multiline title settings; all others get the single line blur.
    /// </summary>
    private readonly List<string> MULTILINE_DIORAMAS = new List<string>();

    [SerializeField, Header("Diorama Title")]
    private MultiShadowTextOutline m_DioramaTitle = null;
    [SerializeField]
    private GameObject m_CompletedDioramaTitleGlow = null;
    [SerializeField]
    private ParticleSystem m_CompletedDioramaTitleParticles = null;
    [SerializeField]
    private MaskedShineEffect m_CompletedDioramaTitleShine = null;
    [SerializeField, Header("Double XP")]
    private Transform m_DioramaTitleAnchor = null;
    [SerializeField]
    private BoxCollider m_DioramaTitleBoxCollider = null;
    [SerializeField]
    private Transform m_DoubleXPBanner = null;
    [SerializeField]
    private sBannerBounces m_BannerIpadBounce = default(sBannerBounces);
    [SerializeField]
    private sBannerBounces m_BannerIphoneBounce = default(sBannerBounces);
    [SerializeField, Header("Upsell")]
    private DioramaPonyRevealPool m_DioramaPonyRevealPool = null;

    private DioramaPonyRevealReward m_UpsellPonyReward = null;
    /// <summary>
    /// Set only in Start; stays false, and so selects the iPhone bounces, when no FlowManager
    /// instance exists.
    /// </summary>
    private bool m_IsIpad = false;

    public DioramaPonyRevealReward UpsellPony { get { return m_UpsellPonyReward; } }

    private TransformBounce BannerBounceIn { get { return m_IsIpad ? m_BannerIpadBounce.BounceIn : m_BannerIphoneBounce.BounceIn; } }
    private TransformBounce BannerBounceOut { get { return m_IsIpad ? m_BannerIpadBounce.BounceOut : m_BannerIphoneBounce.BounceOut; } }

    protected void Start()
    {
        if (!FlowManager.IsInstanceNull)
        {
            // Aspect is rounded to two places before the test; for example 0.75 counts as iPad,
            // while 0.5625 does not.
            m_IsIpad = Math.Round(CameraManager.Instance.MainCamera.aspect, 2) >= 0.75;

            if (!m_IsIpad)
            {
                // Only the iPhone bounce in is initialized here; the bounce out is initialized
                // each time it is played.
                m_BannerIphoneBounce.BounceIn.Initialize();
            }
        }
    }

    public void UpdateDioramaTitle(string currentDiorama, bool forceRefresh, bool isPonyReveal = false)
    {
        if (MULTILINE_DIORAMAS.Contains(currentDiorama))
        {
            m_DioramaTitle.m_IsMultiline = true;
            m_DioramaTitle.Blur.blurSize = MULTILINE_TITLE_BLUR;
        }
        else
        {
            m_DioramaTitle.m_IsMultiline = false;
            m_DioramaTitle.Blur.blurSize = SINGLE_LINE_TITLE_BLUR;
        }

        // A pony reveal is always treated as not completed, so it takes the standard look.
        bool completed = isPonyReveal ? false : PocketPonyDataManager.Instance.IsDioramaCompleted((eSaddlebagDiorama)currentDiorama);
        // Must run before the shine is toggled below, since it uses the shine's current active
        // state to know whether the title is already shifted.
        SetupTitleForBanner(completed, forceRefresh);

        m_DioramaTitle.m_DefaultText = currentDiorama;
        m_DioramaTitle.UpdateText(LocalizationManager.Instance.GetLocalizedString("DIORAMA_" + currentDiorama));

        if (!RainbowMode.IsEnabled(RainbowMode.eLocation.DIORAMA) && completed)
        {
            // The shine's active state marks the completed look, so colors, particles, glow and
            // the banner bounce start only on the first completed update.
            if (!m_CompletedDioramaTitleShine.gameObject.activeSelf)
            {
                m_CompletedDioramaTitleShine.gameObject.SetActive(true);
                SetTitleColors(COMPLETED_DIORAMA_TITLE_COLORS);
                m_CompletedDioramaTitleParticles.Play();
                m_CompletedDioramaTitleGlow.SetActive(true);                
                BannerBounceIn.StartBounce(null, null);
            }
            // Runs on every completed update, including ones where the completed look was already
            // on.
            m_CompletedDioramaTitleShine.Initialize(true, false, 1f, false, true);
        }
        else if (m_CompletedDioramaTitleShine.gameObject.activeSelf)
        {
            // Reached when the diorama is not completed, or rainbow mode is on, while the
            // completed look is still showing; it reverts colors and effects and bounces the
            // banner out from its current local position.
            m_CompletedDioramaTitleShine.gameObject.SetActive(false);
            SetTitleColors(STANDARD_DIORAMA_TITLE_COLORS);
            m_CompletedDioramaTitleParticles.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            m_CompletedDioramaTitleGlow.SetActive(false);
            BannerBounceIn.StopBounce(false);
            BannerBounceOut.Initialize(m_DoubleXPBanner.localPosition, true);
            BannerBounceOut.StartBounce(null, null);
        }
    }

    public void PlayUpsellVFX(DioramaPonyRevealReward upsellPony, DisplayPonyDiorama dioramaPony)
    {
        m_UpsellPonyReward = upsellPony;
        // The reward is placed at the diorama pony's world position, then parented under it.
        m_UpsellPonyReward.transform.position = dioramaPony.transform.position;
        m_UpsellPonyReward.transform.parent = dioramaPony.transform;

        // Layers are set to Screenshot only for the TakeScreenshot call and put back to UI
        // straight after, so the capture sees the pony's hierarchy on that layer.
        dioramaPony.PonySprite.transform.parent.gameObject.ChangeLayersRecursively("Screenshot");
        m_UpsellPonyReward.TakeScreenshot(dioramaPony.PonySprite.transform.parent, dioramaPony.XPBar.transform.position.z, CameraUtilities.ePowerOfTwo.HIGHER);
        dioramaPony.PonySprite.transform.parent.gameObject.ChangeLayersRecursively("UI");

        // The original sprite and pedestal are hidden once the capture exists, leaving the reward
        // visible in their spot.
        dioramaPony.PonySprite.MeshRenderer.enabled = false;
        dioramaPony.PonyPesdetal.MeshRenderer.enabled = false;
        dioramaPony.ToggleLockVisual(UpsellUtilities.Instance.DisplayLockedVisual, true);

        Vector3 pos = m_UpsellPonyReward.PonyRenderer.transform.parent.localPosition;
        pos.z = 0f;
        m_UpsellPonyReward.PonyRenderer.transform.parent.localPosition = pos;

        m_UpsellPonyReward.ShineEffect.gameObject.SetActive(true);
        m_UpsellPonyReward.ShineEffect.Initialize(true, false, 0.5f, true, true);

        m_UpsellPonyReward.transform.localPosition = dioramaPony.PonySprite.transform.localPosition;

        pos = m_UpsellPonyReward.GodRays.transform.position;
        // God rays sit 0.1 further along z than the pedestal.
        pos.z = dioramaPony.PonyPesdetal.transform.position.z + 0.1f;
        m_UpsellPonyReward.GodRays.transform.position = pos;
        m_UpsellPonyReward.GodRays.SetActive(true);
    }

    public void ResetUpsellPony()
    {
        // Requires a prior PlayUpsellVFX; with no reward set, this line throws a
        // NullReferenceException.
        m_UpsellPonyReward.ShineEffect.gameObject.SetActive(false);
        m_UpsellPonyReward.GodRays.SetActive(false);
        m_UpsellPonyReward = null;
    }

    private void SetTitleColors(Color32[] colors)
    {
        // Index 0 colors the text and index 1 the first shadow, so each color array needs at least
        // two entries.
        m_DioramaTitle.Text.color = colors[0];
        m_DioramaTitle.ShadowComponents[0].UpdateShadowColor(colors[1]);
    }

    private void SetupTitleForBanner(bool completed, bool forceRefresh)
    {               
        if (!RainbowMode.IsEnabled(RainbowMode.eLocation.DIORAMA) && completed)
        {
            // iPad only: entering the completed look moves the anchor left by 42.6 and narrows the
            // collider by 64, and leaving it reverses both, so a collider 500 wide becomes 436 and
            // then 500 again.
            if (!m_CompletedDioramaTitleShine.gameObject.activeSelf && m_IsIpad)
            {
                // Move the anchor
                Vector3 temp = m_DioramaTitleAnchor.localPosition;
                temp.x -= COMPLETED_DIORAMA_TITLE_X_OFFSET;
                m_DioramaTitleAnchor.localPosition = temp;

                // Update the bounds
                temp = m_DioramaTitleBoxCollider.size;
                temp.x -= COMPLETED_DIROAMA_TITLE_BOUNDS_X_OFFSET;
                m_DioramaTitleBoxCollider.size = temp;

                // A forced refresh is applied only when entering the completed look.
                if (forceRefresh)
                {
                    m_DioramaTitle.ForceRefresh();
                }
            }
        }
        else if (m_CompletedDioramaTitleShine.gameObject.activeSelf && m_IsIpad)
        {
            // Move the anchor
            Vector3 temp = m_DioramaTitleAnchor.localPosition;
            temp.x += COMPLETED_DIORAMA_TITLE_X_OFFSET;
            m_DioramaTitleAnchor.localPosition = temp;

            // Update the bounds
            temp = m_DioramaTitleBoxCollider.size;
            temp.x += COMPLETED_DIROAMA_TITLE_BOUNDS_X_OFFSET;
            m_DioramaTitleBoxCollider.size = temp;
        }
    }
}
