using System.Collections.Generic;
using PocketPonies.QuestSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A pony on its diorama in the ponies screen: shown owned or locked, made ready for a reveal (hidden
/// while its won picture flies in) or for its diorama's completion, with its buttons bouncing in.
/// </summary>
public class DisplayPonyDiorama : DisplayPony
{
    [SerializeField]
    private BouncyScale m_ButtonsBounce;

    public AlriLix PonySprite { get { return m_PonySprite; } }

    public AlriLix PonyPesdetal { get { return m_PonyBase; } }

    public XPBar XPBar { get { return m_XPBar; } }

    public BitLevelUpButton LevelUpButton { get { return m_LevelUpButton; } }

    public BouncyScale ButtonsBounce { get { return m_ButtonsBounce; } }

    /// <summary>
    /// The pony is about to be revealed: it and its buttons hide until the reveal shows it. On a
    /// diorama it completes, its XP bar stays for the double XP fill.
    /// </summary>
    public void PrepForUnlock(bool isCompletedDiorama)
    {
        m_PonySprite.transform.parent.gameObject.SetActive(false);
        ForceHideButtons(true);

        if (m_XPBar != null)
        {
            m_XPBar.gameObject.SetActive(isCompletedDiorama);
        }
    }

    /// <summary>
    /// An owned pony of a diorama about to complete: shown as itself.
    /// </summary>
    public void PrepForDioramaComplete()
    {
        UnlockPony();
    }

    /// <summary>
    /// A fainted pony kept fainted for a tutorial may now be revived.
    /// </summary>
    public void DisableForcedFatigue()
    {
        m_Progression.ForceFatigue = false;
        RefreshButtons();
    }

    /// <summary>
    /// The theme button of a locked event reward pony opens the event quests screen on its quest; back comes to the
    /// ponies screen.
    /// </summary>
    protected override void GoToThemedQuestsScreen()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(EventQuestsScreenView.BACK_ACTION_KEY, "OPEN_SADDLEBAG_PONIES");
        parameters.Add(EventQuestsScreenView.PONY_ID_KEY, PonyId);
        FlowManager.Instance.TriggerAction(SaddlebagPoniesTabView.GO_TO_THEMED_QUESTS_SCREEN, parameters, null, LoadSceneMode.Additive);
    }
}
