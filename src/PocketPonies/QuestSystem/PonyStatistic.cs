/*
 * Running per-pony counters for one challenge: faints, damage taken and special abilities used,
 * plus the pony's data and boost, both set by whoever creates it. Specials are counted twice.
 * SpecialCount only grows, while TempSpecialCount can be set back to zero by a reader, as
 * SpecialRequirement does, to track specials not yet consumed.
 */
namespace PocketPonies.QuestSystem
{
    public class PonyStatistic : SingularStatistic
    {
        private PocketPonyData m_PonyData;
        private eBoostType m_Boost = eBoostType.NONE;
        private int m_FaintCount;
        private int m_TempSpecialCount;
        private int m_SpecialCount;
        private int m_DamageTaken;

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        public eBoostType Boost
        {
            get
            {
                return m_Boost;
            }
            set
            {
                m_Boost = value;
            }
        }

        public PocketPonyData PonyData
        {
            get
            {
                return m_PonyData;
            }
            set
            {
                m_PonyData = value;
            }
        }

        public int PonyFaints
        {
            get
            {
                return m_FaintCount;
            }
        }

        public int TempSpecialCount
        {
            get
            {
                return m_TempSpecialCount;
            }
            set
            {
                m_TempSpecialCount = value;
            }
        }

        public int SpecialCount
        {
            get
            {
                return m_SpecialCount;
            }
        }

        public int DamageTaken
        {
            get
            {
                return m_DamageTaken;
            }
        }

        public void OnFaintEvent()
        {
            ++m_FaintCount;
        }

        public void OnSpecialEvent()
        {
            // Both counters rise together; for example, after three specials and one read that
            // zeroed the temp count, SpecialCount is 3 and TempSpecialCount is 0.
            ++m_TempSpecialCount;
            ++m_SpecialCount;
        }

        public void OnDamageTakenEvent(int damage)
        {
            // Damage adds up as given; no range check is applied to the value.
            m_DamageTaken += damage;
        }
    }
} // namespace PocketPonies.QuestSystem
