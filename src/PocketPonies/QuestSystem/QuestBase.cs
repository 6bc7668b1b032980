/*
 * Holds a quest's id and its earned and collected flags, while subclasses supply the progress
 * figures through CompletionRatio, TotalRequirement and CurrentTotal, and the keys through
 * SaveKeyId and SaveKeyPrefix. The definition side goes through Serialize and Deserialize, which
 * carry only the id. The progression side goes through SaveManager under the key SaveKeyPrefix +
 * id, as the JSON of a hashtable that the virtual SaveProgression(ref) and
 * LoadProgression(Hashtable) pair fill and read. Initialize must run after the id is known,
 * because it builds the load key from m_Id.
 */
using System.Collections;
using TelraTia.JsonUtilities;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// A quest's definition (read from its hashtable) and progression: earned once complete (and
    /// staying earned), then collected. The progression is saved as one hashtable under the quest's
    /// prefix and id.
    /// </summary>
    public abstract class QuestBase : ISerializable
    {
        /// <summary>
        /// Key names inside the progression hashtable. Subclasses that add to it must pick other
        /// keys, since Hashtable.Add throws on a duplicate key.
        /// </summary>
        private const string SAVE_KEY_IS_EARNED    = "IsEarned";
        private const string SAVE_KEY_IS_COLLECTED = "IsCollected";

        protected string m_Id = string.Empty;
        protected int m_Index;
        /// <summary>
        /// Whether Initialize loads the saved progression (off for a definition read only as data).
        /// </summary>
        protected bool m_LoadCompletionStates = true;
        protected bool m_IsEarned;
        private bool m_IsCollected;

        public QuestBase(string id)
        {
            m_Id = id;
        }

        /// <summary>
        /// Deserialize is virtual and runs here, before a derived constructor's body, so an
        /// override sees only the derived class's field initializers. m_LoadCompletionStates is set
        /// first so that it is ready by then. Initialize is not called here.
        /// </summary>
        public QuestBase(int index, Hashtable hashtable, int serializationVersion, bool loadCompletionStates = true)
        {
            m_Index = index;
            m_LoadCompletionStates = loadCompletionStates;
            Deserialize(hashtable, serializationVersion);
        }

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        /// <summary>
        /// The definition's key of the quest id.
        /// </summary>
        protected abstract string SaveKeyId { get; }
        protected abstract string SaveKeyPrefix { get; }

        public string Id
        {
            get
            {
                return m_Id;
            }
        }

        public abstract float CompletionRatio { get; }
        public abstract int TotalRequirement { get; }
        public abstract int CurrentTotal { get; }

        public bool IsEarned
        {
            get
            {
                // Earned either by the stored flag or by progress. With a ratio of 0.4, this is
                // true only if a true flag was loaded.
                return m_IsEarned || CompletionRatio >= 1.0f;
            }
        }

        public bool IsCollected
        {
            get
            {
                return m_IsCollected;
            }
            set
            {
                m_IsCollected = value;
            }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------

        public abstract void UpdateStats(params object[] obj);

        /// <summary>
        /// Clears the flags in memory only; the saved progression keeps its values until
        /// SaveProgression runs again.
        /// </summary>
        public virtual void Reset()
        {
            m_IsEarned = false;
            m_IsCollected = false;
        }

        public virtual Hashtable Serialize()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(SaveKeyId, m_Id);
            return hashtable;
        }

        public virtual void Deserialize(Hashtable hashtable, int versionNumber)
        {
            if (hashtable != null && hashtable.ContainsKey(SaveKeyId))
            {
                m_Id = hashtable[SaveKeyId].ToString();
            }
        }

        // --------------------------------------------------------------------
        // Protected Methods
        // --------------------------------------------------------------------

        protected void Initialize()
        {
            if (m_LoadCompletionStates)
            {
                LoadProgression();
            }
        }

        protected void SaveProgression()
        {
            Hashtable hashtable = new Hashtable();
            SaveProgression(ref hashtable);
            SaveManager.Instance.Save(SaveKeyPrefix + m_Id, hashtable.toJson());
        }

        protected virtual void LoadProgression()
        {
            // When the loaded text parses to null, nothing is read and both flags keep their
            // current values.
            Hashtable serializedObject = SaveManager.Instance.Load(SaveKeyPrefix + m_Id, string.Empty).hashtableFromJson();
            if (serializedObject != null)
            {
                LoadProgression(serializedObject);
            }
        }

        protected virtual void LoadProgression(Hashtable serializedObject)
        {
            serializedObject.TryGetValue<bool>(SAVE_KEY_IS_EARNED, ref m_IsEarned);
            serializedObject.TryGetValue<bool>(SAVE_KEY_IS_COLLECTED, ref m_IsCollected);
        }

        protected virtual void SaveProgression(ref Hashtable hashtable)
        {
            // Stores IsEarned rather than the raw flag, so a quest whose ratio reached 1 is saved
            // as earned. Once loaded back, it stays earned even if the ratio later drops.
            hashtable.Add(SAVE_KEY_IS_EARNED, IsEarned);
            hashtable.Add(SAVE_KEY_IS_COLLECTED, m_IsCollected);
        }
    }
} // namespace PocketPonies.QuestSystem
