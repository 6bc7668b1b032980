/*
 * Runs the final diorama-complete step. Screenshot images of the diorama ponies fade in above a
 * dark overlay; these come from the mystery box rewards for revealed ponies and from the pool for
 * the rest. Those images are then returned, the overlay is moved, fainted ponies are revived, and
 * every pony's XP bar fills before the double XP reveal plays on all of them. Counters gate each
 * stage on every pony reaching it. Afterward, the XP bars of ponies that can level up fade out,
 * their level-up buttons bounce in, the overlay fades, and m_IsDone is set; GetNextStateId returns
 * null.
 */
using System;
using System.Collections.Generic;
using TelraTia.Extensions;
using PocketPonies.MysteryBoxes;
using PocketPonies.Utilities;
using UnityEngine;

public class DioramaCompleteDoubleXpState : DioramaCompleteState
{
    #region Constants

    /// <summary>
    /// The diorama pony hierarchy sits on this layer only while its screenshot is taken, then goes
    /// back to UI_LAYER.
    /// </summary>
    private const string SCREENSHOT_LAYER = "Screenshot";
    private const string UI_LAYER = "UI";
    /// <summary>
    /// Tag under which both looping fill sounds play, so StopLoopingSFX can end whichever is
    /// running.
    /// </summary>
    private const string XP_FILL_TAG = "XP_FILL_LOOP";
    /// <summary>
    /// Z given to the dark overlay once the screenshot images are returned.
    /// </summary>
    private const float DARK_OVERLAY_FINAL_Z = -2.5f;

    #endregion

    #region Public Inspector Fields

    [SerializeField] private DioramaPonyRevealPool m_DioramaPonyRevealPool;
    [SerializeField] private Renderer m_DarkOverlay;

    [Header("SFX")]
    [SerializeField] private AudioClip m_XPFillSFX;
    [SerializeField] private AudioClip m_DoubleXPRingFillSFX;
    [SerializeField] private AudioClip m_LevelUpButtonBounceInSFX;
    [SerializeField] private AudioClip m_PonyLvlUpSFX;

    #endregion

    #region Private Fields

    /// <summary>
    /// Handles stopped in OnSequenceComplete; m_FadePoniesCoroutine and m_FadeTMPCoroutine are also
    /// reused for the button and overlay fades.
    /// </summary>
    private StoppableCoroutine m_FadePoniesCoroutine, m_FadeXPBarCoroutine, m_FadeTMPCoroutine;

    /// <summary>
    /// m_NbPoniesComplete counts the XP fill stage, is reset, and then counts the double XP reveal
    /// stage; OnEnd zeroes all three.
    /// </summary>
    private int m_NbPoniesComplete, m_NbFaintedPonies, m_NbRevivedPonies;

    /// <summary>
    /// One entry per diorama pony that got a screenshot image; ponies skipped because the pool was
    /// empty have none.
    /// </summary>
    private List<DioramaPonyRevealReward> m_CurrentPonies = new List<DioramaPonyRevealReward>();
    private List<Renderer> m_LevelRenderers = new List<Renderer>();
    private List<Renderer> m_LevelUpButtonRenderers = new List<Renderer>();
    private List<TMPro.TextMeshPro> m_LevelTMPro = new List<TMPro.TextMeshPro>();
    /// <summary>
    /// Constructed with 1.0 and started without a duration in StartPonyXpWaitTimer.
    /// </summary>
    private Timer m_XpWaitTimer = new Timer(1.0f, false);
    private List<DisplayPonyDiorama> m_DioramaPonies = new List<DisplayPonyDiorama>();

    #endregion

    #region Overriden Methods

    public override void UpdateState()
    {
        base.UpdateState();

        m_XpWaitTimer.Update();
    }

    public override void OnBegin()
    {
        base.OnBegin();

        // Holds the diorama's own list, not a copy.
        m_DioramaPonies = m_DioramaCompleteContext.CurrentDiorama.Ponies;

        // SetupPonyRenderers must fill m_CurrentPonies before MoveOverlayBehindPonies reads it.
        SetupPonyRenderers();
        MoveOverlayBehindPonies();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        m_XpWaitTimer.Reset();

        m_NbPoniesComplete = m_NbFaintedPonies = m_NbRevivedPonies = 0;

        m_LevelRenderers.Clear();
        m_LevelTMPro.Clear();
        m_LevelUpButtonRenderers.Clear();
        m_CurrentPonies.Clear();
    }

    public override string GetNextStateId()
    {
        return null;
    }

    #endregion

    #region Private Methods

    private void MoveOverlayBehindPonies()
    {
        List<Renderer> renderers = new List<Renderer>();

        for (int i = 0; i < m_CurrentPonies.Count; i++)
        {
            renderers.Add(m_CurrentPonies[i].PonyRenderer);
        }

        // Images start at alpha 0 from SetupPonyRenderers and fade to 1 over 0.5 s, then
        // ReturnPonyRenderers runs.
        m_FadePoniesCoroutine = FadeUtilities.FadeRenderer(renderers, 1f, 0.5f, ReturnPonyRenderers).StartStoppableCoroutine(this);
    }

    private void ReturnPonyRenderers()
    {
        // Every image in m_CurrentPonies is passed to the pool, including the ones taken from the
        // mystery box rewards.
        for (int i = 0; i < m_CurrentPonies.Count; i++)
        {
            m_DioramaPonyRevealPool.Return(m_CurrentPonies[i]);
        }

        Vector3 darkOverlayPos = m_DarkOverlay.transform.position;
        darkOverlayPos.z = DARK_OVERLAY_FINAL_Z;
        m_DarkOverlay.transform.position = darkOverlayPos;

        RevivePonies();
    }

    private void RevivePonies()
    {
        for (int i = 0; i < m_DioramaPonies.Count; i++)
        {
            // Removing the handler before adding it keeps a single subscription per revive button.
            if (m_DioramaPonies[i].RequiresRevive)
            {
                m_NbFaintedPonies++;
                m_DioramaPonies[i].ReviveButton.OnReviveComplete -= OnPonyReviveComplete;
                m_DioramaPonies[i].ReviveButton.OnReviveComplete += OnPonyReviveComplete;
                m_DioramaPonies[i].DisableForcedFatigue();
            }
        }

        // With no fainted ponies the XP wait starts at once; otherwise OnPonyReviveComplete starts
        // it on the last revive, for example the second revive when 2 ponies fainted.
        if (m_NbFaintedPonies == 0)
        {
            StartPonyXpWaitTimer();
        }
    }

    private void OnPonyReviveComplete(ePocketPonyId ponyId)
    {
        m_NbRevivedPonies++;

        if (m_NbRevivedPonies == m_NbFaintedPonies)
        {
            StartPonyXpWaitTimer();
        }
    }

    private void StartPonyXpWaitTimer()
    {
        m_XpWaitTimer.m_OnDone = FillXpBars;
        m_XpWaitTimer.Start();
    }

    private void FillXpBars()
    {
        foreach (DisplayPonyDiorama dioramaPony in m_DioramaPonies)
        {
            // Ponies at max level or able to level up skip the animated fill and count as complete
            // straight away; the others reset their bar to their current level and animate toward
            // 0.99.
            if (dioramaPony.IsMaxLevel || dioramaPony.CanLevelUp)
            {
                dioramaPony.RefreshProgression();
                OnXpBarProgressComplete(dioramaPony);
            }
            else
            {
                dioramaPony.XPBar.RefreshInstance(dioramaPony.Level, false);
                dioramaPony.RefreshProgression();
                SetXpBarTargetRatio(dioramaPony);
            }
        }

        // Started after the loop, which is why the loop's synchronous completions can already have
        // switched the tag to the ring-fill sound.
        AudioManager.Instance.PlayLoopingSFX(XP_FILL_TAG, m_XPFillSFX, volume: 1, defaultToNonLoopCategory: true);
    }

    private void OnXpBarProgressComplete(DisplayPonyDiorama pony)
    {
        pony.Refresh();
        pony.XPBar.LevelUpGlow.Play();

        AudioManager.Instance.PlaySFX(m_PonyLvlUpSFX);

        m_NbPoniesComplete++;

        // Once every pony has finished, the counter is reset so OnDoubleXpBarAssetRevealDone can
        // reuse it to count the reveal stage.
        if (m_NbPoniesComplete == m_DioramaPonies.Count)
        {
            AudioManager.Instance.StopLoopingSFX(XP_FILL_TAG);

            m_NbPoniesComplete = 0;

            for (int i = 0; i < m_DioramaPonies.Count; i++)
            {
                m_DioramaPonies[i].XPBar.StartDoubleXPReveal(OnDoubleXpBarAssetRevealDone);
            }

            AudioManager.Instance.PlayLoopingSFX(XP_FILL_TAG, m_DoubleXPRingFillSFX, volume: 1, defaultToNonLoopCategory: true);
        }
    }

    private void SetXpBarTargetRatio(DisplayPonyDiorama pony)
    {
        // Animates from the bar's current ratio to 0.99; the lambda captures this pony so its own
        // completion is counted.
        pony.XPBar.SetTargetRatio(0.99f, pony.XPBar.CurrentRatio, () => OnXpBarProgressComplete(pony));
    }

    private void OnDoubleXpBarAssetRevealDone()
    {
        m_NbPoniesComplete++;

        // Runs once, after the reveal callback has arrived from every diorama pony.
        if (m_NbPoniesComplete == m_DioramaPonies.Count)
        {
            m_LevelRenderers.Clear();
            m_LevelTMPro.Clear();
            m_LevelUpButtonRenderers.Clear();

            AudioManager.Instance.StopLoopingSFX(XP_FILL_TAG);

            for (int i = 0; i < m_DioramaPonies.Count; i++)
            {
                m_DioramaPonies[i].RefreshButtons();

                // Only ponies that can level up contribute XP bar, text and button renderers.
                if (m_DioramaPonies[i].CanLevelUp)
                {
                    m_LevelRenderers.AddRange(m_DioramaPonies[i].XPBar.GetComponentsInChildren<Renderer>());
                    m_LevelTMPro.AddRange(m_DioramaPonies[i].XPBar.GetComponentsInChildren<TMPro.TextMeshPro>());
                    m_LevelUpButtonRenderers.AddRange(m_DioramaPonies[i].LevelUpButton.GetComponentsInChildren<Renderer>());
                }
            }

            // If no pony can level up, the button stage is skipped and the overlay fades
            // immediately.
            if (m_LevelRenderers.Count > 0)
            {
                m_FadeXPBarCoroutine = FadeUtilities.FadeRenderer(m_LevelRenderers, 0, 0.5f).StartStoppableCoroutine(this);
                // BounceInLevelUpButtons runs from this text fade's callback.
                m_FadeTMPCoroutine = FadeUtilities.FadeTextMeshPro(m_LevelTMPro, 0.5f, 0, BounceInLevelUpButtons).StartStoppableCoroutine(this);
            }
            else
            {
                FadeOutDarkOverlay();
            }
        }
    }

    private void BounceInLevelUpButtons()
    {
        for (int i = 0; i < m_DioramaPonies.Count; i++)
        {
            // Only ponies whose level-up button is active bounce.
            if (m_DioramaPonies[i].LevelUpButton.gameObject.activeSelf)
            {
                m_DioramaPonies[i].ButtonsBounce.StartBounce();
            }
        }

        // The button renderers fade to 1 over 0.5 s, after which the overlay fades.
        m_FadePoniesCoroutine = FadeUtilities.FadeRenderer(m_LevelUpButtonRenderers, 1f, 0.5f, FadeOutDarkOverlay).StartStoppableCoroutine(this);

        AudioManager.Instance.PlaySFX(m_LevelUpButtonBounceInSFX);
    }

    private void FadeOutDarkOverlay()
    {
        // The overlay fades to 0 over 0.5 s, and its callback ends the sequence.
        m_FadeTMPCoroutine = FadeUtilities.FadeRenderer(m_DarkOverlay, 0, 0.5f, OnSequenceComplete).StartStoppableCoroutine(this);
    }

    private void OnSequenceComplete()
    {
        if (m_FadeXPBarCoroutine != null)
        {
            m_FadeXPBarCoroutine.Stop();
            m_FadeXPBarCoroutine = null;
        }

        if(m_FadeTMPCoroutine != null)
        {
            m_FadeTMPCoroutine.Stop();
            m_FadeTMPCoroutine = null;
        }
        
        if(m_FadePoniesCoroutine != null)
        {
            m_FadePoniesCoroutine.Stop();
            m_FadePoniesCoroutine = null;
        }

        m_IsDone = true;
    }

    private void SetupPonyRenderers()
    {
        DioramaPonyRevealReward reward;

        for (int i = 0; i < m_DioramaPonies.Count; i++)
        {
            // Revealed ponies reuse their mystery box reward object; other ponies draw an image
            // from the pool.
            if (m_DioramaCompleteContext.RevealedPonyIds.Contains(m_DioramaPonies[i].PonyId))
            {
                reward = MysteryBoxRewardManager.Instance.PonyRewards[m_DioramaPonies[i].PonyId];
                m_CurrentPonies.Add(reward);

                m_DioramaPonies[i].PonySprite.transform.parent.gameObject.SetActive(true);
                m_DioramaPonies[i].transform.gameObject.ChangeLayersRecursively(SCREENSHOT_LAYER);
                // The pony hierarchy is switched to the screenshot layer for the capture and back
                // to UI right after; the capture depth is the XP bar's z minus 10.
                reward.TakeScreenshot(m_DioramaPonies[i].transform, m_DioramaPonies[i].XPBar.transform.position.z - 10, CameraUtilities.ePowerOfTwo.HIGHER);
                m_DioramaPonies[i].transform.gameObject.ChangeLayersRecursively(UI_LAYER);

                Vector3 rewardPos = reward.PonyRenderer.transform.position;
                // Places the image at one unit less z than the dark overlay and leaves its world x
                // and y unchanged.
                rewardPos.z = m_DarkOverlay.transform.position.z - 1;
                reward.PonyRenderer.transform.position = rewardPos;
                reward.GodRays.SetActive(false);

                reward.PonyRenderer.SetRendererAlpha(alpha: 0, considerColors: false);
            }
            else
            {
                // Returns null when every pooled image is in use; that pony then gets no image and
                // is absent from m_CurrentPonies.
                reward = m_DioramaPonyRevealPool.Get();

                if(reward != null)
                {
                    m_CurrentPonies.Add(reward);

                    m_DioramaPonies[i].transform.gameObject.ChangeLayersRecursively(SCREENSHOT_LAYER);
                    reward.TakeScreenshot(m_DioramaPonies[i].transform, m_DioramaPonies[i].XPBar.transform.position.z - 10, CameraUtilities.ePowerOfTwo.HIGHER);
                    m_DioramaPonies[i].transform.gameObject.ChangeLayersRecursively(UI_LAYER);

                    // The pooled image is parented under the diorama pony, and its local z is set
                    // from the overlay's world z minus 1.
                    reward.transform.parent = m_DioramaPonies[i].transform;

                    reward.PonyRenderer.transform.parent.localPosition = Vector3.zero;
                    Vector3 rewardPos = Vector3.zero;
                    rewardPos.z = m_DarkOverlay.transform.position.z - 1;
                    reward.transform.localPosition = rewardPos;

                    reward.PonyRenderer.SetRendererAlpha(alpha: 0, considerColors: false);
                }
            }
        }
    }

    #endregion
}
