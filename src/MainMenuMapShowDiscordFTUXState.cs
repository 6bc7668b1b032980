using System.Collections.Generic;

/*
 * State to show discord challenge specific FTUX popup
 */
public class MainMenuMapShowDiscordFTUXState : MainMenuMapState
{
    public override void OnBegin()
    {
        // Shown once, skipped during Hallway 1 or the post-challenge FTUX.
        if (Singleton<PocketPonies.Discord.DiscordEventProgression>.Instance.IsEventStarted && !SaveManager.Instance.HasSeenDiscordFtuxPopup 
            && !SaveManager.Instance.Hallway1FTUX && !SaveManager.Instance.TwilightSparklePostChallengeFTUX)
        {
            FlowManager.Instance.TriggerAction("GO_TO_DISCORD_FTUX_POPUP", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            // Continue to mostly end
            m_IsDone = true;
        }
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);

        //Exiting Discord post challenge popup, go to mostly end state
        if (FlowManager.Instance.LastActiveViewKey == "DISCORD_FTUX_POPUP")
        {
            m_IsDone = true;
        }
    }
}
