/*
 * Plays the currency reward part of a completed diorama. It scales the configured gem and bit
 * rewards by the diorama's pony count and rolls the top HUD counters back by those amounts. Once
 * the diorama's completed timeline calls back, it shows gems first and then bits through the same
 * chain: fade in and bounce from the chest, bounce out, fade while a short timer hands the amount
 * to the HUD, then wait for the HUD's tally-complete event. The gem tally event starts the bit
 * chain, and the bit tally event marks the state done. Both chains share one renderer list, one
 * fade handle and one timer.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class DioramaCompleteCurrencyState : DioramaCompleteState
{
    #region Constants

    /// <summary>
    /// Config keys read in OnBegin; each value is a per-pony amount that is multiplied by the
    /// diorama's pony count.
    /// </summary>
    public const string COMPLETED_DIORAMA_GEM_KEY = "CompletedDioramaGemsPerPony";
    public const string COMPLETED_DIORAMA_BIT_KEY = "CompletedDioramaBitsPerPony";
    /// <summary>
    /// Fallbacks passed to ConfigurationManager along with the keys above.
    /// </summary>
    public const int COMPLETED_DIORAMA_DEFAULT_GEMS = 2;
    public const int COMPLETED_DIORAMA_DEFAULT_BITS = 40;

    private const string BITS_2_METER_SFX = "MLPPP_Collection_Coins2Meter";
    private const string GEMS_2_METER_SFX = "MLPPP_Collection_Gems2Meter";

    /// <summary>
    /// Delay between the start of a burst fade-out and the hand-off of that currency to the HUD.
    /// </summary>
    private const float CURRENCY_BURST_WAIT_TIME = 0.25f;
    private const float CURRENCY_DISPLAY_FADE_IN_TIME = 0.25f;
    private const float CRYSTAL_CURRENCY_GLOW_TIME = 0.2f;

    #endregion

    #region Public Inspector Fields

    [SerializeField] private ParticleSystem m_Confettis;
    [SerializeField] private List<ParticleSystem> m_Explosions;
    [SerializeField] private AudioClip m_CurrenyBounceInSFX;

    [Header("Gems")]
    [SerializeField] private Renderer m_GemRenderer;
    [SerializeField] private TextOutline m_GemBurstText;
    /// <summary>
    /// Shared by both currencies; StartGemBounceOut and StartBitBounceOut retarget its ItemToScale
    /// before each bounce.
    /// </summary>
    [SerializeField] private BouncyScale m_CurrencyDisplayBouneOut;
    [SerializeField] private TransformBounce m_GemTransformBounce;

    [Header("Bits")]
    [SerializeField] private Renderer m_BitRenderer;
    [SerializeField] private TextOutline m_BitBurstText;
    [SerializeField] private TransformBounce m_BitTransformBounce;

    #endregion

    #region Variables

    private int m_GemsRewarded;
    private int m_BitsRewarded;
    /// <summary>
    /// Renderers of whichever currency is currently shown: the gem renderers from SetupTextRewards
    /// until ShowBitAmount clears the list and refills it with bit renderers.
    /// </summary>
    private List<Renderer> m_CurrencyDisplayRenderers = new List<Renderer>();
    /// <summary>
    /// Single handle shared by every fade; starting a new fade overwrites the handle without
    /// stopping the previous coroutine.
    /// </summary>
    private StoppableCoroutine m_FadeCoroutine;
    /// <summary>
    /// Reused for GiveGems and then GiveBits by reassigning m_OnDone before each Start.
    /// </summary>
    private Timer m_SequenceTimer = new Timer(0, false);

    #endregion

    #region Overriden Methods

    public override void UpdateState()
    {
        base.UpdateState();

        // Advances the sequence timer on each state update so GiveGems and GiveBits fire after the
        // burst wait.
        m_SequenceTimer.Update();
    }

    public override void OnBegin()
    {
        base.OnBegin();

        // For example, the default 2 gems with 3 ponies gives 6 gems, and the default 40 bits with
        // 3 ponies gives 120 bits.
        m_GemsRewarded = ConfigurationManager.Instance.GetIntValue(COMPLETED_DIORAMA_GEM_KEY, COMPLETED_DIORAMA_DEFAULT_GEMS) * m_DioramaCompleteContext.CurrentDiorama.Ponies.Count;
        m_BitsRewarded = ConfigurationManager.Instance.GetIntValue(COMPLETED_DIORAMA_BIT_KEY, COMPLETED_DIORAMA_DEFAULT_BITS) * m_DioramaCompleteContext.CurrentDiorama.Ponies.Count;

        SingletonComponent<TopHUDController>.Instance.Show(inState: false, eState: TopHUDBackButton.eState.Back);
        // Starts the counters at current funds minus the reward, so with 50 gems and 6 rewarded
        // the HUD shows 44 and the tally begun in GiveGems counts the reward into view.
        SingletonComponent<TopHUDController>.Instance.GemUIController.SetCurrencyAmount(GemCurrencyManager.GetFundsAmount() - m_GemsRewarded, false);
        SingletonComponent<TopHUDController>.Instance.BitUIController.SetCurrencyAmount(BitCurrencyManager.GetFundsAmount() - m_BitsRewarded, false);

        // These events drive the second half of each currency's chain; OnEnd removes both
        // subscriptions.
        SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete += OnGemTallyComplete;
        SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete += OnBitTallyComplete;

        SetupTextRewards();

        // Everything after this waits for the timeline callback into StartParticleEffects.
        m_DioramaCompleteContext.CurrentDiorama.PlayCompletedTimeline(StartParticleEffects);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        m_SequenceTimer.Reset();
        m_CurrencyDisplayRenderers.Clear();
        
        SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete -= OnGemTallyComplete;
        SingletonComponent<TopHUDController>.Instance.BitUIController.OnTallyComplete -= OnBitTallyComplete;
    }

    public override string GetNextStateId()
    {
        return (string)eDioramaCompleteStateId.DOUBLE_XP_STATE;
    }

    #endregion

    #region Private Methods

    private void SetupTextRewards()
    {
        // Resets scale left over from a previous bounce.
        m_GemTransformBounce.transform.localScale = Vector3.one;
        m_BitTransformBounce.transform.localScale = Vector3.one;

        //Gems
        m_GemRenderer.transform.parent.gameObject.SetActive(true);
        m_GemRenderer.SetRendererAlpha(alpha: 1, considerColors: false);

        StartCoroutine(m_GemBurstText.FadeOutlineText(textAlphaTarget: 0, textAlphaStart: 1, delayBeforeFade: 0));
        m_GemBurstText.UpdateText("+" + m_GemsRewarded);
        m_GemBurstText.GetComponent<AlignToRenderer>().Realign();

        // Hidden again until ShowGemAmount reactivates it; the text and alignment are set up while
        // it is briefly active.
        m_GemRenderer.transform.parent.gameObject.SetActive(false);

        // Only gem renderers are collected here; the bit renderers are added in ShowBitAmount
        // after the list is cleared.
        m_CurrencyDisplayRenderers.Add(m_GemRenderer);
        m_CurrencyDisplayRenderers.AddRange(m_GemBurstText.GetComponentsInChildren<Renderer>());

        //Bits
        m_BitRenderer.transform.parent.gameObject.SetActive(true);
        m_BitRenderer.SetRendererAlpha(alpha: 1, considerColors: false);

        StartCoroutine(m_BitBurstText.FadeOutlineText(textAlphaTarget: 0, textAlphaStart: 1, delayBeforeFade: 0));
        m_BitBurstText.UpdateText("+" + m_BitsRewarded);
        m_BitBurstText.GetComponent<AlignToRenderer>().Realign();

        m_BitRenderer.transform.parent.gameObject.SetActive(false);
    }

    private void StartParticleEffects()
    {
        m_Confettis.Play();

        foreach(ParticleSystem explosion in m_Explosions)
        {
            explosion.Play();
        }

        ShowGemAmount();
    }

    private void StartGemBounceOut()
    {
        m_CurrencyDisplayBouneOut.ItemToScale = m_GemRenderer.transform.parent.gameObject;
        // FadeOutGemText runs as the completion callback of this bounce.
        m_CurrencyDisplayBouneOut.StartBounce(1.5f, null, FadeOutGemText);
    }

    private void GiveGems()
    {
        SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.DioramaReward, m_GemsRewarded, GEMS_2_METER_SFX, false);
    }

    private void FadeOutGemText()
    {
        // The fade-out uses the bounce-out's TotalTime, so the display fades while it scales away,
        // and the gems are handed over 0.25 s into it.
        m_SequenceTimer.m_OnDone = GiveGems;
        m_SequenceTimer.Start(CURRENCY_BURST_WAIT_TIME);

        m_FadeCoroutine = FadeUtilities.FadeRenderer(m_CurrencyDisplayRenderers, 0, m_CurrencyDisplayBouneOut.TotalTime).StartStoppableCoroutine(this);
    }

    private void ShowGemAmount()
    {
        m_GemRenderer.transform.parent.gameObject.SetActive(true);

        m_CurrencyDisplayRenderers.SetRenderersAlpha(1, false);
        m_FadeCoroutine = FadeUtilities.FadeInRenderer(m_CurrencyDisplayRenderers, CURRENCY_DISPLAY_FADE_IN_TIME).StartStoppableCoroutine(this);

        // The burst starts from the diorama's chest position.
        m_GemTransformBounce.transform.parent.position = m_DioramaCompleteContext.CurrentDiorama.ChestTransform.position;
        m_GemTransformBounce.Initialize();
        m_GemTransformBounce.StartBounce(StartGemBounceOut);

        GlowCrystals();
    }

    private void OnGemTallyComplete()
    {
        // Stopped before ShowBitAmount clears and refills the shared renderer list and starts its
        // own fade.
        if(m_FadeCoroutine != null)
        {
            m_FadeCoroutine.Stop();
            m_FadeCoroutine = null;
        }

        ShowBitAmount();
    }

    private void ShowBitAmount()
    {
        m_BitRenderer.transform.parent.gameObject.SetActive(true);

        // Swaps the shared list from the gem display to the bit display, so later fades act only
        // on bits.
        m_CurrencyDisplayRenderers.Clear();
        m_CurrencyDisplayRenderers.Add(m_BitRenderer);
        m_CurrencyDisplayRenderers.AddRange(m_BitBurstText.GetComponentsInChildren<Renderer>());

        m_CurrencyDisplayRenderers.SetRenderersAlpha(1, false);
        m_FadeCoroutine = FadeUtilities.FadeInRenderer(m_CurrencyDisplayRenderers, CURRENCY_DISPLAY_FADE_IN_TIME).StartStoppableCoroutine(this);

        // Mirrors the gem chain, with StartBitBounceOut as the completion callback of this bounce.
        m_BitTransformBounce.transform.parent.position = m_DioramaCompleteContext.CurrentDiorama.ChestTransform.position;
        m_BitTransformBounce.Initialize();
        m_BitTransformBounce.StartBounce(StartBitBounceOut);

        GlowCrystals();
    }

    private void StartBitBounceOut()
    {
        m_CurrencyDisplayBouneOut.ItemToScale = m_BitRenderer.transform.parent.gameObject;
        m_CurrencyDisplayBouneOut.StartBounce(1.5f, null, FadeOutBitText);
    }

    private void FadeOutBitText()
    {
        // Same timer as the gem chain; reassigning m_OnDone here makes it call GiveBits instead of
        // GiveGems.
        m_SequenceTimer.m_OnDone = GiveBits;
        m_SequenceTimer.Start(CURRENCY_BURST_WAIT_TIME);

        m_FadeCoroutine = FadeUtilities.FadeRenderer(m_CurrencyDisplayRenderers, 0, m_CurrencyDisplayBouneOut.TotalTime).StartStoppableCoroutine(this);
    }

    private void GiveBits()
    {
        SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.DioramaReward, m_BitsRewarded, BITS_2_METER_SFX, false);
    }

    private void OnBitTallyComplete()
    {
        if (m_FadeCoroutine != null)
        {
            m_FadeCoroutine.Stop();
            m_FadeCoroutine = null;
        }

        // Bit tally is the last step, so the base state can now move on to the double XP state.
        m_IsDone = true;
    }

    private void GlowCrystals()
    {
        AudioManager.Instance.PlaySFX(m_CurrenyBounceInSFX);

        // Every crystal bounce in the context is started with the 0.2 s glow time, once per
        // currency shown.
        for (int i = 0; i < m_DioramaCompleteContext.CrystalWhiteOutBounces.Count; i++)
        {
            m_DioramaCompleteContext.CrystalWhiteOutBounces[i].Start(CRYSTAL_CURRENCY_GLOW_TIME, 0);
        }
    }

    #endregion
}
