/*
 * Collects statistics for one challenge run: the mission Id, the success flag, per-pony counters,
 * and how many enemies were destroyed out of the expected total. StartNewChallenge resets it and
 * creates a PonyStatistic for each selected pony. The game events registered in RegisterGameEvents
 * then feed the counters and push quest updates through QuestWrapper. Handlers create a pony's
 * entry on first sight if that pony was not set up at the start.
 */
using System.Collections.Generic;
using UnityEngine;

using PocketPonies.Challenge;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.QuestSystem
{
    public class ChallengeStatistics : Singleton<ChallengeStatistics>
    {
        private Dictionary<ePocketPonyId, PonyStatistic> m_PonyStatistics = new Dictionary<ePocketPonyId, PonyStatistic>();
        private bool m_IsSuccessful;
        private string m_MissionId = string.Empty;
        /// <summary>
        /// Set by StartNewChallenge; AreAllEnemiesDestroyed compares the kill count against it.
        /// </summary>
        private int m_TotalEnemyCount;
        private int m_EnemyKillCount;

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        public string MissionId
        {
            get
            {
                return m_MissionId;
            }
        }

        public bool IsSuccessful
        {
            get
            {
                return m_IsSuccessful;
            }
        }

        public Dictionary<ePocketPonyId, PonyStatistic> PonyStatistics
        {
            get
            {
                return m_PonyStatistics;
            }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------

        public void RegisterGameEvents()
        {
            // Register for Statistics Events
			GameEvents.Register(GameEvent.OnGamePieceRemoved, this);
			GameEvents.Register(GameEvent.OnSpecialAbilityUsed, this);
			GameEvents.Register(GameEvent.OnPocketPonyFainted, this);
			GameEvents.Register(GameEvent.OnPocketPonyDamaged, this);
        }

        public void UnregisterGameEvents()
        {
            // Unregister for Statistics Events
			GameEvents.Unregister(GameEvent.OnGamePieceRemoved, this);
			GameEvents.Unregister(GameEvent.OnSpecialAbilityUsed, this);
			GameEvents.Unregister(GameEvent.OnPocketPonyFainted, this);
			GameEvents.Unregister(GameEvent.OnPocketPonyDamaged, this);
        }

        /// <summary>
        /// selectedPonies and boosts are read by the same index, so boosts must be at least as long
        /// as selectedPonies, and slots holding NONE are skipped. A pony Id listed twice makes
        /// Dictionary.Add throw.
        /// </summary>
        public void StartNewChallenge(string missionId, List<string> selectedPonies, List<string> boosts, int enemyCount, bool wasContinued)
        {
            // clear all statistics
            Reset();

            m_MissionId = missionId;

            // setup new ponies
            for (int i = 0; i < selectedPonies.Count; ++i)
            {
                if (selectedPonies[i] != (string)ePocketPonyId.NONE)
                {
                    m_PonyStatistics.Add((ePocketPonyId)selectedPonies[i], CreatePonyStatistic((ePocketPonyId)selectedPonies[i], (eBoostType)boosts[i]));
                }
            }

            // Reset leaves the enemy counters alone, so they are set here explicitly.
            m_EnemyKillCount = 0;
            m_TotalEnemyCount = enemyCount;
            // Also has QuestManager reset the requirements of active quests that count per
            // challenge.
            Singleton<QuestManager>.Instance.ResetActiveQuestsPerChallengeRequirements();
        }

        public void SetSuccess(bool isSuccess)
        {
            m_IsSuccessful = isSuccess;
        }

        /// <summary>
        /// Clears the mission, ponies and success flag, but not the enemy counters;
        /// QuestWrapper.ResetStatistics calls this after quests are updated.
        /// </summary>
        public void Reset()
        {
            m_MissionId = string.Empty;
            m_PonyStatistics.Clear();
            m_IsSuccessful = false;
        }

        public bool AreAllEnemiesDestroyed()
        {
            // With an enemy count of 0 this is true at once; with 5 it turns true on the fifth
            // enemy kill.
            return (m_EnemyKillCount >= m_TotalEnemyCount);
        }
        // --------------------------------------------------------------------
        // Protected Methods
        // --------------------------------------------------------------------

        protected override void Initialize()
        {
            base.Initialize();
            Reset();
        }

        // --------------------------------------------------------------------
        // Private Methods
        // --------------------------------------------------------------------

        private void OnGamePieceRemoved(object sender, params object[] args)
        {
			IDamageable damageableObject = sender as IDamageable;
			GamePieceBase gamePiece = sender as GamePieceBase;
			// Only dead pieces count; a piece removed while still alive is ignored.
			if (damageableObject != null && damageableObject.IsDead)
            {
				if (gamePiece != null) {
					// The kill counts only if the piece's Id maps to EnemyData in
					// GamePieceManager, yet the destroyed-piece quests below are updated for any
					// dead game piece.
					EnemyData enemyData = GamePieceManager.Instance.GetGamePieceData(gamePiece.Id) as EnemyData;
					if (enemyData != null) {
		                ++m_EnemyKillCount;
					}

					QuestWrapper.UpdateQuests<DestroyedGamePieceRequirement>(gamePiece);
					Singleton<QuestManager>.Instance.UpdateNotifications();
                }
            }
        }
        
        private void OnSpecialAbilityUsed(object sender, params object[] args)
        {
            // The pony comes from the first event argument, unlike the faint and damage events,
            // which pass it as the sender.
            PonyController pony = (args.Length > 0) ? (args[0] as PonyController) : null;
            if (pony != null)
            {
                if (!m_PonyStatistics.ContainsKey(pony.PonyId))
                {
                    m_PonyStatistics.Add(pony.PonyId, CreatePonyStatistic(pony.PonyId, pony.Boost));
                }

                m_PonyStatistics[pony.PonyId].OnSpecialEvent();

                // The true value fills the leading bool that
                // SpecialRequirement.UpdateCompletionRatio checks before adding special counts.
                QuestWrapper.UpdateQuests<SpecialRequirement>(true);
            }
        }

        private void OnPocketPonyFainted(object sender, params object[] args)
        {
            var pony = sender as PonyController;
            if (pony != null)
            {
                if (!m_PonyStatistics.ContainsKey(pony.PonyId))
                {
                    m_PonyStatistics.Add(pony.PonyId, CreatePonyStatistic(pony.PonyId, pony.Boost));
                }

                m_PonyStatistics[pony.PonyId].OnFaintEvent();
            }
        }

        private void OnPocketPonyDamaged(object sender, params object[] args)
        {
            PonyController pony = sender as PonyController;
            if (pony != null)
            {
                if (!m_PonyStatistics.ContainsKey(pony.PonyId))
                {
                    m_PonyStatistics.Add(pony.PonyId, CreatePonyStatistic(pony.PonyId, pony.Boost));
                }

                // The damage amount must arrive as a boxed int in args[0]; any other type makes
                // the cast throw.
                m_PonyStatistics[pony.PonyId].OnDamageTakenEvent((int)args[0]);
            }
        }

        private PonyStatistic CreatePonyStatistic(ePocketPonyId ponyId, eBoostType boostType)
        {
            // PonyData is looked up from PocketPonyDataManager by Id.
            return new PonyStatistic()
            {
                Boost = boostType,
                PonyData = PocketPonyDataManager.Instance.GetPonyData(ponyId)
            };
        }
    }
} // namespace PocketPonies.QuestSystem
