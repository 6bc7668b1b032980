using System.Collections;

namespace PocketPonies.Utilities.Probability
{
    /// <summary>
    /// How often something turns up, as its data gives it; kept as read so that it saves back the same.
    /// </summary>
    [System.Serializable]
    public class Frequency
    {
        private Hashtable m_Values;

        public Frequency(Hashtable hashtable, int serializationVersion)
        {
            m_Values = hashtable != null ? new Hashtable(hashtable) : new Hashtable();
        }

        public Hashtable Serialize()
        {
            return new Hashtable(m_Values);
        }
    }
}
