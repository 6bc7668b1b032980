using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pony's stat bars (health, power, projectiles): each shows the pony's value against its rarity's cap,
/// its length against the highest cap of any rarity; a stat shows from its unlock level on.
/// </summary>
public class Stats : MonoBehaviour
{
    [Serializable]
    private struct StatDisplay
    {
        public ePocketPonyStats Stat;
        public StatBar Bar;
        public int UnlockLevel;
    }

    [SerializeField]
    private List<StatDisplay> m_StatDisplays = new List<StatDisplay>();

    public void Initialize(PocketPonyBase pony)
    {
        int[] maxStats = Singleton<PocketPonyLevellingManager>.Instance.GetMaxStats(pony.Rarity);
        for (int i = 0; i < m_StatDisplays.Count; i++)
        {
            int stat = (int)m_StatDisplays[i].Stat;
            int maxAttainable = 0;
            foreach (ePocketPonyRarity rarity in ePocketPonyRarity.ALL)
            {
                maxAttainable = Mathf.Max(maxAttainable, Singleton<PocketPonyLevellingManager>.Instance.GetMaxStats(rarity)[stat]);
            }

            m_StatDisplays[i].Bar.Initialize(maxStats[stat], GetStat(pony, m_StatDisplays[i].Stat), maxAttainable);
        }

        Refresh(pony);
    }

    /// <summary>
    /// Shows the stats the pony's level has unlocked, at their current values.
    /// </summary>
    public void Refresh(PocketPonyBase pony)
    {
        for (int i = 0; i < m_StatDisplays.Count; i++)
        {
            m_StatDisplays[i].Bar.gameObject.SetActive(pony.Level >= m_StatDisplays[i].UnlockLevel);
            m_StatDisplays[i].Bar.SetTarget(GetStat(pony, m_StatDisplays[i].Stat), true);
        }
    }

    private static int GetStat(PocketPonyBase pony, ePocketPonyStats stat)
    {
        switch (stat)
        {
            case ePocketPonyStats.QUALITY_HP:
                return pony.Health;
            case ePocketPonyStats.QUALITY_POWER:
                return pony.Power;
            default:
                return pony.NbOfProjectiles;
        }
    }
}
