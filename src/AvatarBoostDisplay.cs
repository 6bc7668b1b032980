using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rank card's boost panel: how many boosts of each kind the avatar holds.
/// </summary>
public class AvatarBoostDisplay : MonoBehaviour
{
    [Serializable]
    private struct BoostCount
    {
        [TypeSafeEnum(typeof(eBoostType))]
        public string BoostType;
        public BoundedText Count;
    }

    [SerializeField]
    private List<BoostCount> m_BoostCounts = new List<BoostCount>();

    /// <summary>
    /// The counts show only for the present state (not for a card showing the rank before a mission).
    /// </summary>
    public void Initialize(bool showCounts)
    {
        for (int i = 0; i < m_BoostCounts.Count; i++)
        {
            m_BoostCounts[i].Count.gameObject.SetActive(showCounts);
            m_BoostCounts[i].Count.UpdateText(BoostCurrencyManager.GetFundsAmount(m_BoostCounts[i].BoostType).ToString());
        }
    }
}
