using System;
using System.Collections.Generic;
using PocketPonies.MysteryBoxes.Probabilities;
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
        private List<KeyValuePair<ePocketPonyId, DioramaPonyRevealReward>> m_WonRewards = new List<KeyValuePair<ePocketPonyId, DioramaPonyRevealReward>>();
        private List<KeyValuePair<ePocketPonyId, DioramaPonyRevealReward>> m_RewardReveals = new List<KeyValuePair<ePocketPonyId, DioramaPonyRevealReward>>();
        private ePocketPonyId m_LastRewardToReveal;

        #endregion

        #region Properties

        /// <summary>
        /// The last reward object won for each pony.
        /// </summary>
        public Dictionary<ePocketPonyId, DioramaPonyRevealReward> PonyRewards { get { return m_PonyRewards; } }

        /// <summary>
        /// The pony of the box being opened (set when a box is set up); null when none.
        /// </summary>
        public PocketPonyData MysteryBoxPonyData { get; private set; }

        /// <summary>
        /// Reveals left, the current one included.
        /// </summary>
        public int RemainingRewardReveals { get { return m_RewardReveals.Count; } }

        public ePocketPonyId CurrentRewardId { get { return m_RewardReveals.Count > 0 ? m_RewardReveals[0].Key : ePocketPonyId.NONE; } }

        public DioramaPonyRevealReward CurrentReward { get { return m_RewardReveals.Count > 0 ? m_RewardReveals[0].Value : null; } }

        /// <summary>
        /// Whether a reveal left, the current one included, is of a pony that matches.
        /// </summary>
        public bool HasRewardReveal(Predicate<ePocketPonyId> match)
        {
            return m_RewardReveals.Exists(reveal => match(reveal.Key));
        }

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
        /// Sets up the next box to open: the given pony's (bought, or a quest's reward), else a pony drawn
        /// from the first kind of box held; with neither there is no box (MysteryBoxPonyData null).
        /// </summary>
        public void SetupMysteryBox(ePocketPonyId ponyId)
        {
            MysteryBoxPonyData = null;

            if (ponyId != null)
            {
                MysteryBoxPonyData = PocketPonyDataManager.Instance.GetPonyData(ponyId);
                return;
            }

            eMysteryBoxType boxType = eMysteryBoxType.ALL.Find(type => MysteryBoxCurrencyManager.GetFundsAmount(type) > 0);
            if (boxType != null)
            {
                MysteryBoxPonyData = Singleton<MysteryBoxProbabilityManager>.Instance.GetNextReward(boxType);
            }
        }

        /// <summary>
        /// Keeps the reward object (taken out of the box's scene, which closes) for the pony's reveal.
        /// </summary>
        public void AssignReward(ePocketPonyId ponyId, DioramaPonyRevealReward reward, bool isLastReward)
        {
            reward.transform.parent = transform;
            m_PonyRewards[ponyId] = reward;
            m_WonRewards.Add(new KeyValuePair<ePocketPonyId, DioramaPonyRevealReward>(ponyId, reward));

            if (isLastReward)
            {
                m_LastRewardToReveal = ponyId;
            }
        }

        /// <summary>
        /// Lines up the kept rewards for their reveals, in the order they were won (a pony won twice
        /// is revealed twice).
        /// </summary>
        public void InitializeRewardReveals()
        {
            m_RewardReveals = new List<KeyValuePair<ePocketPonyId, DioramaPonyRevealReward>>(m_WonRewards);
        }

        /// <summary>
        /// Whether the pony waits for its reveal: won, or held by the box being opened.
        /// </summary>
        public bool HasReward(ePocketPonyId ponyId)
        {
            return m_PonyRewards.ContainsKey(ponyId) || (MysteryBoxPonyData != null && MysteryBoxPonyData.PonyId == ponyId);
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
            foreach (KeyValuePair<ePocketPonyId, DioramaPonyRevealReward> reward in m_WonRewards)
            {
                Destroy(reward.Value.gameObject);
            }

            m_PonyRewards.Clear();
            m_WonRewards.Clear();
            m_RewardReveals.Clear();
        }

        #endregion
    }
}
