/*
 * Drives the animated presentation of an upsell banner in a one-time or a limited-time variant.
 * Initialize resolves the pack name, feeds it to the store pack and controller, fills the amount
 * texts and runs the variant setup, which lays out titles, frames and packs and then starts the
 * intro. The intro is a callback chain: the two pack bounces start per-side white-out timers, the
 * right bounce also starts the button bounces, and the purchase bounce leads to the title shine,
 * then the god rays and pack shine. Update ticks the timers each frame and, for the limited-time
 * variant, refreshes the countdown and reports when it runs out.
 */
using TelraTia.Random;
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;
using PocketPonies.Utilities;

public class BannerUpsellVisuals : MonoBehaviour
{
    /// <summary>
    /// Selects the layout, title, frame sprite, pack placement and whether the countdown runs; its
    /// name string is also the default pack name.
    /// </summary>
    public enum eBannerType
    {
        ONE_TIME_OFFER,
        LIMITED_TIME_OFFER
    }

    // Constants
    private const string ONE_TIME_OFFER_TITLE_LOC   = "ONE_TIME_OFFER_TITLE";
    private const string LIMITED_TIME_OFFER_TITLE_LOC = "UPSELL_POWER_UP_TITLE";
    private const string ONE_TIME_OFFER_PACK_FRAME = "Upsell_BitsGems_GoldPlus";
    private const string LIMITED_TIME_OFFER_PACK_FRAME = "Upsell_BitsGems_Plus";

    /// <summary>
    /// Shader put on the pack fade-in sprites; its _LerpRatio property is written both by the
    /// white-out timers and by the light pulses.
    /// </summary>
    private const string WHITE_OUT_SHADER_NAME = "Pocket Ponies/Pony VFX";
    private const string WHITE_OUT_SHADER_PROPERTY = "_LerpRatio";

    private const string DESATURATE_SHADER_NAME = "Pocket Ponies/Desaturation";
    private const string DESATURATE_SHADER_RATIO_PROPERTY = "_DesaturationColorRatio";
    private const string DESATURATE_SHADER_COLOR_PROPERTY = "_DesaturationColor";

    /// <summary>
    /// God rays and glow fade over this same duration, each toward its own target.
    /// </summary>
    private const float GOD_RAY_FADE_TIME = 0.75f;
    private const float GOD_RAY_FADE_TARGET = 0.59f;
    private const float GLOW_FADE_TARGET = 0.76f;
    /// <summary>
    /// Multiplies the packs' current scale in the one-time layout, so a pack at scale 1 ends at
    /// 0.95 and a second setup would give 0.9025.
    /// </summary>
    private const float ONE_TIME_OFFER_TIME_PACK_SCALE_RATIO = 0.95f;
    /// <summary>
    /// Local x nudge for the limited-time layout: the left pack gains 15 and the right pack loses
    /// 15.
    /// </summary>
    private const float LIMITED_TIME_PACK_OFFSET = 15f;

    /// <summary>
    /// Peak value of the pulse and also the timer ratio at which the pulse turns from rising to
    /// falling.
    /// </summary>
    private const float TARGET_LIGHT_PULSE_RATIO = 0.5f;
    private const float LIGHT_PULSE_TIME = 0.5f;


    // SerializedFields
    [SerializeField]
    [Header("Background Color")]
    private GameObject m_BackgroundAnchor;
    [SerializeField]
    private Color m_OneTimeOfferBorderColor;
    [SerializeField]
    private Color m_LimitedTimeOfferBorderColor;

    [SerializeField]
    [Header("Text")]
    private LocalizedText m_OneTimeTitle;
    [SerializeField]
    private LocalizedText m_LimitedTimeOfferTitle;

    [SerializeField]
    private GameObject m_OneTimeTitleAnchor;
    [SerializeField]
    private GameObject m_TimedTitleAnchor;
    [SerializeField]
    private GameObject m_OneTimeSubtitleAnchor;
    [SerializeField]
    private GameObject m_TimedSubtitleAnchor;

    [SerializeField]
    private BoundedText m_Timer;
    [SerializeField]
    private Transform m_TimedTimerAnchor;
    [SerializeField]
    private Transform m_OneTimeFreeTextAnchor;
    [SerializeField]
    private Transform m_LimitedTimeFreeTextAnchor;
    [SerializeField]
    private GameObject m_RemoveForceAdsText;

    [SerializeField]
    [Header("Packs")]
    private AlriLix m_PlusButton;
    [SerializeField]
    private AlriLix m_LeftFrame;
    [SerializeField]
    private AlriLix m_RightFrame;
    [SerializeField]
    private LocalizedText m_GemsAmount;
    [SerializeField]
    private LocalizedText m_BitsAmount;

    [SerializeField]
    private Transform m_LeftPackAnchor;
    [SerializeField]
    private Transform m_RightPackAnchor;
    [SerializeField]
    private Transform m_LeftPack;
    [SerializeField]
    private Transform m_RightPack;

    [SerializeField]
    private Transform m_PurchaseButtonAnchor;
    [SerializeField]
    private GameObject m_PurchaseButton;
    [SerializeField]
    private Transform m_NoThanksButtonAnchor;
    [SerializeField]
    private GameObject m_NoThanksButton;
    [SerializeField]
    private LocalizedText m_NoThanksButtonText;


    [SerializeField]
    private PocketPoniesStorePackController m_PackController;
    [SerializeField]
    private BitsAndGemsStorePack m_StorePack;


    [SerializeField]
    [Header("Intro Sequence")]
    private BouncyScale m_LeftPackBounce;
    [SerializeField]
    private BouncyScale m_RightPackBounce;
    [SerializeField]
    private BouncyScale m_PurchaseButtonBounce;
    [SerializeField]
    private BouncyScale m_NoThanksButtonBounce;
    [SerializeField]
    private BouncyScale m_DiscountTagBounce;

    [SerializeField]
    private Renderer m_GodRays;
    [SerializeField]
    private Renderer m_Glow;

    [SerializeField]
    private ShineScreenshot m_OneTimeIntroShine;
    [SerializeField]
    private ShineScreenshot m_LimitedTimeIntroShine;

    [SerializeField]
    private List<Renderer> m_LeftPackFadeInSprites;
    [SerializeField]
    private List<Renderer> m_RightPackFadeInSprites;

    [SerializeField]
    private Shine m_PackShine;

    [SerializeField]
    [Header("Discount Desaturation")]
    private Renderer m_DiscountFakeButton;
    [SerializeField]
    private Color m_DesaturationColor;
    [SerializeField]
    private float m_DesaturationRatio;

    /// <summary>
    /// Holds the first enum value until Initialize runs, so Update skips the countdown before then.
    /// </summary>
    private eBannerType m_BannerType;
    private string m_PackName;

    /// <summary>
    /// Set to one of the two serialized shines by the variant setup; ShineTitle and onShineDone use
    /// it, so a setup must have run first.
    /// </summary>
    private ShineScreenshot m_IntroShine;

    /// <summary>
    /// Created when each pack's bounce calls back; null until then, which Update checks.
    /// </summary>
    private Timer m_LeftWhiteTimer;
    private Timer m_RightWhiteTimer;

    /// <summary>
    /// Created only by the two context-menu pulse methods in this class.
    /// </summary>
    private Timer m_LeftLightPulseTimer;
    private Timer m_RightLightPulseTimer;

    /// <summary>
    /// Dropped in Initialize for a limited-time offer with a non-positive duration, so
    /// UpdateCooldown never fires it.
    /// </summary>
    private Action m_OnTimerDone;

    public void Update()
    {
        if (m_BannerType == eBannerType.LIMITED_TIME_OFFER)
        {
            UpdateCooldown();
        }

        // Ticked before the pulse timers, whose values this method writes to the same shader
        // property afterward.
        if (m_LeftWhiteTimer != null)
        {
            m_LeftWhiteTimer.Update();
        }

        if (m_RightWhiteTimer != null)
        {
            m_RightWhiteTimer.Update();
        }

        if (m_LeftLightPulseTimer != null)
        {
            m_LeftLightPulseTimer.Update();
            // Pulse values are applied only while the timer is started; UpdatePulsePacklight also
            // stops at IsDone, leaving the last value written.
            if ( m_LeftLightPulseTimer.IsStarted )
            {
                UpdatePulsePacklight(m_LeftPackFadeInSprites, m_LeftLightPulseTimer, TARGET_LIGHT_PULSE_RATIO);
            }
        }

        if (m_RightLightPulseTimer != null)
        {
            m_RightLightPulseTimer.Update();
            if (m_RightLightPulseTimer.IsStarted)
            {
                UpdatePulsePacklight(m_RightPackFadeInSprites, m_RightLightPulseTimer, TARGET_LIGHT_PULSE_RATIO);
            }
        }
    }

    /// <summary>
    /// Order matters: the banner type and pack name are set before SetupAmountTexts, which reads
    /// both, and the shader swap on the fade-in sprites comes after the variant setup has already
    /// started the intro bounces.
    /// </summary>
    public void Initialize( eBannerType bannerType, Action onTimerDone )
    {
        // May be null; every limited-time branch below checks it, falling back to the variant name
        // and currency-manager amounts.
        LimitedTimeOfferData limitedTimeOfferData = Singleton<LimitedTimeOfferManager>.Instance.GetCurrentLimitedTimeOffer();

        m_BannerType = bannerType;
        // A one-time offer gets the pack name ONE_TIME_OFFER; a limited-time offer with data gets
        // the data's bundle id instead.
        m_PackName = m_BannerType.ToString();
        m_PackController.PackName = m_BannerType.ToString();
        if (bannerType == eBannerType.LIMITED_TIME_OFFER && limitedTimeOfferData != null) 
        {
            m_PackName = limitedTimeOfferData.BundleID;
            m_PackController.PackName = m_PackName;
        }

        // The store pack takes the controller's name so both refer to the same pack before
        // InitializePack.
        m_StorePack.PackName = m_PackController.PackName;
        m_PackController.InitializePack(m_StorePack.PackName);

        // God rays and glow start at zero alpha so the later fade begins from invisible.
        ResetRendererAlpha(m_GodRays);
        ResetRendererAlpha(m_Glow);

        SetupAmountTexts();
        m_OnTimerDone = onTimerDone;

        // A non-positive duration means no countdown: the timer anchor is hidden and the done
        // callback dropped, although the limited-time setup still starts the banner timer.
        if ( m_BannerType == eBannerType.LIMITED_TIME_OFFER && limitedTimeOfferData != null && limitedTimeOfferData.Duration <= 0 )
        {
            m_TimedTimerAnchor.gameObject.SetActive(false);
            m_OnTimerDone = null;
        }

        switch( bannerType )
        {
            case eBannerType.ONE_TIME_OFFER: SetupOneTimeOffer(); break;
            case eBannerType.LIMITED_TIME_OFFER: SetupLimitedTimeOffer(); break;
        }

        if ( StoreUtilities.IsPaidUser() && m_RemoveForceAdsText != null )
        {
            m_RemoveForceAdsText.SetActive(false);
        }

        // Both sides start at shader value 1, the same value UpdateWhiteOutRatio writes at timer
        // ratio 0.
        SwapToWhiteOutShader(m_LeftPackFadeInSprites);
        SwapToWhiteOutShader(m_RightPackFadeInSprites);
    }

    #region Setup
    private void SetupOneTimeOffer()
    {
        m_OneTimeTitleAnchor.SetActive(true);
        m_TimedTitleAnchor.SetActive(false);
        SetupMultiShadowText(m_OneTimeTitle, ONE_TIME_OFFER_TITLE_LOC, true, m_OneTimeOfferBorderColor);
        m_IntroShine = m_OneTimeIntroShine;

        m_OneTimeSubtitleAnchor.SetActive(true);
        m_TimedSubtitleAnchor.SetActive(false);
        m_TimedTimerAnchor.gameObject.SetActive(false);

        m_OneTimeFreeTextAnchor.gameObject.SetActive(true);
        m_LimitedTimeFreeTextAnchor.gameObject.SetActive(false);

        m_PlusButton.SwitchSprite(ONE_TIME_OFFER_PACK_FRAME);

        m_LeftFrame.gameObject.SetActive(true);
        m_RightFrame.gameObject.SetActive(true);

        // Parenting first and then zeroing local position snaps each pack onto its anchor.
        m_LeftPack.parent = m_LeftPackAnchor;
        m_RightPack.parent = m_RightPackAnchor;
        m_LeftPack.localPosition = Vector3.zero;
        m_RightPack.localPosition = Vector3.zero;

        m_LeftPack.localScale = m_LeftPack.localScale * ONE_TIME_OFFER_TIME_PACK_SCALE_RATIO;
        m_RightPack.localScale = m_RightPack.localScale * ONE_TIME_OFFER_TIME_PACK_SCALE_RATIO;

        StartIntroSequence();
    }

    private void SetupLimitedTimeOffer()
    {
        m_OneTimeTitleAnchor.SetActive(false);
        m_TimedTitleAnchor.SetActive(true);
        SetupMultiShadowText(m_LimitedTimeOfferTitle, LIMITED_TIME_OFFER_TITLE_LOC, true, m_LimitedTimeOfferBorderColor);
        m_IntroShine = m_LimitedTimeIntroShine;

        m_OneTimeSubtitleAnchor.SetActive(false);
        m_TimedSubtitleAnchor.SetActive(true);
        m_Timer.gameObject.SetActive(true);
        m_Timer.DefaultCharacterSize = 20;
        // Starts the shared countdown that UpdateCooldown reads back through BannerTimeLeft.
        Singleton<UpsellUtilities>.Instance.StartBannerTimer();

        m_OneTimeFreeTextAnchor.gameObject.SetActive(false);
        m_LimitedTimeFreeTextAnchor.gameObject.SetActive(true);

        m_PlusButton.SwitchSprite(LIMITED_TIME_OFFER_PACK_FRAME);

        m_LeftFrame.gameObject.SetActive(false);
        m_RightFrame.gameObject.SetActive(false);

        // The nudge is applied in the packs' current local space before reparenting; Unity's
        // parent setter keeps world position, so the offset carries over under the anchors.
        Vector3 localPos = m_LeftPack.localPosition;
        localPos.x += LIMITED_TIME_PACK_OFFSET;
        m_LeftPack.localPosition = localPos;
        localPos = m_RightPack.localPosition;
        localPos.x -= LIMITED_TIME_PACK_OFFSET;
        m_RightPack.localPosition = localPos;

        m_LeftPack.parent = m_LeftPackAnchor;
        m_RightPack.parent = m_RightPackAnchor;

        StartIntroSequence();
    }

    /// <summary>
    /// Sets both default text and key, then reads back CurrentText to rebuild the outline, which
    /// must sit on the same object. Without overrideColor the outline keeps its current text color.
    /// </summary>
    private void SetupMultiShadowText(LocalizedText textMesh, string locKey, bool overrideColor = false, Color textColor = default(Color))
    {
        textMesh.m_DefaultText = locKey;
        textMesh.SetKey(locKey);

        // Calculate text outline offset to properly center the text
        MultiShadowTextOutline outline = textMesh.gameObject.GetComponent<MultiShadowTextOutline>();
        if (overrideColor)
        {
            outline.m_TextColor = textColor;
        }
        outline.UpdateText(textMesh.CurrentText);
    }

    /// <summary>
    /// Limited-time offers with data take bit and gem counts from the offer; otherwise both are
    /// looked up by pack name, so m_PackName must already be set. The numbers go through the same
    /// key path as titles, so 500 becomes both key and default text "500".
    /// </summary>
    private void SetupAmountTexts()
    {
        int bitAmount;
        int gemAmount;

        LimitedTimeOfferData limitedTimeOfferData = Singleton<LimitedTimeOfferManager>.Instance.GetCurrentLimitedTimeOffer();
        if (m_BannerType == eBannerType.LIMITED_TIME_OFFER && limitedTimeOfferData != null)
        {
            bitAmount = limitedTimeOfferData.BitAmount;
            gemAmount = limitedTimeOfferData.GemAmount;
        }
        else
        {
            bitAmount = Singleton<PocketPonyCurrencyManager>.Instance.GetCurrencyAmount(m_PackName, typeof(BitCurrency));
            gemAmount = Singleton<PocketPonyCurrencyManager>.Instance.GetCurrencyAmount(m_PackName, typeof(GemCurrency));
        }
        
        SetupMultiShadowText(m_BitsAmount, bitAmount.ToString());
        SetupMultiShadowText(m_GemsAmount, gemAmount.ToString());
    }

    // Update Cooldown Timer
    private void UpdateCooldown()
    {
        // Nothing changes unless the shared utility says the countdown should update now.
        if (Singleton<UpsellUtilities>.Instance.ShouldUpdateBannerCooldown())
        {
            // Once time is negative the display is clamped to zero and the callback runs; it is
            // not cleared here, so it runs again on each later check that passes while time stays
            // negative.
            if (Singleton<UpsellUtilities>.Instance.BannerTimeLeft < TimeSpan.Zero)
            {
                m_Timer.UpdateText(TimeUtilities.GetTimerString(TimeSpan.Zero));
                if (m_OnTimerDone != null)
                {
                    m_OnTimerDone();
                }
            }
            else
            {
                m_Timer.UpdateText(TimeUtilities.GetTimerString(Singleton<UpsellUtilities>.Instance.BannerTimeLeft));
            }
        }
    }
    #endregion


    #region Intro Sequence
    /// <summary>
    /// Buttons start at zero scale at their anchor origins, and every bounce is reset before the
    /// two pack bounces are started.
    /// </summary>
    private void StartIntroSequence()
    {
        // Reset Button Properties
        m_PurchaseButton.transform.localScale       = Vector3.zero;
        m_PurchaseButton.transform.parent           = m_PurchaseButtonAnchor;
        m_PurchaseButton.transform.localPosition    = Vector3.zero;
        m_NoThanksButtonText.RefreshText();
        m_NoThanksButton.transform.localScale       = Vector3.zero;
        m_NoThanksButton.transform.parent           = m_NoThanksButtonAnchor;
        m_NoThanksButton.transform.localPosition    = Vector3.zero;

        // Reset Bounce components
        m_LeftPackBounce.Initialize(false);
        m_RightPackBounce.Initialize(false);
        m_PurchaseButtonBounce.Initialize(false);
        m_NoThanksButtonBounce.Initialize(false);
        m_DiscountTagBounce.Initialize(false);

        // Start first sequence (left pack) that will also start white out for left pickup
        m_LeftPackBounce.StartBounce(null, StartLeftWhiteOutTimer);
        // Start second sequence (right pack) that will start the buttons, the fake button desaturation and the white out for the right pack
        m_RightPackBounce.StartBounce(PurchaseButtonBounce, StartRightWhiteOutTimer);
    }

    /// <summary>
    /// Chained from the right pack's bounce; starts the purchase, discount tag and no-thanks
    /// bounces and desaturates the fake discount button. Only the purchase bounce carries a
    /// follow-up, the title shine.
    /// </summary>
    private void PurchaseButtonBounce()
    {
        // Start third sequence adds shine for the title
        m_PurchaseButtonBounce.StartBounce(ShineTitle);
        // Desaturate the Fake Button for the discount
        DesaturateDiscountButton();
        // Reset discount tag position
        m_DiscountTagBounce.transform.localPosition = Vector3.zero;
        // Start fourth sequence added to the discount button
        m_DiscountTagBounce.StartBounce();
        // Start fifth sequence added to the no thanks button
        m_NoThanksButtonBounce.StartBounce();
    }

    /// <summary>
    /// Uses whichever variant shine the setup chose; its completion runs onShineDone.
    /// </summary>
    private void ShineTitle()
    {
        m_IntroShine.StartShine(0f, onShineDone);
    }

    /// <summary>
    /// Last intro step: god rays and glow fade in, the pack shine starts, and the title shine is
    /// cleaned up.
    /// </summary>
    private void onShineDone()
    {
        FadeInGodRays();
        m_PackShine.StartShine(0f);
        m_IntroShine.Clean();
    }

    /// <summary>
    /// Both fades run for 0.75 seconds, toward 0.59 for god rays and 0.76 for glow, as stoppable
    /// coroutines on this component.
    /// </summary>
    private void FadeInGodRays()
    {
        this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_GodRays, GOD_RAY_FADE_TARGET, GOD_RAY_FADE_TIME));
        this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_Glow, GLOW_FADE_TARGET, GOD_RAY_FADE_TIME));
    }

    /// <summary>
    /// Reading material gives the renderer its own material instance in Unity, so only this
    /// renderer's alpha changes.
    /// </summary>
    private void ResetRendererAlpha(Renderer rend)
    {
        Color rendColor = rend.material.color;
        rendColor.a = 0f;
        rend.material.color = rendColor;
    }

    // Editor
    [ContextMenu("Pulse Left")]
    public void PulseLeftPackLight()
    {
        // A fresh timer on each call restarts the pulse from zero even if one is running.
        m_LeftLightPulseTimer = new Timer(LIGHT_PULSE_TIME, false);
        m_LeftLightPulseTimer.Start();
    }

    // Editor
    [ContextMenu("Pulse Right")]
    public void PulseRightPackLight()
    {
        m_RightLightPulseTimer = new Timer(LIGHT_PULSE_TIME, false);
        m_RightLightPulseTimer.Start();
    }

    /// <summary>
    /// Traces a triangle over the timer, rising linearly to targetRatio at the midpoint and back to
    /// zero. With target 0.5, ratio 0.25 gives 0.25, ratio 0.5 gives the peak 0.5, ratio 0.75 gives
    /// 0.25 and ratio 1 gives 0. The midpoint test uses the constant, not the targetRatio argument.
    /// </summary>
    private void UpdatePulsePacklight(List<Renderer> renderers, Timer pulseTimer, float targetRatio)
    {
        if (pulseTimer == null || pulseTimer.IsDone) return;
        foreach ( Renderer renderer in renderers )
        {
            float shaderValue = 0f;

            // Should be easing to full value, but linear is OK in this instance.
            if ( pulseTimer.Ratio <= TARGET_LIGHT_PULSE_RATIO )
            {
                // Ratio is 0 to 0.5, we want 0 -> 0.5 -> 0, values go from 0 to 1 on the shader
                shaderValue = (pulseTimer.Ratio * 2) * targetRatio;
            }
            else
            {
                // Ratio is 0.5 to 1 now, so max value will be extracted, we want 0 -> 0.5 -> 0, values go from 0 to 1 on the shader
                shaderValue = (1 - pulseTimer.Ratio) * 2 * targetRatio;
            }

            renderer.material.SetFloat(WHITE_OUT_SHADER_PROPERTY, shaderValue);
        }
    }

    /// <summary>
    /// Gives each renderer the white-out shader, looked up by name, and sets the property to 1.
    /// </summary>
    private void SwapToWhiteOutShader( List<Renderer> renderers )
    {
        foreach (Renderer renderer in renderers)
        {
            renderer.material.shader = Shader.Find(WHITE_OUT_SHADER_NAME);
            renderer.material.SetFloat(WHITE_OUT_SHADER_PROPERTY, 1f);
        }
    }

    /// <summary>
    /// Called on each timer update; hands the timer's progress over to be inverted.
    /// </summary>
    private void UpdateWhiteOutRatioOnLeft()
    {
        UpdateWhiteOutRatio(m_LeftPackFadeInSprites, m_LeftWhiteTimer.Ratio);
    }

    private void UpdateWhiteOutRatioOnRight()
    {
        UpdateWhiteOutRatio(m_RightPackFadeInSprites, m_RightWhiteTimer.Ratio);
    }

    /// <summary>
    /// On completion forces ratio 1, which inversion turns into 0, so the sprites end exactly at 0
    /// whatever ratio the last update reported.
    /// </summary>
    private void OnWhiteOutDoneOnLeft()
    {
        UpdateWhiteOutRatio(m_LeftPackFadeInSprites, 1f);
    }

    private void OnWhiteOutDoneOnRight()
    {
        UpdateWhiteOutRatio(m_RightPackFadeInSprites, 1f);
    }

    /// <summary>
    /// Maps timer progress to shader value as 1 minus ratio: 0 gives 1, 0.25 gives 0.75, 1 gives 0.
    /// The absolute value keeps the result non-negative if the ratio passes 1, so 1.2 gives 0.2.
    /// </summary>
    private void UpdateWhiteOutRatio( List<Renderer> renderers, float ratio)
    {
        // Ratio needs to be inverted. It starts at 1 and goes to 0.
        ratio = Mathf.Abs(1 - ratio);

        foreach (Renderer renderer in renderers)
        {
            renderer.material.SetFloat(WHITE_OUT_SHADER_PROPERTY, ratio);
        }
    }

    /// <summary>
    /// The white-out lasts as long as the left pack's bounce total time, with the timer's update
    /// and done callbacks feeding UpdateWhiteOutRatio; Update must keep ticking it.
    /// </summary>
    private void StartLeftWhiteOutTimer()
    {
        m_LeftWhiteTimer = new Timer(m_LeftPackBounce.TotalTime, false);
        m_LeftWhiteTimer.m_OnUpdate = UpdateWhiteOutRatioOnLeft;
        m_LeftWhiteTimer.m_OnDone   = OnWhiteOutDoneOnLeft;
        m_LeftWhiteTimer.Start();
    }

    /// <summary>
    /// Mirrors the left side using the right pack's bounce time and callbacks.
    /// </summary>
    private void StartRightWhiteOutTimer()
    {
        m_RightWhiteTimer = new Timer(m_RightPackBounce.TotalTime, false);
        m_RightWhiteTimer.m_OnUpdate = UpdateWhiteOutRatioOnRight;
        m_RightWhiteTimer.m_OnDone = OnWhiteOutDoneOnRight;
        m_RightWhiteTimer.Start();
    }

    /// <summary>
    /// Swaps the fake discount button to the desaturation shader with the serialized color and
    /// ratio; the button is optional.
    /// </summary>
    private void DesaturateDiscountButton()
    {
        if (m_DiscountFakeButton != null)
        {
            m_DiscountFakeButton.material.shader = Shader.Find(DESATURATE_SHADER_NAME);
            m_DiscountFakeButton.material.SetColor(DESATURATE_SHADER_COLOR_PROPERTY, m_DesaturationColor);
            m_DiscountFakeButton.material.SetFloat(DESATURATE_SHADER_RATIO_PROPERTY, m_DesaturationRatio);
        }
    }
    #endregion
}
