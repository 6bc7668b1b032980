/*
 * Runs the character-select menu view. OnViewLoaded wires the play button, initializes the
 * character-select controller and queues the music. The opening sequence plays an intro timeline,
 * and only when it ends are the character icons brought in and the base opening allowed to
 * continue. The play button starts the confirmation flow with the chosen character, and closing
 * stops hints and the winter ambience before the base closing runs behind the screen transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Controller for MainMenuView. Initialization and managment of UI components on the MainMenuView.
/// </summary>

public class MainMenuView : View
{
    private const string PLAY_BUTTON_ACTION = "GO_TO_CHARACTER_CONFIRMATION";

    private const string MAIN_MENU_AMBIANT_SFX = "CHARACTER_SELECT_AMB";
    private const string MAIN_MENU_WINTER_AMBIANT_SFX = "MAIN_MENU_WINTER_AMBIANT_SFX";

    [SerializeField] private CharacterSelectScrollerController m_CharacterSelectController = null;

    [SerializeField]
    [Header("Buttons")]
    private UIButton m_PlayButton;

    [Header("SFX")]
    [SerializeField] private AudioClip m_Music = null;

    [SerializeField] private AudioClip m_AmbTheatreStart = null;
    [SerializeField] private AudioClip m_AmbTheatreLoop = null;
    [SerializeField] private AudioClip m_AmbTheatreEnd = null;

    [SerializeField] private AudioClip m_WinterAmbStart = null;
    [SerializeField] private AudioClip m_WinterAmbLoop = null;
    [SerializeField] private AudioClip m_WinterAmbEnd = null;

    [Header("Timeline")]
    [SerializeField] private TimelineAnimationStarter m_IntroTimeline = null;

    [SerializeField] private TextOutline m_Title = null;

    [SerializeField] private RenderTextureMask m_PlayButtonShine = null;

    /// <summary>
    /// Setup UI
    /// </summary>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // Runs as a coroutine so the menu music waits for any track still playing.
        StartCoroutine(WaitForMusic());

        m_Title.RefreshText();

        // Unsubscribed in OnDestroy to match.
        m_PlayButton.ButtonFiredResponse += PlayButtonAction;
        m_PlayButtonShine.CreateMask();

        // Must come before TransitionInIcons, which OnTimelineIntroDone calls after the intro.
        m_CharacterSelectController.Initialize();

        HintManager.Instance.StopAllHints();

        SceneTransitionManager.Instance.SetFadeParameters(0.75f, true);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        GameEvents.Fire(GameEvent.OnCharacterSelectViewOpened, this);
    }

    public override void LoseFocus(Dictionary<string, object> parameters)
    {
        base.LoseFocus(parameters);
        StopHints();
    }

    /// <summary>
    /// Do something extra for the opening sequence of this view
    /// </summary>
    protected override void StartOpeningSequence()
    {
        SceneTransitionManager.Instance.ShowScreen(null, false);

        // base.StartOpeningSequence is deferred to OnTimelineIntroDone, so the base opening waits
        // for the intro timeline.
        m_IntroTimeline.Play(OnTimelineIntroDone);
    }

    /// <summary>
    /// Do something extra for the exit sequence of this view
    /// </summary>
    protected override void StartClosingSequence()
    {
        StopHints();

        // Uses the same key the winter ambience was started under in WaitForMusic.
        AudioManager.Instance.StopLoopingSFX(MAIN_MENU_WINTER_AMBIANT_SFX, true);

        // The base closing is passed as the callback, so it runs once the screen is hidden.
        SceneTransitionManager.Instance.HideScreen(base.StartClosingSequence);
    }

    protected override void OnDestroy()
    {
        m_PlayButton.ButtonFiredResponse -= PlayButtonAction;
        base.OnDestroy();
    }

    private void PlayButtonAction()
    {
        //We should not go anywhere if no character was selected
        if (!string.IsNullOrEmpty(m_CharacterSelectController.SelectedCharacter))
        {
            // Fired with STOP as its argument, unlike SwitchAvatar, which passes the character id.
            GameEvents.Fire(GameEvent.OnCharacterSelected, this, "STOP");
            Dictionary<string, object> flowParameters = new Dictionary<string, object>();
            // The flow receives the selected id as a string under this key.
            flowParameters.Add("CHARACTER_SELECTED_KEY", m_CharacterSelectController.SelectedCharacter.ToString());
            FlowManager.Instance.TriggerAction(PLAY_BUTTON_ACTION, flowParameters, null, LoadSceneMode.Additive);
        }
    }

    private void OnTimelineIntroDone()
    {
        m_CharacterSelectController.TransitionInIcons();
        base.StartOpeningSequence();
    }

    private void StopHints()
    {
        m_CharacterSelectController.StopHints();
    }

    private IEnumerator WaitForMusic()
    {
        // Polls each frame until the current music ends.
        while (AudioManager.Instance.IsPlayingMusic)
        {
            yield return null;
        }
        AudioManager.Instance.PlayMusic(m_Music, true);
        AudioManager.Instance.SetMusicAsLooping(true);

        AudioManager.Instance.PlayLoopingSFX(MAIN_MENU_WINTER_AMBIANT_SFX, m_WinterAmbStart, m_WinterAmbLoop, m_WinterAmbEnd, 1f, true);
    }
}
