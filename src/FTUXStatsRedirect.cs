using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

/// <summary>
/// Sends the player on from the ponies screen to a stat page tutorial that whoever opened the screen
/// asked for (its parameters carry the tutorial's step, "FTUXState"): Twilight's panel tells the player
/// to tap for details, and as it ends the stats of the diorama's first owned pony open at that step.
/// </summary>
public class FTUXStatsRedirect : MonoBehaviour
{
    #region Variables

    private PonyScrollDataItem m_Diorama;
    private string m_FTUXStateId;

    #endregion

    #region Public Methods

    public void Initialize(PonyScrollDataItem diorama, Dictionary<string, object> parameters)
    {
        m_Diorama = diorama;
        m_FTUXStateId = parameters.ContainsKey(PonyStatsView.FTUX_STATE_KEY) ? parameters[PonyStatsView.FTUX_STATE_KEY].ToString() : null;
    }

    public void TryStart(GameEvent completeEvent, string textKey)
    {
        if (!string.IsNullOrEmpty(m_FTUXStateId))
        {
            SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, textKey, VisualFtuxManager.ePanelPosition.TOP,
                null, null, GoToStats, completeEvent, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
        }
    }

    #endregion

    #region Private Methods

    private void GoToStats()
    {
        DisplayPonyDiorama pony = m_Diorama.Ponies.Find(diorama => StoreUtilities.IsPonyUnlocked(diorama.PonyId));
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(PonyStatsView.FTUX_STATE_KEY, m_FTUXStateId);
        if (pony != null)
        {
            parameters.Add("PonyID", (string)pony.PonyId);
        }

        FlowManager.Instance.TriggerAction(SaddlebagPoniesTabView.GO_TO_PONY_STATS, parameters);
    }

    #endregion
}
