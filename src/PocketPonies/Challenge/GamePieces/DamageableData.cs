/*
 * Holds the per-level progression of a damageable piece and carries it through copying and
 * hashtable serialization. It is stored as a list of per-level hashtables under one key, whose
 * order gives the level index.
 */
using System.Collections;
using System.Collections.Generic;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Data of a piece that takes damage: its values for each level ("Progression", first level first).
    /// </summary>
    [System.Serializable]
    public class DamageableData : GamePieceData
    {
        private const string SAVE_KEY_PROGRESSION = "Progression";

        private List<DamageableProgressionData> m_Progression = new List<DamageableProgressionData>();

        public List<DamageableProgressionData> Progression { get { return m_Progression; } }

        public override void CopyData(GamePieceData originalData)
        {
            base.CopyData(originalData);

            DamageableData damageable = originalData as DamageableData;
            if (damageable != null)
            {
                // A new list, so adding or removing levels on the copy leaves the original list
                // unchanged.
                m_Progression = new List<DamageableProgressionData>(damageable.m_Progression);
            }
        }

        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();

            ArrayList progression = new ArrayList();
            for (int i = 0; i < m_Progression.Count; ++i)
            {
                progression.Add(m_Progression[i].Serialize());
            }
            hashtable.Add(SAVE_KEY_PROGRESSION, progression);

            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            base.Deserialize(hashtable, serializationVersion);

            // A missing or non-list entry, or a null hashtable, keeps the current progression; a
            // present one replaces it entirely rather than merging.
            ArrayList progression = hashtable != null ? hashtable[SAVE_KEY_PROGRESSION] as ArrayList : null;
            if (progression != null)
            {
                m_Progression = new List<DamageableProgressionData>();
                foreach (object level in progression)
                {
                    // Each level is read into a fresh object and appended, keeping the saved
                    // order.
                    DamageableProgressionData levelData = new DamageableProgressionData();
                    levelData.Deserialize(level as Hashtable, serializationVersion);
                    m_Progression.Add(levelData);
                }
            }
        }
    }
}
