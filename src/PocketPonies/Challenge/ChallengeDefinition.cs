using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Overworld;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// What a challenge is played with: its mission and where it was started, the ponies and boosts
    /// chosen for it and one slot per chosen pony. A debug challenge (set up in a scene) names its
    /// mission and may set the ponies' levels.
    /// </summary>
    [System.Serializable]
    public class ChallengeDefinition
    {
        /// <summary>
        /// One boost for each pony of the team.
        /// </summary>
        public const int MAX_EQUIPPABLE_BOOSTS = 3;

        [SerializeField]
        private string m_MissionId = string.Empty;
        [SerializeField]
        private List<string> m_SelectedPonies = new List<string>();
        [SerializeField]
        private List<string> m_SelectedBoosts = new List<string>();
        [SerializeField]
        private List<int> m_PonyLevels = new List<int>();

        private eLocationId m_LocationId = eLocationId.NONE;
        private eOverworldNPCId m_NPCId = eOverworldNPCId.NONE;
        private MissionData m_MissionData;
        private List<PonySlot> m_PonySlots = new List<PonySlot>();
        private bool m_IsDebug;

        #region Getters
        public string MissionId { get { return m_MissionId; } }
        public eLocationId LocationId { get { return m_LocationId; } }
        public eOverworldNPCId NPCId { get { return m_NPCId; } }
        public MissionData CurrentMissionData { get { return m_MissionData; } }
        public List<string> LevelDataIds { get { return m_MissionData.LevelDataIds; } }
        public List<PonySlot> PonySlots { get { return m_PonySlots; } }
        /// <summary>
        /// Levels forced on the ponies, by slot, in a debug challenge (0: the pony's own level).
        /// </summary>
        public List<int> PonyLevels { get { return m_PonyLevels; } }
        public bool IsDebug { get { return m_IsDebug; } }

        /// <summary>
        /// Pony ids by slot (NONE for an empty slot); setting them makes a fresh slot for each.
        /// </summary>
        public List<string> SelectedPonies
        {
            get { return m_SelectedPonies; }
            set
            {
                m_SelectedPonies = value;
                m_PonySlots = m_SelectedPonies.ConvertAll(ponyId => new PonySlot(ponyId));
            }
        }

        /// <summary>
        /// Boost ids by pony slot (NONE where no boost is used).
        /// </summary>
        public List<string> SelectedBoosts
        {
            get { return m_SelectedBoosts; }
            set { m_SelectedBoosts = value; }
        }
        #endregion

        #region Public Methods
        public static ChallengeDefinition CreateChallenge(eLocationId locationId, eOverworldNPCId npcId, MissionData missionData, List<string> selectedPonies, List<string> selectedBoosts)
        {
            ChallengeDefinition challenge = new ChallengeDefinition();
            challenge.Setup(locationId, npcId, missionData, selectedPonies, selectedBoosts);
            return challenge;
        }

        /// <summary>
        /// Readies a challenge set up in a scene: its mission's data and a slot for each pony.
        /// </summary>
        public void InitializeAsDebug()
        {
            m_IsDebug = true;
            m_MissionData = MissionDataManager.Instance.GetMissionData(m_MissionId);
            SelectedPonies = m_SelectedPonies;
        }
        #endregion

        #region Protected Methods
        protected void Setup(eLocationId locationId, eOverworldNPCId npcId, MissionData missionData, List<string> selectedPonies, List<string> selectedBoosts)
        {
            m_LocationId = locationId;
            m_NPCId = npcId;
            m_MissionData = missionData;
            m_MissionId = missionData.MissionId;
            SelectedPonies = selectedPonies;
            m_SelectedBoosts = selectedBoosts;
        }
        #endregion
    }
}
