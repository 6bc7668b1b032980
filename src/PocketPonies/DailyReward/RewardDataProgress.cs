namespace PocketPonies.DailyReward
{
    /// <summary>
    /// The state of one reward box of the calendar.
    /// </summary>
    public class RewardDataProgress
    {
        public enum eRewardState
        {
            NOT_AVAILABLE,
            AVAILABLE,
            CLAIMED
        }

        public eRewardState m_RewardState = eRewardState.NOT_AVAILABLE;
    }
}
