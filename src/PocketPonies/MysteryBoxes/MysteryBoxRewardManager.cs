using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.MysteryBoxes
{
    /// <summary>
    /// Keeps the ponies won from mystery boxes, each with the reward object that showed it, until the
    /// ponies screen has revealed them on their dioramas, one after another in the order won.
    /// </summary>
    public class MysteryBoxRewardManager : SingletonComponent<MysteryBoxRewardManager>
    {
        #region Variables

        private Dictionary<ePocketPonyId, DioramaPonyRevealReward> m_PonyRewards = new Dictionary<ePocketPonyId, DioramaPonyRevealReward>();
        private List<ePocketPonyId> m_RewardReveals = new List<ePocketPonyId>();
        private ePocketPonyId m_LastRewardToReveal;

        #endregion

        #region Properties

        public Dictionary<ePocketPonyId, DioramaPonyRevealReward> PonyRewards { get { return m_PonyRewards; } }

        /// <summary>
        /// The pony of the box being opened (set when a box is set up); null when none.
        /// </summary>
        public PocketPonyData MysteryBoxPonyData { get; private set; }

        /// <summary>
        /// Reveals left, the current one included.
        /// </summary>
        public int RemainingRewardReveals { get { return m_RewardReveals.Count; } }

        public ePocketPonyId CurrentRewardId { get { return m_RewardReveals.Count > 0 ? m_RewardReveals[0] : ePocketPonyId.NONE; } }

        public DioramaPonyRevealReward CurrentReward { get { return m_RewardReveals.Count > 0 ? m_PonyRewards[m_RewardReveals[0]] : null; } }

        /// <summary>
        /// The pony of the last box opened, revealed last: the ponies screen opens on its diorama.
        /// </summary>
        public ePocketPonyId LastRewardToReveal { get { return m_LastRewardToReveal; } }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Keeps the reward object (taken out of the box's scene, which closes) for the pony's reveal.
        /// </summary>
        public void AssignReward(ePocketPonyId ponyId, DioramaPonyRevealReward reward, bool isLastReward)
        {
            reward.transform.parent = transform;
            m_PonyRewards[ponyId] = reward;

            if (isLastReward)
            {
                m_LastRewardToReveal = ponyId;
            }
        }

        /// <summary>
        /// Lines up the kept rewards for their reveals, in the order they were won.
        /// </summary>
        public void InitializeRewardReveals()
        {
            m_RewardReveals = new List<ePocketPonyId>(m_PonyRewards.Keys);
        }

        public bool HasReward(ePocketPonyId ponyId)
        {
            return m_PonyRewards.ContainsKey(ponyId);
        }

        /// <summary>
        /// The current reward has been revealed; the next one becomes current.
        /// </summary>
        public void OnRewardRevealed()
        {
            m_RewardReveals.RemoveAt(0);
        }

        /// <summary>
        /// All reveals are over: the reward objects go.
        /// </summary>
        public void ClearRewards()
        {
            foreach (DioramaPonyRevealReward reward in m_PonyRewards.Values)
            {
                Destroy(reward.gameObject);
            }

            m_PonyRewards.Clear();
            m_RewardReveals.Clear();
        }

        #endregion
    }
}
