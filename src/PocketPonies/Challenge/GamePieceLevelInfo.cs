using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// One piece of a level: its id (the piece and its pool), its level in the piece's progression, its
    /// element (or a rule for it: RANDOM, RANDOM_EQUIPPED, LEFT/MIDDLE/RIGHT_SLOT) and its column. The
    /// level's setup gives it its wave and its place in the wave (column, row in the wave).
    /// </summary>
    [System.Serializable]
    public class GamePieceLevelInfo
    {
        [SerializeField]
        private string m_Id = string.Empty;
        [SerializeField]
        private int m_Level = 0;
        [SerializeField]
        private string m_Element = eElementId.NONE;
        [SerializeField]
        private int m_Column = 0;

        private int m_WaveIndex;
        private Vector2Int m_WavePosition;
        private Dictionary<string, object> m_Parameters;

        public GamePieceLevelInfo()
        {
        }

        /// <summary>
        /// A piece made during play (a pickup out of a chest), with the parameters it is set up with.
        /// </summary>
        public GamePieceLevelInfo(string id, eElementId element, int waveIndex, Vector2Int wavePosition, Dictionary<string, object> parameters)
        {
            m_Id = id;
            m_Element = element;
            m_WaveIndex = waveIndex;
            m_WavePosition = wavePosition;
            m_Column = wavePosition.x;
            m_Parameters = parameters;
        }

        public string Id { get { return m_Id; } }
        public int Level { get { return m_Level; } }
        public int Column { get { return m_Column; } }

        public eElementId Element
        {
            get { return m_Element; }
            set { m_Element = value; }
        }

        public int WaveIndex
        {
            get { return m_WaveIndex; }
            set { m_WaveIndex = value; }
        }

        public Vector2Int WavePosition
        {
            get { return m_WavePosition; }
            set { m_WavePosition = value; }
        }

        /// <summary>
        /// Set-up values of a piece made during play; null for a level's piece.
        /// </summary>
        public Dictionary<string, object> Parameters { get { return m_Parameters; } }
    }
}
