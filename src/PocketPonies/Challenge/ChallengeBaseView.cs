using System.Collections.Generic;
using UnityEngine;
using PocketPonies.QuestSystem;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The challenge screen: it starts the board from the ChallengeDefinition it is opened with (or, when
    /// the battle of that mission was saved, restores it) and plays once open. The board is paused while
    /// another view is over it; coming back from a call for backup swaps the fainted pony, and from a
    /// revive revives it; a call for backup is told the mission and the ponies on the board. The saved state is
    /// kept across views (for the prep, the backup and the payoff);
    /// its battle is dropped when the challenge goes to its payoff.
    /// </summary>
    public class ChallengeBaseView : View
    {
        #region Constants
        private const string PARAM_CHALLENGE_DEFINITION = "ChallengeDefinition";
        private const string PARAM_FAINTED_PONY = "FAINTED_PONY";
        private const string PARAM_SWAP_PONY = "SWAP_PONY";
        private const string PARAM_REVIVED_PONY = "PonyId";
        private const string FLOW_SUCCESS_PAYOFF = "GO_TO_SUCCESS_PAYOFF";
        private const string FLOW_FAILED_PAYOFF = "GO_TO_FAILED_PAYOFF";
        private const string FLOW_CALL_FOR_BACKUP = "GO_TO_CALL_FOR_BACKUP";
        private const string PARAM_ACTIVE_PONIES = "ACTIVE_PONIES";
        private const string PARAM_CHALLENGE_NAME = "CHALLENGE_NAME";
        #endregion

        #region Serialized Members
        [SerializeField]
        private GameBoard m_GameBoard = null;
        #endregion

        #region Members
        private static SaveState s_SaveState;
        private ChallengeDefinition m_ChallengeDefinition;
        #endregion

        #region Properties
        public static SaveState SaveState { get { return s_SaveState; } }
        #endregion

        #region Static Methods
        public static void RemoveSave()
        {
            if (s_SaveState != null)
            {
                Object.Destroy(s_SaveState);
            }
            s_SaveState = null;
        }
        #endregion

        #region View Overrides
        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);

            m_ChallengeDefinition = (ChallengeDefinition)m_Parameters[PARAM_CHALLENGE_DEFINITION];
            bool isSaved = s_SaveState != null && s_SaveState.Turn != null && s_SaveState.Challenge.MissionId == m_ChallengeDefinition.MissionId;
            if (isSaved)
            {
                m_ChallengeDefinition = s_SaveState.Challenge;
                for (int i = 0; i < s_SaveState.Ponies.Count && i < m_ChallengeDefinition.PonySlots.Count; ++i)
                {
                    m_ChallengeDefinition.PonySlots[i] = s_SaveState.Ponies[i].PonySlot;
                }
            }
            else
            {
                RemoveSave();
                s_SaveState = ScriptableObject.CreateInstance<SaveState>();
                s_SaveState.Challenge = m_ChallengeDefinition;
            }

            m_GameBoard.Initialize(m_ChallengeDefinition);
            if (isSaved)
            {
                m_GameBoard.LoadFromSave(s_SaveState);
                m_GameBoard.TurnContext.LoadFromSave(s_SaveState.Turn);
            }
            else
            {
                // A kept battle goes on with the statistics it had.
                ChallengeStatistics.Instance.StartNewChallenge(m_ChallengeDefinition.MissionId, m_ChallengeDefinition.SelectedPonies,
                    m_ChallengeDefinition.SelectedBoosts, m_GameBoard.TurnContext.LevelData.TotalEnemies, false);
            }
            ChallengeStatistics.Instance.RegisterGameEvents();
        }

        public override void CloseView(Dictionary<string, object> parameters)
        {
            ChallengeStatistics.Instance.UnregisterGameEvents();
            m_GameBoard.StopAmbiance();
            m_GameBoard.CleanCallbacks();
            m_GameBoard.CleanAssets();
            base.CloseView(parameters);
        }

        public override void LoseFocus(Dictionary<string, object> parameters)
        {
            m_GameBoard.OnPause();
            base.LoseFocus(parameters);
        }

        public override void GainFocus(Dictionary<string, object> parameters)
        {
            m_GameBoard.OnResume();

            if (parameters != null && parameters.ContainsKey(PARAM_FAINTED_PONY) && parameters.ContainsKey(PARAM_SWAP_PONY))
            {
                GameEvents.Fire(GameEvent.ActionSwapPony, this, parameters[PARAM_FAINTED_PONY], parameters[PARAM_SWAP_PONY]);
            }
            else if (parameters != null && parameters.ContainsKey(PARAM_REVIVED_PONY))
            {
                RevivePony(parameters[PARAM_REVIVED_PONY].ToString());
            }

            base.GainFocus(parameters);
        }

        public override bool OnTriggerAction(string actionKey, Dictionary<string, object> parameters)
        {
            if ((actionKey == FLOW_SUCCESS_PAYOFF || actionKey == FLOW_FAILED_PAYOFF) && s_SaveState != null)
            {
                s_SaveState.Turn = null;
            }
            else if (actionKey == FLOW_CALL_FOR_BACKUP && parameters != null)
            {
                // The backup is called for a mission, and never offers a pony already on the board.
                List<string> activePonies = new List<string>();
                foreach (PonyController pony in m_GameBoard.PonyControllers)
                {
                    if (pony.Exists)
                    {
                        activePonies.Add(pony.PonyId);
                    }
                }
                parameters[PARAM_ACTIVE_PONIES] = activePonies;
                parameters[PARAM_CHALLENGE_NAME] = m_ChallengeDefinition.MissionId;
            }
            return base.OnTriggerAction(actionKey, parameters);
        }

        protected override void OnViewOpened()
        {
            base.OnViewOpened();
            m_GameBoard.StartPlaying(true);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Keeps the battle as it is now: the ponies and the turn.
        /// </summary>
        public void SaveCurrentState()
        {
            if (s_SaveState == null)
            {
                s_SaveState = ScriptableObject.CreateInstance<SaveState>();
            }

            s_SaveState.Challenge = m_ChallengeDefinition;
            s_SaveState.Ponies.Clear();
            m_GameBoard.SaveCurrentState(ref s_SaveState);

            SaveState.TurnContextInfo turnInfo = ScriptableObject.CreateInstance<SaveState.TurnContextInfo>();
            m_GameBoard.TurnContext.SaveCurrentState(ref turnInfo);
            s_SaveState.Turn = turnInfo;
        }
        #endregion

        #region Private Methods
        private void RevivePony(string ponyId)
        {
            for (int i = 0; i < m_GameBoard.PonyControllers.Count; ++i)
            {
                if (m_GameBoard.PonyControllers[i].Exists && m_GameBoard.PonyControllers[i].PonyId == ponyId)
                {
                    m_GameBoard.PonyControllers[i].Revive();
                    m_GameBoard.Continue();
                    return;
                }
            }
        }
        #endregion
    }
}
