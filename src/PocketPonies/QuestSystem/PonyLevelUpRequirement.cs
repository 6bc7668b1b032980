using System.Collections;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// A goal of levelling ponies up; the quest list marks its quests with the level-up icon. Nothing
    /// in the game reports a level-up to the quests (LevelUpStatistics), so it counts nothing.
    /// </summary>
    public class PonyLevelUpRequirement : BaseQuestRequirement
    {
        public PonyLevelUpRequirement()
        {

        }

        public PonyLevelUpRequirement(Hashtable dataHashtable, int versionNumber) : base(dataHashtable, versionNumber)
        {

        }

        protected override string TargetLabel { get { return "Number of Pony Level-ups"; } }
    }
} // namespace PocketPonies.QuestSystem
