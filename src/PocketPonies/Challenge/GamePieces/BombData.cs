/*
 * Extends damageable data with a two-axis blast radius and round-trips it through the same
 * hashtable as the base fields.
 */
using System.Collections;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Data of a bomb: how many tiles its blast reaches along x and along y.
    /// </summary>
    [System.Serializable]
    public class BombData : DamageableData
    {
        private const string SAVE_KEY_BLAST_RADIUS_X = "BlastRadiusX";
        private const string SAVE_KEY_BLAST_RADIUS_Y = "BlastRadiusY";

        private Vector2Int m_BlastRadius = Vector2Int.zero;

        public Vector2Int BlastRadius { get { return m_BlastRadius; } }

        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();
            // Hashtable.Add throws on a duplicate key, so these keys must not clash with the keys
            // the base classes write.
            hashtable.Add(SAVE_KEY_BLAST_RADIUS_X, m_BlastRadius.x);
            hashtable.Add(SAVE_KEY_BLAST_RADIUS_Y, m_BlastRadius.y);
            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            base.Deserialize(hashtable, serializationVersion);
            // The locals start at the current radius, so an axis that TryGetValue does not write
            // keeps its old value. The Vector2Int is rebuilt afterwards because its components are
            // properties and cannot be passed by ref.
            int x = m_BlastRadius.x;
            int y = m_BlastRadius.y;
            hashtable.TryGetValue(SAVE_KEY_BLAST_RADIUS_X, ref x);
            hashtable.TryGetValue(SAVE_KEY_BLAST_RADIUS_Y, ref y);
            m_BlastRadius = new Vector2Int(x, y);
        }
    }
}
