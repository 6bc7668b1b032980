/*
 * Drives the character-select screen. Initialize builds one CharacterSelection per player id,
 * picks the narrow or wide button layout and sets up the hint timer; it must run before the other
 * public methods. Toggle presses reach OnNotify, which moves the selection marker and calls
 * SwitchAvatar; that hands the character to MainMenuCharacterTransition, whose callbacks later
 * destroy the previous asset, relabel the name and fade the glow back in. One timer, ticked in
 * Update, drives the hints: it pulses the character buttons while nothing is chosen and ripples
 * the play button once something is.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;
using PocketPonies.Overworld;
using PocketPonies.Utilities;

public class CharacterSelectScrollerController : SubjectObserver
{
    //Private Members
    private const string AVATAR_PREFIX = "AVATAR_";
    private const float BOUNCE_TRANSITION_DELAY = 0.1f;
    private const float CHARACTER_SELECT_PLAY_BUTTON_Y_POS = 195.0f;
    private const float GLOW_FADE_TIME = 0.25f;
    private const float DEFAULT_FTUX_HINT_TIME = 2.0f;
    private const string FTUX_HINT_TIME_CONFIG_KEY = "FTUXMainMenu_HintTime";
    private const string HINT_ID = "MAIN_MENU_HINT";
    /// <summary>
    /// Aspect is width over height, so 9:16 portrait gives 9/16 = 0.5625; a taller screen such as
    /// 9:19.5 (about 0.46) falls below the limit and gets the narrow layout.
    /// </summary>
    private const float NARROW_SCREEN_RATIO_LIMIT = 0.5625f; //9:16 screen 

    //Inspector Variables
    [SerializeField] private Transform m_SelectedAsset = null;
    [SerializeField] private Transform m_CharacterAnchor = null;
    [SerializeField] private Transform m_CharacterPosition = null;
    [SerializeField] private LocalizedText m_NameLabel = null;

    [Header("Character Transitions")]
    [SerializeField] private MainMenuCharacterTransition m_CharacterTransition = null;

    [Header("Glow")]
    [SerializeField] private Renderer m_Glow = null;
    /// <summary>
    /// Handle to the running glow fade, kept so that a new fade can stop the old one before it
    /// starts.
    /// </summary>
    private StoppableCoroutine m_GlowCoroutine = null;

    [Space]
    [SerializeField] private BouncyScale m_PlayButtonBounce = null;

    /// <summary>
    /// Kept between SwitchAvatar and UpdateAvatarVisual so the outgoing character's asset is
    /// destroyed only once the transition has moved it off screen.
    /// </summary>
    private CharacterSelection m_PrevCharacter = null;
    private CharacterSelection m_CurrCharacter = null;

    [Header("Play Button Reveal")]
    private bool m_HasPlayedPlayButtonReveal = false;
    [SerializeField] private TimelineAnimationStarter m_PlayButtonRevealTimeline = null;
    [SerializeField] private GameObject m_IphonesCharacterButtons = null;
    [SerializeField] private GameObject m_OtherResolutionsCharacterButtons = null;

    [SerializeField] private AudioClip m_CharacterListIn = null;

    [SerializeField] private GameObject m_CharacterIcon = null;

    [SerializeField] private Transform m_CharacterNameAnchor = null;
    [SerializeField] private Transform m_PlayButtonAnchor = null;

    private static readonly Vector3 IPHONEX_CHARACTER_ANCHOR = new Vector3(0.0f, -150.0f, -8.0f);
    private static readonly Vector3 IPHONEX_PLAY_BUTTON_POSITION = new Vector3(0.0f, 30.0f, 0.0f);

    //ScrollerController
    [Header("Characters")]
    private Dictionary< eOverworldPlayerId, CharacterSelection > m_Characters = new Dictionary< eOverworldPlayerId, CharacterSelection >();
    [SerializeField] private List<BouncyScale> m_CharacterBouncyScales = new List<BouncyScale>();
    /// <summary>
    /// Calls PlayHint when it runs out; it is started, stopped and reset by the hint methods below
    /// and ticked in Update.
    /// </summary>
    private Timer m_HintTimer = new Timer(0.0f);
    private float m_HintTime = DEFAULT_FTUX_HINT_TIME;

    public string SelectedCharacter
    {
        get
        {
            // Returns empty rather than null when nothing is chosen; MainMenuView checks this with
            // IsNullOrEmpty before letting the play button act.
            if (m_CurrCharacter == null)
            {
                return string.Empty;
            }

            return m_CurrCharacter.Id;
        }
    }

    private void Update()
    {
        if (m_HintTimer != null)
        {
            m_HintTimer.Update();
        }
    }

    public void Initialize()
    {
        for (int i = 0; i < m_CharacterBouncyScales.Count; i++)
        {
            m_CharacterBouncyScales[i].Initialize();
        }

        AvatarProgression.Instance.PlayerId = eOverworldPlayerId.NONE;
        m_CharacterTransition.Initialize();

        //Grab all the characters
        for (int i = 0; i < (int)eOverworldPlayerId.ALL.Count; ++i)
        {
            // Dictionary.Add throws on a key already present, so this relies on ALL holding
            // distinct ids and on Initialize running once per instance.
            m_Characters.Add((eOverworldPlayerId)eOverworldPlayerId.ALL[i], new CharacterSelection((eOverworldPlayerId)eOverworldPlayerId.ALL[i], m_CharacterAnchor));
        }

        // Falls back to DEFAULT_FTUX_HINT_TIME (2 seconds) when the configuration has no value
        // under the key.
        m_HintTime = ConfigurationManager.Instance.GetFloatValue(FTUX_HINT_TIME_CONFIG_KEY, DEFAULT_FTUX_HINT_TIME);
        m_HintTimer.StartTime = m_HintTime;
        m_HintTimer.m_OnDone = PlayHint;
        
        m_PlayButtonRevealTimeline.PrewarmEvents();

        //Setting up 16:9 or wider anchors
        bool shouldShowIphoneAnchors = CameraManager.Instance.MainCamera.aspect < NARROW_SCREEN_RATIO_LIMIT;

        //We also have character buttons for both resolutions because of the animation.
        if (!shouldShowIphoneAnchors)
        {
            m_IphonesCharacterButtons.SetActive(false);
            m_OtherResolutionsCharacterButtons.SetActive(true);
        }
        //For narrower screens, we position the character model and the character selector to be higher.
        else
        {
            m_IphonesCharacterButtons.SetActive(true);
            m_OtherResolutionsCharacterButtons.SetActive(false);

            // Absolute world positions, not offsets, replace the inspector placement here.
            m_CharacterPosition.position = IPHONEX_CHARACTER_ANCHOR;
            m_PlayButtonAnchor.position = IPHONEX_PLAY_BUTTON_POSITION;
        }
    }

    public void TransitionInIcons()
    {
        int bounceCount = 0;
        // The count goes down once per finished bounce, and the hint plays only when every started
        // bounce has ended. With no active scales the count stays 0, the callback never runs, and
        // no hint is played from here.
        System.Action onBounceEnded = () =>
        {
            bounceCount--;

            if (bounceCount <= 0)
            {
                OnCharacterButtonsBounceDone();
            }
        };

        for (int i = 0; i < m_CharacterBouncyScales.Count; i++)
        {
            if (m_CharacterBouncyScales[i].gameObject.activeInHierarchy)
            {
                bounceCount++;
                // The delay uses the list index with inactive entries included, so the third scale
                // (i = 2) starts 0.2 seconds in even if an earlier one is hidden.
                m_CharacterBouncyScales[i].StartBounce(i * BOUNCE_TRANSITION_DELAY, onBounceEnded);
            }
        }
        AudioManager.Instance.PlaySFX(m_CharacterListIn);
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);
        // Notifications from other subjects, or with no argument, are ignored.
        ChooseYourPonyToggle newCharacter = aSubject as ChooseYourPonyToggle;
        if (newCharacter != null && aArgs != null)
        {
            // Unboxes the argument as a button state; only a fire press changes the selection.
            ButtonComponent.ButtonState? buttonState = (ButtonComponent.ButtonState)aArgs;
            if (buttonState == ButtonComponent.ButtonState.ButtonFire)
            {
                // Pressing the toggle of the character already shown is ignored, so the transition
                // does not replay.
                if (m_CurrCharacter == null || string.Compare(newCharacter.Character, m_CurrCharacter.Id) != 0)
                {
                    // Reparents the selection marker under the pressed toggle and places it one
                    // unit nearer on z so it draws over the toggle.
                    m_SelectedAsset.transform.parent = newCharacter.transform;
                    m_SelectedAsset.transform.localScale = Vector3.one;
                    m_SelectedAsset.position = newCharacter.transform.position + new Vector3(0, 0, -1);
                    SwitchAvatar((eOverworldPlayerId)newCharacter.Character);
                }
            }
        }
    }

    public void SwitchAvatar(eOverworldPlayerId newCharacter)
    {
        m_PrevCharacter = m_CurrCharacter;
        // Indexing throws KeyNotFoundException for an id that Initialize did not add.
        m_CurrCharacter = m_Characters[newCharacter];

        // UpdateAvatar must come first: it starts loading the new asset, and the transition waits
        // for that load before instantiating.
        m_CharacterTransition.UpdateAvatar(m_CurrCharacter);
        m_CharacterTransition.StartCharacterSwitchTransition(UpdateAvatarVisual, OnTransitionComplete);
        // The glow fades out while the model moves and fades back in from OnTransitionComplete.
        FadeGlow(false);

        GameEvents.Fire(GameEvent.OnCharacterSelected, this, SelectedCharacter);
        // This also stops the hint timer, and OnTransitionComplete restarts it only after the
        // first switch.
        StopCharacterButtonsPulse();
    }

    public void StopHints()
    {
        m_HintTimer.Reset();
        HintManager.Instance.StopHint(HINT_ID);
    }

    private void UpdateAvatarVisual()
    {
        // Null on the first selection, when there is no earlier asset to remove.
        if (m_PrevCharacter != null)
        {
            m_PrevCharacter.DestroyAsset();
            m_PrevCharacter = null;
        }

        // The label key is the prefix plus the id, so an id PONY gives AVATAR_PONY.
        m_NameLabel.SetKey(AVATAR_PREFIX + m_CurrCharacter.Id);
    }

    private void OnTransitionComplete()
    {
        FadeGlow(true);

        if (!m_HasPlayedPlayButtonReveal)
        {
            m_PlayButtonRevealTimeline.Play();
            m_HasPlayedPlayButtonReveal = true;

            m_HintTimer.Start();
        }
    }

    private void FadeGlow(bool fadeIn)
    {
        if (m_GlowCoroutine != null)
        {
            m_GlowCoroutine.Stop();
        }

        float duration;

        if (fadeIn)
        {
            // Duration scales with the alpha still to cover, so an interrupted fade keeps the same
            // speed: fading in from alpha 0.4 takes (1 - 0.4) * 0.25 = 0.15 seconds.
            duration = (1f - m_Glow.material.color.a) * GLOW_FADE_TIME;
        }
        else
        {
            // Fading out from 0.4 takes 0.4 * 0.25 = 0.1 seconds, and from alpha 0 it takes no
            // time.
            duration = m_Glow.material.color.a * GLOW_FADE_TIME;
        }

        m_GlowCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_Glow, fadeIn ? 1f : 0f, duration));
    }

    private void PlayHint()
    {
        // With a character chosen, the hint points at the play button; otherwise the character
        // buttons pulse to ask for a pick.
        if (m_CurrCharacter != null)
        {
            HintManager.Instance.PlayRippleHint(HINT_ID, m_PlayButtonBounce.gameObject.transform.position);
        }
        else
        {
            StartCharacterButtonsPulse();
        }
    }

    /// <summary>
    /// Runs once all icon bounces finish, so the first hint shows right after the icons land
    /// instead of waiting for the timer.
    /// </summary>
    private void OnCharacterButtonsBounceDone()
    {
        PlayHint();
    }

    private void StartCharacterButtonsPulse()
    {
        int pulseCount = 0;
        // When the last counted pulse ends, the pulses stop and the hint timer restarts, so
        // pulsing repeats every hint interval until a character is chosen.
        System.Action onPulseEnded = () =>
        {
            pulseCount--;

            if (pulseCount <= 0)
            {
                StopCharacterButtonsPulse();
                m_HintTimer.Start();
            }
        };

        for (int i = 0; i < m_CharacterBouncyScales.Count; i++)
        {
            if (m_CharacterBouncyScales[i].gameObject.activeInHierarchy)
            {
                pulseCount++;
                // Each active bouncy scale needs a Pulse component, because GetComponent returns
                // null without one; the component is enabled before pulsing.
                Pulse pulse = m_CharacterBouncyScales[i].GetComponent<Pulse>();
                pulse.enabled = true;
                pulse.CountedPulse(3f, onPulseEnded);
            }
        }
    }

    private void StopCharacterButtonsPulse()
    {
        // Stopping the timer here keeps a pending hint from firing once a character is picked
        // mid-cycle.
        m_HintTimer.Stop();

        for (int i = 0; i < m_CharacterBouncyScales.Count; i++)
        {
            if (m_CharacterBouncyScales[i].gameObject.activeInHierarchy)
            {
                m_CharacterBouncyScales[i].GetComponent<Pulse>().Stop();
            }
        }
    }
}
