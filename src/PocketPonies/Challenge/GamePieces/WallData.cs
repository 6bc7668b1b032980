/*
 * Adds an invincible flag to the damageable data and keeps it through saving and loading under its
 * own key, beside the entries the base data writes and reads.
 */
using System.Collections;
using TelraTia.JsonUtilities;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Data of a wall; an invincible wall takes no damage and shows no health bar.
    /// </summary>
    [System.Serializable]
    public class WallData : DamageableData
    {
        private const string SAVE_KEY_IS_INVINCIBLE = "IsInvincible";

        private bool m_IsInvincible;

        public bool IsInvincible { get { return m_IsInvincible; } }

        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();
            // Hashtable.Add throws if the key already exists, so this key must stay different from
            // every key the base data writes.
            hashtable.Add(SAVE_KEY_IS_INVINCIBLE, m_IsInvincible);
            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            base.Deserialize(hashtable, serializationVersion);
            hashtable.TryGetValue(SAVE_KEY_IS_INVINCIBLE, ref m_IsInvincible);
        }
    }
}
