using System;
using System.Collections;
using PocketPonies.Utilities;
using TelraTia.JsonUtilities;

/// <summary>
/// One pony's progress, kept in the save data under "&lt;pony&gt;_Progression": its level, its total
/// XP, whether it earns double XP, until when it is fatigued (fainted) and when it was last taken into
/// a challenge. A pony with nothing saved
/// starts at the first level of its rarity.
/// </summary>
public class PocketPonyProgression
{
    private const string SAVE_KEY_FORMAT = "{0}_Progression";
    private const string KEY_LEVEL = "Level";
    private const string KEY_TOTAL_EXP = "TotalExp";
    private const string KEY_EARNS_DOUBLE_XP = "EarnsDoubleXP";
    private const string KEY_FATIGUE_END = "FatigueEnd";
    private const string KEY_LAST_EQUIPPED = "LastEquipped";

    private int m_Level = 0;
    private int m_TotalExp = 0;
    private bool m_EarnsDoubleXP = false;
    /// <summary>
    /// Local time, in ticks, at which the pony stops being fatigued.
    /// </summary>
    private long m_FatigueEnd = 0;
    private long m_LastEquipped = 0;

    public PocketPonyProgression(ePocketPonyId ponyId)
    {
        PonyId = ponyId;
        Hashtable saved = SaveManager.Instance.Load(string.Format(SAVE_KEY_FORMAT, ponyId), string.Empty).hashtableFromJson();
        if (saved != null && saved.TryGetValue(KEY_LEVEL, ref m_Level))
        {
            saved.TryGetValue(KEY_TOTAL_EXP, ref m_TotalExp);
            saved.TryGetValue(KEY_EARNS_DOUBLE_XP, ref m_EarnsDoubleXP);
            saved.TryGetValue(KEY_FATIGUE_END, ref m_FatigueEnd);
            saved.TryGetValue(KEY_LAST_EQUIPPED, ref m_LastEquipped);
        }
        else
        {
            ePocketPonyRarity rarity = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId).Rarity;
            SetLevel(Singleton<PocketPonyLevellingManager>.Instance.GetStartLevelForRarity(rarity), 0);
        }
    }

    #region Properties

    public ePocketPonyId PonyId { get; private set; }

    public int Level { get { return m_Level; } }

    /// <summary>
    /// All the XP earned, counted from zero (the levelling table's RequiredTotalXP).
    /// </summary>
    public int TotalExp { get { return m_TotalExp; } }

    public bool EarnsDoubleXP
    {
        get { return m_EarnsDoubleXP; }
        set { m_EarnsDoubleXP = value; }
    }

    public bool IsFatigued { get { return TimeUtilities.CurrentTime.Ticks < m_FatigueEnd; } }

    /// <summary>
    /// The time the pony still rests; zero once it is not fatigued.
    /// </summary>
    public TimeSpan FatigueTimeLeft
    {
        get { return IsFatigued ? new DateTime(m_FatigueEnd) - TimeUtilities.CurrentTime : TimeSpan.Zero; }
    }

    /// <summary>
    /// Set when a completed diorama revived the pony; not saved.
    /// </summary>
    public bool ForceFatigue { get; set; }

    /// <summary>
    /// The player has picked or looked at the pony since the game started; not saved.
    /// </summary>
    public bool HasBeenSelected { get; set; }

    /// <summary>
    /// Local time, in ticks, at which the pony was last taken into a challenge; 0 if never.
    /// </summary>
    public long LastEquipped { get { return m_LastEquipped; } }

    #endregion

    /// <summary>
    /// Puts the pony at the level, with the level's total XP plus the XP carried over.
    /// </summary>
    public void SetLevel(int level, int xp)
    {
        m_Level = level;
        m_TotalExp = Singleton<PocketPonyLevellingManager>.Instance.GetXpForLevel(level) + xp;
    }

    /// <summary>
    /// The pony faints for the revive time of its level; saved.
    /// </summary>
    public void SetFatigue()
    {
        m_FatigueEnd = (TimeUtilities.CurrentTime + Singleton<PocketPonyLevellingManager>.Instance.GetReviveTimeForProgression(this)).Ticks;
        Save();
    }

    /// <summary>
    /// The pony is revived; saved.
    /// </summary>
    public void ResetFatigue()
    {
        m_FatigueEnd = 0;
        Save();
    }

    /// <summary>
    /// The pony is taken into a challenge now; saved.
    /// </summary>
    public void SetAsEquipped()
    {
        m_LastEquipped = TimeUtilities.CurrentTime.Ticks;
        Save();
    }

    public void Save()
    {
        Hashtable table = new Hashtable();
        table.Add(KEY_LEVEL, m_Level);
        table.Add(KEY_TOTAL_EXP, m_TotalExp);
        table.Add(KEY_EARNS_DOUBLE_XP, m_EarnsDoubleXP);
        table.Add(KEY_FATIGUE_END, m_FatigueEnd);
        table.Add(KEY_LAST_EQUIPPED, m_LastEquipped);
        SaveManager.Instance.Save(string.Format(SAVE_KEY_FORMAT, PonyId), table.toJson());
    }
}
