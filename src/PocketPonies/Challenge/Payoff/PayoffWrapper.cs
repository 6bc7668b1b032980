/*
 * Keeps the persistent record of a mission's payoff: the newly completed mission awaiting its
 * dialog and avatar-progression moments, its NPC, the last played mission, the pony ids used in
 * each of three slots and how many were locked. OnMissionCompleted fills this in and the moment
 * setters mark steps as seen; once both are seen, Clean moves the pending mission to the last
 * played id. Every change writes the whole state as JSON under one save key, and Initialize loads
 * it back, dropping a pending payoff whose mission is no longer newly completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;
using PocketPonies.Overworld;
using PocketPonies.Utilities;

namespace PocketPonies.Challenge.Payoff
{
    public class PayoffWrapper : Singleton<PayoffWrapper>, ISerializable
    {
        /// <summary>
        /// Save keys for the three pony slots, indexed like m_LastPlayedPonies; the loops here are
        /// fixed at three and rely on this length.
        /// </summary>
        static readonly string[] PARAM_PONIES_SLOTS = new string[]
        {
            "LeftSlottedPonies",
            "CentreSlottedPonies",
            "RightSlottedPonies"
        };

        private const string SAVE_KEY_PAYOFF_WRAPPER = "CurrentPayoff";

        /// <summary>
        /// Written on every save and read back on load, though Deserialize does not branch on it.
        /// </summary>
        private const string PARAM_SERIALIZATION = "Ver";
        private const int SERIALIZATION_VERSION = 0;

        private const string PARAM_LAST_MISSION_ID = "PreviousId";
        private const string PARAM_MISSION_ID = "Id";
        private const string PARAM_DIALOG = "Dialog";
        private const string PARAM_PROGRESSION = "Progression";
        private const string PARAM_NPC_ID = "NPCId";
        private const string PARAM_RENTAL_COUNT = "RentalCalls";

        private string m_LastPlayedMissionId = string.Empty;
        private string m_MissionId = string.Empty;
        private bool m_HasSeenDialog;
        private bool m_HasSeenProgression;
        private eOverworldNPCId m_NPCId = eOverworldNPCId.NONE;
        /// <summary>
        /// Three lists, one per slot; null before the first completion or after Reset, in which
        /// case Serialize writes no slot keys.
        /// </summary>
        private List<string>[] m_LastPlayedPonies;
        private int m_RentalCount;

        public bool HasPayoff
        {
            get { return !string.IsNullOrEmpty(m_MissionId); }
        }

        /// <summary>
        /// Id of the last mission used for payoff. It is also used in case the player does a non first time completion
        /// </summary>
        public string LasPlayedMissionId
        {
            get { return m_LastPlayedMissionId; }
        }

        public List<string>[] LastPlayedPonies
        {
            get { return m_LastPlayedPonies; }
        }

        public int RentalCount
        {
            get { return m_RentalCount; }
        }

        /// <summary>
        /// Mission that is in transit. If no payoff active, will be empty
        /// </summary>
        public string MissionId
        {
            get { return m_MissionId; }
        }

        /// <summary>
        /// Flags to know if a moment has been reached.
        /// </summary>
        public bool HasSeenDialog
        { 
            get { return m_HasSeenDialog; }
            set { SetMoment(value, ref m_HasSeenDialog); } 
        }
        public bool HasSeenAvatarProgression
        { 
            get { return m_HasSeenProgression; }
            set { SetMoment(value, ref m_HasSeenProgression); }
        }
        

        /// <summary>
        /// NPC of the completed mission
        /// </summary>
        public eOverworldNPCId NPCId
        {
            get { return m_NPCId; }
        }
        
        /// <summary>
        /// isNew starts a fresh payoff: Clean first moves any still pending mission into the last
        /// played id, then the new id becomes pending with both moments unseen. A repeat completion
        /// leaves a pending payoff alone and only updates the last played id. In both cases the
        /// NPC, slot ponies and rental count are replaced and saved.
        /// </summary>
        public void OnMissionCompleted(string missionId, bool isNew, List<PonySlot> ponySlots, eOverworldNPCId npcId )
        {
            if (isNew)
            {
                // On first play, create new entry
                Clean();
                m_MissionId = missionId;
            }
            else
            {
                // On subsequent plays, register as last played mission
                m_LastPlayedMissionId = missionId;
            }

            m_RentalCount = 0;
            m_NPCId = npcId;
            m_LastPlayedPonies = new List<string>[3];
            for (int i = 0; i < 3; i++)
            {
                m_LastPlayedPonies[i] = new List<string>();
                // Slots beyond the provided count get a single NONE entry; entries past the third
                // slot are ignored.
                if ( ponySlots.Count > i )
                {
                
                    // Ids are copied in reverse, so a slot holding a, b, c is stored as c, b, a.
                    // Each id that is not NONE and not unlocked counts as a rental, so one locked
                    // pony in each of two slots gives 2.
                    for ( int j = ponySlots[i].PonyIds.Count-1; j >= 0 ; j-- )
                    {
                        m_LastPlayedPonies[i].Add(ponySlots[i].PonyIds[j]);
                        if (ponySlots[i].PonyIds[j] != (string) ePocketPonyId.NONE && !StoreUtilities.IsPonyUnlocked((ePocketPonyId) ponySlots[i].PonyIds[j]) )
                        {
                            m_RentalCount++;
                        }
                    }
                }
                else 
                {
                    m_LastPlayedPonies[i].Add((string)ePocketPonyId.NONE);
                }
            }
            
            Save();
        }

        /// <summary>
        /// Unlike Clean, also clears the last played mission, ponies and rental count; ponies saved
        /// as null come back on load as three single-NONE slots.
        /// </summary>
        public void Reset()
        {
            Clean();
            m_LastPlayedMissionId = String.Empty;
            m_LastPlayedPonies = null;
            m_RentalCount = 0;
            Save();
        }

        /// <summary>
        /// Moments change only while a payoff is pending and only from false to true; setting false
        /// or setting an already true flag does nothing and saves nothing.
        /// </summary>
        private void SetMoment( bool value, ref bool moment )
        {
            if (HasPayoff)
            {
                // We do not allow moments to be untriggered
                if ( value && !moment )
                {
                    moment = value;
                    OnMomentTriggered();
                }
            }
        }

        /// <summary>
        /// Saves after every new moment; the second moment also clears the pending payoff before
        /// the save.
        /// </summary>
        private void OnMomentTriggered()
        {
            // If all moments are reached, the payoff is done and we can remove the currentMissionId.
            if (m_HasSeenDialog && m_HasSeenProgression)
            {
                Clean();
            }

            Save();
        }

        // This actually preserves the current MissionId for pony restoration on a repeat.
        private void Clean()
        {
            // Ponies and rental count are left untouched.
            m_LastPlayedMissionId = m_MissionId;
            m_MissionId = string.Empty;
            m_HasSeenDialog = false;
            m_HasSeenProgression = false;
            m_NPCId = eOverworldNPCId.NONE;
        }

        #region Persistence
        private void Save()
        {
            string saveString = Serialize().toJson();
            SaveManager.Instance.Save(SAVE_KEY_PAYOFF_WRAPPER, saveString);
        }

        /// <summary>
        /// An empty saved string means nothing was saved, so the field defaults stay.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            string jsonString = SaveManager.Instance.Load(SAVE_KEY_PAYOFF_WRAPPER, string.Empty);

            if (!string.IsNullOrEmpty(jsonString))
            {
                Deserialize(jsonString.hashtableFromJson());

                if (HasPayoff)
                {
                    MissionProgressionData progressionData = Singleton<MissionProgressionManager>.Instance.GetMissionProgression(m_MissionId);
                    // Unlike Clean, this clears the pending mission without copying it to the last
                    // played id, keeps the loaded NPC, and does not save, so the stored entry
                    // stays until the next save.
                    if (!progressionData.IsNewlyCompleted)
                    {
                        // If the payoff is initialized but the mission is not new, that means there was a crash before the payoff finished.
                        // We can happily assure that the progression did support the mission and the Rewards were redeemed.
                        m_MissionId = string.Empty;
                        m_HasSeenDialog = false;
                        m_HasSeenProgression = false;
                    }
                }
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// The NPC is stored by name; slot lists are turned into strings by
        /// SaveUtilities.ListToString.
        /// </summary>
        public Hashtable Serialize()
        {
            Hashtable result = new Hashtable();
            result.Add(PARAM_SERIALIZATION, SERIALIZATION_VERSION);
            result.Add(PARAM_MISSION_ID, m_MissionId);
            result.Add(PARAM_LAST_MISSION_ID, m_LastPlayedMissionId);
            result.Add(PARAM_DIALOG, m_HasSeenDialog);
            result.Add(PARAM_PROGRESSION, m_HasSeenProgression);
            result.Add(PARAM_NPC_ID, m_NPCId.ToString());

            if (m_LastPlayedPonies != null)
            {
                for ( int i = 0; i < 3; i++ )
                {
                    result.Add(PARAM_PONIES_SLOTS[i], PocketPonies.Utilities.SaveUtilities.ListToString(m_LastPlayedPonies[i]));
                }
            }

            result.Add(PARAM_RENTAL_COUNT, m_RentalCount);
            
            return result;
        }

        /// <summary>
        /// The version argument is not used here. The NPC is read only when its key exists. Slot
        /// lists are always rebuilt as three lists, a missing slot key giving one NONE entry, so
        /// after any load LastPlayedPonies is never null.
        /// </summary>
        public void Deserialize(Hashtable serializedObject, int serializationVersion)
        {
            serializedObject.TryGetValue(PARAM_MISSION_ID, ref m_MissionId);
            serializedObject.TryGetValue(PARAM_LAST_MISSION_ID, ref m_LastPlayedMissionId);
            serializedObject.TryGetValue(PARAM_DIALOG, ref m_HasSeenDialog);
            serializedObject.TryGetValue(PARAM_PROGRESSION, ref m_HasSeenProgression);

            if ( serializedObject.ContainsKey(PARAM_NPC_ID) )
            {
                string npcIdString = serializedObject[PARAM_NPC_ID].ToString();
                m_NPCId = (eOverworldNPCId) npcIdString;
            }

            m_LastPlayedPonies = new List<string>[3];
            // One string reused across iterations; it is read only when TryGetValue reports the
            // key present.
            string lastPlayedPoniesString = String.Empty;
            for (int i = 0; i < 3; i++)
            {
                m_LastPlayedPonies[i] = new List<string>();
                if (serializedObject.TryGetValue(PARAM_PONIES_SLOTS[i], ref lastPlayedPoniesString))
                {
                    m_LastPlayedPonies[i] = PocketPonies.Utilities.SaveUtilities.StringToList(lastPlayedPoniesString);
                }
                else
                {
                    m_LastPlayedPonies[i].Add((string)ePocketPonyId.NONE);
                }
            }

            serializedObject.TryGetValue(PARAM_RENTAL_COUNT, ref m_RentalCount);
        }

        /// <summary>
        /// Reads the version with a default of 0 and passes it on.
        /// </summary>
        private void Deserialize(Hashtable serializedObject)
        {
            int serializationVersion = 0;
            serializedObject.TryGetValue(PARAM_SERIALIZATION, ref serializationVersion);
            Deserialize(serializedObject, serializationVersion);
        }
        #endregion
    }
}
