/*
 * Runs the white-out step of a level-up sequence. On begin it bounces and shakes the shared
 * level-up visuals, whites out the screenshot layers, plays the level-up jingle and SFX, and
 * starts a timer that fires two particle bursts after a delay. That timer only advances while
 * UpdateState runs each frame. SwapVisuals can rewrite the level title and number to the next
 * level, and it bounces the star. When the white fade-out ends, the state is marked done and the
 * sequence moves to the bar-update state.
 */
using System.Collections.Generic;

using Budge.Localization;

using UnityEngine;

public class LevelUpSequenceWhiteOutState : LevelUpSequenceState
{
    private const string LOCALIZATION_KEY_LEVEL_TITLE = "LEVEL_TEXT";

    //--------------------------------------------------------------------------

    [SerializeField]
    private ParticleSystem m_RingBurst;
    [SerializeField]
    private ParticleSystem m_SparklesBurst;

    //--------------------------------------------------------------------------

    [Header("Level Components")]
    [SerializeField]
    private bool m_UpdateTextOnSwap;

    [SerializeField]
    private LocalizedText m_LevelTitle;

    [SerializeField]
    private BouncyScale m_StarBounceyScale;

    //--------------------------------------------------------------------------

    [Header("SFX")]
    [SerializeField]
    private AudioClip m_LevelUpSFX;
    [SerializeField]
    private AudioClip m_LevelUpJingle;

    //--------------------------------------------------------------------------

    [SerializeField]
    [Header("White out")]
    private List<Renderer> m_ScreenshotLayers = new List<Renderer>();

    [Header("Particle Burst")]
    [SerializeField]
    private float m_ParticleBurstDelay = 0.8f;
    /// <summary>
    /// Started in OnBegin with m_ParticleBurstDelay (0.8 s by default) and ticked from UpdateState;
    /// when it finishes it calls BurstParticles.
    /// </summary>
    private Timer m_ParticleBurstTimer = new Timer();

    //--------------------------------------------------------------------------

    public override void InitializeState()
    {
        base.InitializeState();

        m_StarBounceyScale.Initialize(false);
    }

    public override void OnBegin()
    {
        base.OnBegin();

        ScaleShake(0);
        m_LevelUpSequenceContext.WhiteOut(m_ScreenshotLayers);

        m_ParticleBurstTimer.m_OnDone = BurstParticles;
        m_ParticleBurstTimer.Start(m_ParticleBurstDelay);

        // Play Sounds and Music
        if (AudioManager.Instance.PlayingMusicClip == m_LevelUpJingle)
        {
            // When the jingle is already the playing music clip, it is stopped before it is played
            // again below.
            AudioManager.Instance.StopMusic();
        }

        AudioManager.Instance.PlayMusic(m_LevelUpJingle);
        AudioManager.Instance.SetMusicAsLooping(false);
        AudioManager.Instance.PlaySFX(m_LevelUpSFX);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (m_ParticleBurstTimer != null) { m_ParticleBurstTimer.Update(); }
    }

    public override string GetNextStateId()
    {
        return eLevelUpSequenceStateId.UPDATE_BARS_STATE;
    }

    public override void OnWhiteFadeOutDone()
    {
        base.OnWhiteFadeOutDone();

        // Setting m_IsDone here ties the end of this state to the white fade-out, after which
        // GetNextStateId sends the sequence to the bar-update state.
        m_IsDone = true;
    }

    public override void SwapVisuals()
    {
        base.SwapVisuals();

        if (m_UpdateTextOnSwap)
        {
            SetLevelTitle();
            m_LevelUpSequenceContext.LevelNumber.SetText(m_LevelUpSequenceContext.NextLevel.ToString());
        }

        m_StarBounceyScale.StartBounce(null);
    }

    //--------------------------------------------------------------------------

    protected void SetLevelTitle()
    {
        var rawString = LocalizationManager.Instance.GetLocalizedString(LOCALIZATION_KEY_LEVEL_TITLE);
        // The localized string is used as a format pattern with NextLevel as argument {0}; for
        // example a pattern "Level {0}" with NextLevel 5 yields "Level 5".
        m_LevelTitle.UpdateText(string.Format(rawString, m_LevelUpSequenceContext.NextLevel));
    }

    private void ScaleShake(float delay)
    {
        m_LevelUpSequenceContext.LevelUpBouncyScale.StartBounce(delay, null, m_LevelUpSequenceContext.LevelUpShake.Shake);
    }

    private void BurstParticles()
    {
        m_RingBurst.Play();
        m_SparklesBurst.Play();
    }
}
