using System.Collections;
using PocketPonies.Overworld;
using TelraTia.JsonUtilities;

/// <summary>
/// One avatar rank: the completed missions it needs, the box it rewards, its master and name.
/// </summary>
public class AvatarProgressionData
{
    private const string KEY_REQUIREMENT = "RequirementForRank";
    private const string KEY_REWARD = "Reward";
    private const string KEY_MASTER = "Master";
    private const string KEY_IS_START_OF_NEW_PROGRESSION = "IsStartOfNewProgression";
    private const string KEY_LOCALIZED_NAME = "LocalizedNameKey";

    private int m_RequirementForRank = 0;
    private string m_Reward = eMysteryBoxType.NONE;
    private string m_Master = eOverworldNPCId.NONE;
    private bool m_IsStartOfNewProgression = false;
    private string m_LocalizedNameKey = string.Empty;

    public AvatarProgressionData(Hashtable config, int version)
    {
        config.TryGetValue(KEY_REQUIREMENT, ref m_RequirementForRank);
        config.TryGetValue(KEY_REWARD, ref m_Reward);
        config.TryGetValue(KEY_MASTER, ref m_Master);
        config.TryGetValue(KEY_IS_START_OF_NEW_PROGRESSION, ref m_IsStartOfNewProgression);
        config.TryGetValue(KEY_LOCALIZED_NAME, ref m_LocalizedNameKey);
    }

    #region Properties

    public int RequirementForRank { get { return m_RequirementForRank; } }

    public eMysteryBoxType Reward { get { return m_Reward; } }

    public eOverworldNPCId Master { get { return m_Master; } }

    public bool IsStartOfNewProgression { get { return m_IsStartOfNewProgression; } }

    public string LocalizedNameKey { get { return m_LocalizedNameKey; } }

    /// <summary>
    /// 1-based position in the ranks ordered by requirement; set when the ranks are loaded.
    /// </summary>
    public int RankNumber { get; set; }

    #endregion
}
