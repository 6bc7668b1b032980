using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pony as the game shows it: its data and progression, and its stats at its level (the data's
/// stats plus what each level up to its own adds). It exists once a known pony is set.
/// </summary>
public class PocketPonyBase : MonoBehaviour
{
    #region Members
    protected PocketPonyData m_PonyData;
    protected PocketPonyProgression m_Progression;

    private int m_Health;
    private int m_Power;
    private int m_NbOfProjectiles;
    #endregion

    #region Properties
    public bool Exists { get { return m_PonyData != null; } }
    public ePocketPonyId PonyId { get { return m_PonyData.PonyId; } }
    public eElementId Element { get { return m_PonyData.Element; } }
    public ePocketPonyRarity Rarity { get { return m_PonyData.Rarity; } }

    /// <summary>
    /// The pony's name in asset and text keys: a rainbow form goes by its classic form's.
    /// </summary>
    public string PonyName { get { return ePocketPonyId.StrippedPonyId(PonyId); } }

    public int Level { get { return m_Progression.Level; } }
    public bool EarnsDoubleXP { get { return m_Progression.EarnsDoubleXP; } }
    public bool IsMaxLevel { get { return Level >= Singleton<PocketPonyLevellingManager>.Instance.GetLevelCapForRarity(Rarity); } }

    /// <summary>
    /// The XP earned is enough for a level above the pony's (the level is then bought).
    /// </summary>
    public bool CanLevelUp { get { return Singleton<PocketPonyLevellingManager>.Instance.IsReadyToLevel(Rarity, m_Progression); } }

    /// <summary>
    /// Total XP at which the pony's level starts, and at which the next one does.
    /// </summary>
    public int PreviousRequiredXP { get { return Singleton<PocketPonyLevellingManager>.Instance.GetXpForLevel(Rarity, Level); } }
    public int RequiredXP { get { return Singleton<PocketPonyLevellingManager>.Instance.GetXpForLevel(Rarity, Level + 1); } }

    /// <summary>
    /// XP earned within the pony's level.
    /// </summary>
    public int RelativeCurrentXP { get { return m_Progression.TotalExp - PreviousRequiredXP; } }

    public virtual int Health { get { return m_Health; } }
    public virtual int Power { get { return m_Power; } }
    public virtual int NbOfProjectiles { get { return m_NbOfProjectiles; } }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets the pony: its data, its progression and the stats of its level. An unknown pony leaves it
    /// not existing.
    /// </summary>
    public virtual void Initialize(ePocketPonyId ponyId)
    {
        m_PonyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId);
        if (m_PonyData == null)
        {
            m_Progression = null;
            return;
        }

        m_Progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyId);
        ApplyProgression(m_Progression);
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// The stats at the progression's level: the data's, plus the gains of every level of the rarity up to
    /// that one.
    /// </summary>
    protected virtual void ApplyProgression(PocketPonyProgression progression)
    {
        m_Health = m_PonyData.HP;
        m_Power = m_PonyData.Power;
        m_NbOfProjectiles = m_PonyData.NumberOfProjectiles;

        IList<PocketPonyLevelProgression> levels = Singleton<PocketPonyLevellingManager>.Instance.GetPonyOrderedLevelling(Rarity);
        for (int i = 0; i < levels.Count && levels[i].Level <= progression.Level; ++i)
        {
            m_Health += levels[i].AddedHealth;
            m_Power += levels[i].AddedPower;
            m_NbOfProjectiles += levels[i].AddedProjectiles;
        }
    }
    #endregion
}
