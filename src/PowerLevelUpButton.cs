/*
 * Gem-priced button that opens the level-up confirmation for one pony as a power-up level.
 */
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class PowerLevelUpButton : GemUIButton
{
    private ePocketPonyId m_PonyId = ePocketPonyId.NONE;

    public void Initialize(ePocketPonyId ponyId, int ponyLevel)
    {
        m_PonyId = ponyId;

        int cost = PocketPonyLevellingManager.Instance.GetCostToLevelUp(m_PonyId, typeof(GemCurrency));
        // The gem price is applied only when the levelling manager returns a cost above 0.
        if (cost > 0) { Initialize(cost); }
    }

    protected override void TriggerFlowAction()
    {
        base.TriggerFlowAction();

        // The confirmation receives the pony id and an IsPowerupLevel entry.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("PonyToLevel", m_PonyId);
        parameters.Add("IsPowerupLevel", "IsPowerupLevel");

        FlowManager.Instance.TriggerAction("GO_TO_LEVEL_UP_CONFIRMATION", parameters, null, LoadSceneMode.Additive);
    }
}
