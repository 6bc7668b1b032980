/*
 * Runs a one-time map hint for the Discord challenge icon. When the icon is unseen, the Discord
 * event has started and Hallway 1 is not ongoing, it scrolls the map to the Discord hint anchor
 * and then plays a circle hint there. PlayCircleHint and OnCircleOut go to HintManager as
 * callbacks. The narrated panel's voiceover callback stops the hint. The state finishes only
 * through OnCircleOut, or at once when skipped.
 */
using UnityEngine;

/*
 * State to show discord challenge context aware FTUX hint Icon
 */
public class MainMenuMapShowDiscordChallengeIconFTUXState : MainMenuMapState
{
    private const float HINT_RADIUS = 120f;
    private const string DISCORD_CHALLENGE_ICON_FTUX = "DISCORD_CHALLENGE_ICON_FTUX";
    private const string CHALLENGE_FTUX_LOC_KEY = "DISCORD_FTUX_MAP_ICON";

    public override void OnBegin()
    {
        if (!SaveManager.Instance.HasSeenDiscordChallengeIcon && Singleton<PocketPonies.Discord.DiscordEventProgression>.Instance.IsEventStarted && !SaveManager.Instance.Hallway1FTUX)
        {
            // AutoScrollTo clamps the anchor to the map bounds and calls OnScrollDone once the
            // camera reaches it.
            MainMenuMapContext.MapController.AutoScrollTo(MainMenuMapContext.DiscordHintAnchor, OnScrollDone);
        }
        else//We will skip this context aware ftux if Hallway 1 is ongoing
        {
            m_IsDone = true;
        }
    }

    void OnScrollDone()
    {
        SingletonComponent<HintManager>.Instance.PlayCircleHint(DISCORD_CHALLENGE_ICON_FTUX, MainMenuMapContext.DiscordHintAnchor, HINT_RADIUS, 
            0f, OnCircleOut, "Default", PlayCircleHint);
    }

    public override void OnEnd()
    {
        // Stopping the hint here as well covers the state ending before OnVODone has run.
        SingletonComponent<HintManager>.Instance.StopHint(DISCORD_CHALLENGE_ICON_FTUX);
        base.OnEnd();
    }

    void PlayCircleHint()
    {
        // Setting the flag here makes the next OnBegin skip this hint.
        SaveManager.Instance.HasSeenDiscordChallengeIcon = true;
        SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, CHALLENGE_FTUX_LOC_KEY, VisualFtuxManager.ePanelPosition.BOTTOM, null, 
            null, OnVODone, GameEvent.OnDiscordChallengeFTUXVOFinished, this, VisualFtuxPanel.ePanelNarrator.DISCORD);
    }

    void OnVODone()
    {
        SingletonComponent<HintManager>.Instance.StopHint(DISCORD_CHALLENGE_ICON_FTUX);
    }

    void OnCircleOut()
    {
        // Continue to next state
        m_IsDone = true;
    }
}
