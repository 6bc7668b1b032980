using UnityCommon.Tools;

/// <summary>
/// The avatar's progress through its group of ranks (up to the next master's rank): completed missions
/// since the last master's rank against those the group needs.
/// </summary>
public class AvatarProgressBar : ProgressBar
{
    public void Initialize(int numCompletedLevels)
    {
        int groupStart = 0;
        System.Collections.Generic.IList<AvatarProgressionData> group = Singleton<AvatarProgression>.Instance.GetCurrentRankGroup(numCompletedLevels, ref groupStart);
        int groupEnd = group.Count > 0 ? group[group.Count - 1].RequirementForRank : groupStart;
        Initialize(groupEnd - groupStart, null, numCompletedLevels - groupStart);
    }
}
