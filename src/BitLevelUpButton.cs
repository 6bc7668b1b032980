using System.Collections.Generic;

/// <summary>
/// Bit button that buys the level a pony's XP has reached and opens the level-up confirmation screen.
/// </summary>
public class BitLevelUpButton : BitUIButton
{
    private ePocketPonyId m_PonyId = ePocketPonyId.NONE;

    public void Initialize(ePocketPonyId ponyId, int ponyLevel)
    {
        m_PonyId = ponyId;

        int cost = PocketPonyLevellingManager.Instance.GetCostToLevelUp(m_PonyId, typeof(BitCurrency));
        if (cost > 0)
        {
            Initialize(cost);
        }
    }

    protected override void TriggerFlowAction()
    {
        base.TriggerFlowAction();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("PonyToLevel", m_PonyId);
        FlowManager.Instance.TriggerAction("GO_TO_LEVEL_UP_CONFIRMATION", parameters);
    }
}
