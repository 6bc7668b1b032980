using System.Collections;
using TelraTia.JsonUtilities;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A damageable piece's values at one level: the power it hits ponies with from the front line.
    /// </summary>
    [System.Serializable]
    public class DamageableProgressionData : ISerializable
    {
        private const string SAVE_KEY_FRONT_LINE_POWER = "FrontLinePower";

        private int m_FrontLinePower;

        public int FrontLinePower { get { return m_FrontLinePower; } }

        public Hashtable Serialize()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(SAVE_KEY_FRONT_LINE_POWER, m_FrontLinePower);
            return hashtable;
        }

        public void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            hashtable.TryGetValue(SAVE_KEY_FRONT_LINE_POWER, ref m_FrontLinePower);
        }
    }
}
