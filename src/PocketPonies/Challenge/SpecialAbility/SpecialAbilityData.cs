using System.Collections;
using TelraTia.JsonUtilities;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// A pony's special ability: the action it does and that action's values.
    /// </summary>
    public class SpecialAbilityData
    {
        private const string KEY_PONY_ID = "PonyId";

        private string m_PonyId = string.Empty;
        private ActionData m_Action;

        public SpecialAbilityData(Hashtable table)
        {
            table.TryGetValue(KEY_PONY_ID, ref m_PonyId);
            m_Action = new ActionData(table);
        }

        public ePocketPonyId PonyId { get { return m_PonyId; } }
        public ActionData Action { get { return m_Action; } }

        /// <summary>
        /// The ability's description with its values filled in ({0} the value, {1} the count, {2} the interval).
        /// </summary>
        public string FormatDescription(string description)
        {
            return string.Format(description, m_Action.Value, m_Action.Count, m_Action.Interval);
        }

        /// <summary>
        /// The action of an ability (ActionId): how much (Value: rows, damage, health, hits or seconds), and
        /// for a poison how many doses (Count) how far apart (Interval, seconds).
        /// </summary>
        public class ActionData
        {
            private const string KEY_ACTION_ID = "ActionId";
            private const string KEY_VALUE = "Value";
            private const string KEY_COUNT = "Count";
            private const string KEY_INTERVAL = "Interval";

            private string m_ActionId = string.Empty;
            private float m_Value;
            private int m_Count = 1;
            private float m_Interval;

            public ActionData(Hashtable table)
            {
                table.TryGetValue(KEY_ACTION_ID, ref m_ActionId);
                table.TryGetValue(KEY_VALUE, ref m_Value);
                table.TryGetValue(KEY_COUNT, ref m_Count);
                table.TryGetValue(KEY_INTERVAL, ref m_Interval);
            }

            public string ActionId { get { return m_ActionId; } }
            public float Value { get { return m_Value; } }
            public int Count { get { return m_Count; } }
            public float Interval { get { return m_Interval; } }
        }
    }
}
