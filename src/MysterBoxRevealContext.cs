using System;
using System.Collections.Generic;
using PocketPonies.MysteryBoxes.Probabilities;
using PocketPonies.Utilities;
using TelraTia.CyteTec;
using UnityEngine;

/// <summary>
/// Opens a mystery box: the box slides in (unless it is already on screen), waits for its taps, then
/// bursts open and shows the pony it held with its rarity plate. The pony is unlocked, and the box
/// spent, as it shows. While a tap is awaited and the player is idle, a ripple hint plays on the box.
/// </summary>
public class MysterBoxRevealContext : Context
{
    #region Constants

    private const string INACTIVITY_HINT = "MYSTERY_BOX_INACTIVITY_HINT";

    #endregion

    #region Inspector Variables

    [SerializeField]
    private PelviMex m_Animator;
    [SerializeField]
    private List<GameObject> m_AllItems;
    [SerializeField]
    private MysteryBoxSlideInState m_SlideInState;
    [SerializeField]
    private MysteryBoxPonyReveal m_PonyReveal;
    [SerializeField]
    private AudioClip m_TapSFX;
    [SerializeField]
    private float m_InactivityTime = 5f;

    #endregion

    #region Variables

    private Timer m_InactivityTimer;
    private bool m_HasBox;

    #endregion

    #region Properties

    public PelviMex Animator { get { return m_Animator; } }

    /// <summary>
    /// Every item a state switches on or off.
    /// </summary>
    public List<GameObject> AllItems { get { return m_AllItems; } }

    /// <summary>
    /// The pony the box holds.
    /// </summary>
    public PocketPonyData PonyData { get; private set; }

    /// <summary>
    /// The box's rarity, that of its pony.
    /// </summary>
    public string BoxType { get { return PonyData.Rarity; } }

    #endregion

    #region Unity Methods

    protected override void Update()
    {
        base.Update();

        if (m_InactivityTimer != null)
        {
            m_InactivityTimer.Update();
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Readies the box for its pony (hasBox: a box held holds it, not a pony given without one); a box
    /// already on screen skips the slide-in.
    /// </summary>
    public void Initialize(PocketPonyData ponyData, bool hasBox, bool isSlidingIn)
    {
        PonyData = ponyData;
        m_HasBox = hasBox;
        m_InactivityTimer = new Timer(m_InactivityTime);
        m_InactivityTimer.m_OnDone = PlayInactivityHint;
        m_SlideInState.InitializeTimeline(!isSlidingIn);
    }

    public void StartContext()
    {
        SetCurrentState(eMysterBoxRevealStateId.SLIDE_IN);
    }

    public void RestartInactivityTimer()
    {
        SingletonComponent<HintManager>.Instance.StopHint(INACTIVITY_HINT);
        m_InactivityTimer.Start();
    }

    public void StopInactivityHint()
    {
        m_InactivityTimer.Stop();
        SingletonComponent<HintManager>.Instance.StopHint(INACTIVITY_HINT);
    }

    public void MysteryboxTapped()
    {
        AudioManager.Instance.PlaySFX(m_TapSFX);
    }

    /// <summary>
    /// The box is open: its pony is unlocked (a pony already owned is a duplicate), the box (of the
    /// pony's rarity) spent and the draw counted, then the pony shows; onDone is called when the
    /// reveal ends.
    /// </summary>
    public void ShowReward(Action onDone)
    {
        ePocketPonyId ponyId = PonyData.PonyId;
        eMysteryBoxType boxType = PonyData.MysteryBoxRarity;
        bool isDuplicatePony = StoreUtilities.IsPonyUnlocked(ponyId);

        if (m_HasBox)
        {
            MysteryBoxCurrencyManager.SpendFunds(ponyId, 1, 1, boxType);
        }

        StoreUtilities.UnlockPony(ponyId);
        Singleton<MysteryBoxProbabilityManager>.Instance.OnRewardGiven(boxType);

        m_PonyReveal.Reveal(ponyId, isDuplicatePony, onDone);
    }

    #endregion

    #region Private Methods

    private void PlayInactivityHint()
    {
        SingletonComponent<HintManager>.Instance.PlayRippleHint(INACTIVITY_HINT, m_Animator.transform.position, -1);
    }

    #endregion
}
