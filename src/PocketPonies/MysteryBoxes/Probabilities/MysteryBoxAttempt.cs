using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;
using PocketPonies.Utilities;

namespace PocketPonies.MysteryBoxes.Probabilities
{
    public class MysteryBoxAttempt : ISerializable, System.IComparable<MysteryBoxAttempt>
    {
        private const string SAVE_KEY_RANK = "Attempt";
        private const string SAVE_KEY_PONYID = "PonyId";
        private const string SAVE_KEY_ELEMENT = "Elements";

        private ePocketPonyId m_ExactPony = ePocketPonyId.NONE;
        private List<string> m_AllowedElements = new List<string>();
        private int m_AssociatedRank;

        public MysteryBoxAttempt() { }

        public MysteryBoxAttempt(Hashtable serializedObject, int serializationVersion)
        {
            Deserialize(serializedObject, serializationVersion);
        }

        public int AttemptNb
        {
            get { return m_AssociatedRank; }
        }

        public int CompareTo(MysteryBoxAttempt other)
        {
            return m_AssociatedRank.CompareTo(other.m_AssociatedRank);
        }

        /// <summary>
        /// Unowned ponies are preferred; an exact pony wins if unowned; otherwise the
        /// allowed-element filter applies, falling back to all unowned ponies if no element
        /// matches.
        /// </summary>
        public void FilterAvailablePonies(ref List<PocketPonyData> availablePonies)
        {
            //Save our existing ponies in case we have to reset.
            List<PocketPonyData> templist = new List<PocketPonyData>(availablePonies);

            //remove all owned ponies from the list
            availablePonies.RemoveAll(x => StoreUtilities.IsPonyUnlocked(x.PonyId));
            if (availablePonies.Count == 0)
            {
                //if we did not find any ponies that are not owned, re-fill our list and return all ponies that are not owned.
                availablePonies = new List<PocketPonyData>(templist);
                FilterAgainstElement(ref availablePonies);
            }
            else
            {
                //If we have exact ponies, filter against that.
                PocketPonyData pony = null;
                if (m_ExactPony != ePocketPonyId.NONE)
                {
                    pony = availablePonies.Find(x => x.PonyId == m_ExactPony);
                }

                if (pony != null)
                {
                    availablePonies.Clear();
                    availablePonies.Add(pony);
                }
                else
                {
                    //If we found any ponies that are not owned, filter by element type
                    FilterAgainstElement(ref availablePonies);

                    //if we did not find any ponies that match the attempt's element type, re-fill our list and return all ponies that are not owned.
                    if (availablePonies.Count == 0)
                    {
                        availablePonies = new List<PocketPonyData>(templist);
                        availablePonies.RemoveAll(x => StoreUtilities.IsPonyUnlocked(x.PonyId));
                    }
                }
            }
        }

        /// <summary>
        /// With no allowed elements, the list is left unchanged.
        /// </summary>
        private void FilterAgainstElement(ref List<PocketPonyData> availablePonies)
        {
            //if there is a element limit, apply that
            if (m_AllowedElements.Count > 0)
            {
                // The index only advances when nothing is removed, so no entry is skipped.
                for (int i = 0; i < availablePonies.Count; )
                {
                    if (!m_AllowedElements.Contains((string)availablePonies[i].Element))
                    {
                        availablePonies.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
        }

        #region ISerializable implementation

        public Hashtable Serialize()
        {
            Hashtable serializedObject = new Hashtable();

            // Level
            serializedObject.Add(SAVE_KEY_RANK, m_AssociatedRank);
            
            // pony Id
            serializedObject.Add(SAVE_KEY_PONYID, m_ExactPony.ToString());

            //element(s)
            serializedObject.Add(SAVE_KEY_ELEMENT, SaveUtilities.ArrayToString(m_AllowedElements.ToArray()));
            
            return serializedObject;
        }


        public void Deserialize(Hashtable serializedObject, int serializationVersion)
        {
            if (serializedObject == null)
            {
                return;
            }

            // Missing keys leave the current values as they are; the pony id defaults to NONE.
            serializedObject.TryGetValue(SAVE_KEY_RANK, ref m_AssociatedRank);

            string acutalPonyName = (string)ePocketPonyId.NONE;
            serializedObject.TryGetValue(SAVE_KEY_PONYID, ref acutalPonyName);

            try
            {
                m_ExactPony = (ePocketPonyId)acutalPonyName;
            }
            catch (System.InvalidCastException e)
            {
                Debug.LogError(acutalPonyName + " is not a valid Pony.\n" + e.ToString());
                m_ExactPony = ePocketPonyId.NONE;
            }

            // Elements are replaced only when the key is present, so older saves without it keep
            // the current list.
            if (serializedObject.ContainsKey(SAVE_KEY_ELEMENT))
            {
                m_AllowedElements = new List<string>();
                string[] keys = SaveUtilities.StringToArray(serializedObject[SAVE_KEY_ELEMENT].ToString());
                for (int i = 0; i < keys.Length; ++i)
                {
                    m_AllowedElements.Add(keys[i]);
                }
            }
        }

        #endregion // ISerializable implementation
    }
}
