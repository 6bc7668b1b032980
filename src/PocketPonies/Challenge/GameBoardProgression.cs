using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.Payoff;
using PocketPonies.Discord;
using PocketPonies.Discord.Payoff;
using PocketPonies.Overworld;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The challenge's progress: counts each start of the mission, fills its bar as the level's enemies
    /// leave the board, gathers what the challenge earns (its ChallengePayoffDefinition; the enemies destroyed),
    /// and ends the challenge: after its delay (counted while the board is not paused) it opens the success or
    /// the failed payoff with the payoff's definition. A won mission is completed first (a first completion
    /// starts its payoff in PayoffWrapper). A Discord challenge, won or lost, opens the Discord payoff after
    /// its play is counted and its reward tiers paid. A continue (Reset) calls off a payoff not yet opened.
    /// </summary>
    public class GameBoardProgression : MonoBehaviour
    {
        private const string FLOW_SUCCESS_PAYOFF = "GO_TO_SUCCESS_PAYOFF";
        private const string FLOW_FAILED_PAYOFF = "GO_TO_FAILED_PAYOFF";
        private const string FLOW_DISCORD_PAYOFF = "GO_TO_DISCORD_PAYOFF";
        private const string PARAM_CHALLENGE_DEFINITION = "ChallengeDefinition";

        #region Serialized Members
        [SerializeField]
        private GameBoard m_GameBoard = null;
        [SerializeField]
        private Transform m_Fill = null;
        [SerializeField]
        private float m_PayoffDelay = 1.0f;
        #endregion

        #region Members
        private ChallengeDefinition m_ChallengeDefinition;
        private int m_TotalEnemies;
        private int m_EnemiesGone;
        private int m_EnemiesDestroyed;
        private ChallengePayoffDefinition m_PayoffDefinition;
        private string m_Attempt;
        private Coroutine m_Payoff;
        #endregion

        #region Public Methods
        public void Initialize(ChallengeDefinition challengeDefinition, LevelDataNew levelData)
        {
            m_ChallengeDefinition = challengeDefinition;
            m_TotalEnemies = levelData.TotalEnemies;
            m_EnemiesGone = 0;
            m_EnemiesDestroyed = 0;
            ShowFill();
            m_PayoffDefinition = new ChallengePayoffDefinition();
            m_PayoffDefinition.RegisterGameEvents();

            MissionProgressionData mission = MissionProgressionManager.Instance.GetMissionProgression(challengeDefinition.MissionId);
            mission.Attempts++;
            m_Attempt = mission.Attempts.ToString();
            Telemetry.Challenge_Started(m_Attempt, challengeDefinition.MissionId);

            GameEvents.Register(GameEvent.OnGamePieceRemoved, this);
        }

        public void GoToSuccessPayoff()
        {
            Telemetry.Challenge_Completed(m_Attempt, m_ChallengeDefinition.MissionId);
            StartPayoff(FLOW_SUCCESS_PAYOFF);
        }

        public void GoToFailPayoff()
        {
            Telemetry.Challenge_Failed(m_Attempt, m_ChallengeDefinition.MissionId);
            StartPayoff(FLOW_FAILED_PAYOFF);
        }

        /// <summary>
        /// The challenge goes on: a payoff waiting to open is called off.
        /// </summary>
        public void Reset()
        {
            if (m_Payoff != null)
            {
                StopCoroutine(m_Payoff);
                m_Payoff = null;
            }
        }

        public void CleanCallbacks()
        {
            GameEvents.Unregister(GameEvent.OnGamePieceRemoved, this);
            if (m_PayoffDefinition != null)
            {
                m_PayoffDefinition.UnregisterGameEvents();
            }
        }
        #endregion

        #region Private Methods
        private void StartPayoff(string flowAction)
        {
            Reset();
            m_Payoff = StartCoroutine(OpenPayoff(flowAction));
        }

        private IEnumerator OpenPayoff(string flowAction)
        {
            for (float time = 0.0f; time < m_PayoffDelay; )
            {
                yield return null;
                if (!m_GameBoard.IsPaused && !PauseManager.Instance.IsPaused)
                {
                    time += Time.deltaTime;
                }
            }

            m_Payoff = null;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(PARAM_CHALLENGE_DEFINITION, m_ChallengeDefinition);

            Discord.Challenge.ChallengeDefinition discordChallenge = m_ChallengeDefinition as Discord.Challenge.ChallengeDefinition;
            if (discordChallenge != null)
            {
                DiscordPayoffDefinition discordPayoff = new DiscordPayoffDefinition(m_EnemiesDestroyed, discordChallenge.CurrentMissionData.RewardTiers);
                DiscordEventProgression.Instance.OnChallengeCompleted(discordChallenge.CurrentMissionData, discordPayoff);
                parameters.Add(FlowConstants.PARAMETER_PAYOFF_DEFINITION, discordPayoff);
                flowAction = FLOW_DISCORD_PAYOFF;
            }
            else
            {
                if (flowAction == FLOW_SUCCESS_PAYOFF)
                {
                    CompleteMission();
                }
                m_PayoffDefinition.Complete(m_ChallengeDefinition.PonySlots);
                parameters.Add(FlowConstants.PARAMETER_PAYOFF_DEFINITION, m_PayoffDefinition);
            }

            FlowManager.Instance.TriggerAction(flowAction, parameters, null);
        }

        /// <summary>
        /// The mission is completed; completed for the first time, it is newly completed, counts towards the
        /// avatar's rank and its payoff (the dialog, the rank) is started.
        /// </summary>
        private void CompleteMission()
        {
            MissionProgressionData mission = MissionProgressionManager.Instance.GetMissionProgression(m_ChallengeDefinition.MissionId);
            bool isNew = !mission.IsCompleted;
            mission.IsCompleted = true;
            if (isNew)
            {
                mission.IsNewlyCompleted = true;
                AvatarProgression.Instance.AddToRankProgression();
            }
            PayoffWrapper.Instance.OnMissionCompleted(m_ChallengeDefinition.MissionId, isNew, m_ChallengeDefinition.PonySlots, m_ChallengeDefinition.NPCId);
        }

        private void ShowFill()
        {
            if (m_Fill != null)
            {
                Vector3 scale = m_Fill.localScale;
                scale.x = m_TotalEnemies > 0 ? Mathf.Clamp01((float)m_EnemiesGone / m_TotalEnemies) : 0.0f;
                m_Fill.localScale = scale;
            }
        }

        /// <summary>
        /// An enemy that still counts left the board.
        /// </summary>
        private void OnGamePieceRemoved(object sender, params object[] args)
        {
            Enemy enemy = sender as Enemy;
            if (enemy != null && enemy.CanBeCounted)
            {
                ++m_EnemiesGone;
                ShowFill();
            }
            if (enemy != null && enemy.IsDead)
            {
                ++m_EnemiesDestroyed;
            }
        }
        #endregion
    }
}
