using System;
using PocketPonies.Discord.Challenge;
using PocketPonies.Discord.Payoff;

namespace PocketPonies.Discord
{
    /// <summary>
    /// The player's progression in the Discord event. The event's timed data is not part of this build,
    /// so the event is never started here. Discord's dialog counters, the play count and the reward tiers
    /// earned are saved through SaveManager.
    /// </summary>
    public class DiscordEventProgression : Singleton<DiscordEventProgression>
    {
        private const string HAS_PLAYED_START_DIALOG_KEY = "Discord_HasPlayedStartDialog";
        private const string START_DIALOG_COUNT_KEY = "Discord_StartDialogCount";
        private const string HAS_PLAYED_REPLAY_DIALOG_KEY = "Discord_HasPlayedReplayDialog";
        private const string REPLAY_DIALOG_COUNT_KEY = "Discord_ReplayDialogCount";
        private const string PLAY_COUNT_KEY = "Discord_PlayCount";
        private const string EARNED_REWARDS_KEY = "Discord_EarnedRewards";

        private bool m_IsEventStarted = false;

        public bool IsEventStarted
        {
            get { return m_IsEventStarted; }
        }

        /// <summary>
        /// Which of the Discord challenge entities the running event places Discord at (counted from 1); 0
        /// while the event places him nowhere, as here, where it never runs.
        /// </summary>
        public int ActiveEntityId
        {
            get { return 0; }
        }

        /// <summary>
        /// The number of times the Discord challenge was played.
        /// </summary>
        public int PlayCount
        {
            get { return SaveManager.Instance.Load(PLAY_COUNT_KEY, 0); }
        }

        /// <summary>
        /// The reward tiers earned so far (the first ones): each pays once.
        /// </summary>
        public int EarnedRewards
        {
            get { return SaveManager.Instance.Load(EARNED_REWARDS_KEY, 0); }
        }

        public bool HasPlayedStartDialog
        {
            get { return SaveManager.Instance.Load(HAS_PLAYED_START_DIALOG_KEY, false); }
            set { SaveManager.Instance.Save(HAS_PLAYED_START_DIALOG_KEY, value); }
        }

        public int DiscordStartDialogCount
        {
            get { return SaveManager.Instance.Load(START_DIALOG_COUNT_KEY, 0); }
            set { SaveManager.Instance.Save(START_DIALOG_COUNT_KEY, value); }
        }

        public bool HasPlayedReplayDialog
        {
            get { return SaveManager.Instance.Load(HAS_PLAYED_REPLAY_DIALOG_KEY, false); }
            set { SaveManager.Instance.Save(HAS_PLAYED_REPLAY_DIALOG_KEY, value); }
        }

        public int DiscordReplayDialogCount
        {
            get { return SaveManager.Instance.Load(REPLAY_DIALOG_COUNT_KEY, 0); }
            set { SaveManager.Instance.Save(REPLAY_DIALOG_COUNT_KEY, value); }
        }
    
        /// <summary>
        /// A Discord challenge ended: one more play, and the tiers it reached for the first time pay their
        /// rewards (bits, gems or mystery boxes), before the payoff screen shows them.
        /// </summary>
        public void OnChallengeCompleted(DiscordMissionData missionData, DiscordPayoffDefinition payoff)
        {
            SaveManager.Instance.Save(PLAY_COUNT_KEY, PlayCount + 1);

            for (int tier = EarnedRewards; tier < payoff.EarnedRewards; tier++)
            {
                Type currencyType;
                int amount = missionData.GetCurrencyReward(tier + 1, out currencyType);
                if (currencyType != null)
                {
                    PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DiscordChallengeReward, amount, currencyType);
                }
            }

            if (payoff.EarnedRewards > EarnedRewards)
            {
                SaveManager.Instance.Save(EARNED_REWARDS_KEY, payoff.EarnedRewards);
            }
        }
    }
}
