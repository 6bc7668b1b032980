using UnityEngine;

/// <summary>
/// Asks the player, once, to rate the game (after a payoff): Yes opens the game's store page. The answer,
/// either way, is saved so the question is not asked again.
/// </summary>
public class RateThisAppManager : Singleton<RateThisAppManager>
{
    private const string SAVE_KEY_HAS_ASKED = "RateThisApp_HasAsked";
    private const string MESSAGE_KEY = "RATE_THIS_APP";
    private const string STORE_URL_FORMAT = "market://details?id={0}";

    public void TriggerPopup()
    {
        if (SaveManager.Instance.Load(SAVE_KEY_HAS_ASKED, false))
        {
            return;
        }

        SaveManager.Instance.Save(SAVE_KEY_HAS_ASKED, true);
        FlowManager.Instance.ShowYesNoMessageBox(MESSAGE_KEY, null, delegate { Application.OpenURL(string.Format(STORE_URL_FORMAT, Application.identifier)); });
    }
}
