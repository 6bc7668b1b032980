/*
 * Confirms progression found in save data with a popup that has two states. OnViewLoaded fills in
 * the avatar's rank, name, sprite and colour ramp, sets the prompt title, hooks both buttons and
 * recentres the text. No toggles between the welcome-back prompt and a delete warning through
 * m_IsResetingGame. Yes closes through the flow manager, or resets progression when the warning is
 * showing. Closing clears the initial-launch flag, and OnDestroy unhooks the buttons and cleans
 * the ramped material.
 */
using PocketPonies.Overworld;
using PocketPonies.Overworld.Owui;
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Pop up to confirm the progression from save files
/// </summary>
public class DetectedProgressionPopup : PopupView
{
    /// <summary>
    /// Two-digit format for the rank number, so rank 5 shows as "05".
    /// </summary>
    private const string LEVEL_DISPLAY_FORMAT = "D2";
    private const string AVATAR_PREFIX = "AVATAR_";
    private const string SAVE_DATA_PROMPT_TITLE = "SAVE_DATA_PROMPT_TITLE";
    private const string SAVE_DATA_DELETE_TITLE = "SAVE_DATA_DELETE_TITLE";

    private const string AVATAR_BUTTON_UP_FORMAT = "AvatarButton_{0}_UP";

    [SerializeField]
    private MultiShadowTextOutline m_Title;

    [SerializeField]
    [Header("Welcome Back")]
    private GameObject m_WelcomeBack;
    [SerializeField]
    private BoundedText m_AvatarLevel;
    [SerializeField]
    private LocalizedText m_AvatarName;
    [SerializeField]
    private AlriLix m_AvatarSprite;
    [SerializeField]
    private CenterFonts m_FontCenterer;

    [Header("Warning")]
    [SerializeField]
    private GameObject m_Warning;

    [Header("Buttons")]
    [SerializeField]
    private UIButton m_YesButton;
    [SerializeField]
    private UIButton m_NoButton;

    [Header("Colour Ramping")]
    [SerializeField]
    private GameObject m_SpriteAnchor;
    [SerializeField]
    private Texture m_AvatarColorRamp;

    /// <summary>
    /// False shows the welcome-back prompt and true shows the delete warning; this flag decides
    /// what each button does.
    /// </summary>
    private bool m_IsResetingGame;
    private List<AlriLix> m_ColourRampedSprites = new List<AlriLix>();

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_YesButton.ButtonFiredResponse -= YesButtonFired;
        m_NoButton.ButtonFiredResponse -= NoButtonFired;

        // The list is only filled in OnViewLoaded, so an empty list means no material instance was
        // set up to clean.
        if(m_ColourRampedSprites.Count > 0)
        {
            Batching.CleanMaterialInstances(m_ColourRampedSprites[0].MeshRenderer, "HUDMaterial");
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        m_Warning.SetActive(false);

        // Update avatar details
        var level = Singleton<AvatarProgression>.Instance.CurrentRank.RankNumber.ToString(LEVEL_DISPLAY_FORMAT);
        m_AvatarLevel.UpdateText(level);
        m_AvatarName.SetKey(AVATAR_PREFIX + (string)Singleton<AvatarProgression>.Instance.PlayerId);

        // Update Avatar sprite
        var playerIdString = Singleton<AvatarProgression>.Instance.PlayerId.ToString().ToLower();
        // Keeps the first character as PlayerId.ToString gives it and lowercases the rest, so an
        // id text of "AB_CD" becomes "Ab_cd" in the sprite name.
        playerIdString = Singleton<AvatarProgression>.Instance.PlayerId.ToString()[0] + playerIdString.Substring(1);
        m_AvatarSprite.SwitchSprite(string.Format(AVATAR_BUTTON_UP_FORMAT, playerIdString));

        // Update avatar ramping
        m_SpriteAnchor.GetComponentsInChildren(true, m_ColourRampedSprites);
        Batching.SetMaterialInstance("HUDMaterial", m_AvatarColorRamp, m_ColourRampedSprites);
        eOverworldPlayerId.SetMultiRampColor(Singleton<AvatarProgression>.Instance.PlayerId, m_ColourRampedSprites);

        m_Title.UpdateText(LocalizationManager.Instance.GetLocalizedString(SAVE_DATA_PROMPT_TITLE));

        m_YesButton.ButtonFiredResponse += YesButtonFired;
        m_NoButton.ButtonFiredResponse += NoButtonFired;

        // Runs after the text updates above so the bounds it measures match the new text.
        m_FontCenterer.Refresh();

        base.OnViewLoaded(parameters);
    }

    protected override void StartClosingSequence()
    {
        // Make sure we don't show the popup again after we've shown it
        SaveManager.Instance.IsInitialLaunch = false;

        base.StartClosingSequence();
    }

    private void YesButtonFired()
    {
        // In the warning state Yes confirms deletion; in the prompt state it accepts the save and
        // closes the popup.
        if(m_IsResetingGame)
        {
            SaveUtilities.ResetProgression();
        }
        else
        {
            FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
        }
    }

    private void NoButtonFired()
    {
        // Each press flips the state and swaps the visible panel and the title to match.
        if(m_IsResetingGame)
        {
            m_IsResetingGame = false;
            m_WelcomeBack.SetActive(true);
            m_Warning.SetActive(false);

            m_Title.UpdateText(LocalizationManager.Instance.GetLocalizedString(SAVE_DATA_PROMPT_TITLE));
        }
        else
        {
            m_IsResetingGame = true;
            m_WelcomeBack.SetActive(false);
            m_Warning.SetActive(true);

            m_Title.UpdateText(LocalizationManager.Instance.GetLocalizedString(SAVE_DATA_DELETE_TITLE));
        }
    }
}
