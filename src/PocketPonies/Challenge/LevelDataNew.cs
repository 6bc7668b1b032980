using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A challenge level: its rows of pieces, from the first to come down to the last, and the time the
    /// player has after each row (0: the next row comes with it). A wave is the rows up to and including
    /// one with time. Several levels can play as one by appending them.
    /// </summary>
    public class LevelDataNew : ScriptableObject
    {
        #region Serialized Members
        [SerializeField]
        private List<RowData> m_Rows = new List<RowData>();
        [SerializeField]
        private List<float> m_TimeBetweenRows = new List<float>();
        #endregion

        #region Members
        private List<WaveData> m_WaveDatas = new List<WaveData>();
        #endregion

        #region Properties
        public List<RowData> Rows { get { return m_Rows; } }
        public List<float> TimeBetweenRows { get { return m_TimeBetweenRows; } }

        /// <summary>
        /// The waves, once the level is set up for a challenge.
        /// </summary>
        public List<WaveData> WaveDatas { get { return m_WaveDatas; } }

        public int TotalEnemies
        {
            get
            {
                return GetPieceInfos().FindAll(info => GamePieceManager.Instance.IsGamePieceEnemy(info.Id)).Count;
            }
        }
        #endregion

        #region Public Methods
        public void Append(LevelDataNew levelData)
        {
            m_Rows.AddRange(levelData.m_Rows);
            m_TimeBetweenRows.AddRange(levelData.m_TimeBetweenRows);
        }

        public List<GamePieceLevelInfo> GetPieceInfos()
        {
            List<GamePieceLevelInfo> pieceInfos = new List<GamePieceLevelInfo>();
            for (int i = 0; i < m_Rows.Count; ++i)
            {
                pieceInfos.AddRange(m_Rows[i].Pieces);
            }
            return pieceInfos;
        }

        public List<GamePieceLevelInfo> GetRowPieceInfos(int rowIndex)
        {
            return m_Rows[rowIndex].Pieces;
        }

        /// <summary>
        /// Readies the level for a board: splits it into waves, gives each piece its wave and its place in
        /// the wave, and turns element rules into the element each piece plays with (a slot rule takes the
        /// slot's required element, else its pony's).
        /// </summary>
        public void ChallengeSetup(GameBoardInfo boardInfo)
        {
            m_WaveDatas.Clear();
            for (int rowIndex = 0; rowIndex < m_Rows.Count; ++rowIndex)
            {
                if (rowIndex == 0 || m_TimeBetweenRows[rowIndex - 1] > 0.0f)
                {
                    m_WaveDatas.Add(new WaveData(rowIndex));
                }

                WaveData wave = m_WaveDatas[m_WaveDatas.Count - 1];
                foreach (GamePieceLevelInfo pieceInfo in m_Rows[rowIndex].Pieces)
                {
                    pieceInfo.WaveIndex = m_WaveDatas.Count - 1;
                    pieceInfo.WavePosition = new Vector2Int(pieceInfo.Column, rowIndex - wave.RowStartIndex);
                    pieceInfo.Element = GetPlayedElement(pieceInfo.Element, boardInfo);
                }
            }
        }
        #endregion

        #region Private Methods
        private static eElementId GetPlayedElement(eElementId element, GameBoardInfo boardInfo)
        {
            int slot = element == eElementId.LEFT_SLOT ? 0 : element == eElementId.MIDDLE_SLOT ? 1 : element == eElementId.RIGHT_SLOT ? 2 : -1;
            if (slot >= 0)
            {
                element = slot < boardInfo.RequirementElements.Count ? boardInfo.RequirementElements[slot] : eElementId.NONE;
                if (element == eElementId.NONE && slot < boardInfo.PonyElements.Count)
                {
                    element = boardInfo.PonyElements[slot];
                }
                return element == eElementId.NONE ? eElementId.GetRandom() : element;
            }

            if (element == eElementId.RANDOM_EQUIPPED)
            {
                List<eElementId> equipped = boardInfo.PonyElements.FindAll(ponyElement => ponyElement != eElementId.NONE);
                return equipped.Count > 0 ? equipped[Random.Range(0, equipped.Count)] : eElementId.GetRandom();
            }

            return element == eElementId.RANDOM ? eElementId.GetRandom() : element;
        }
        #endregion

        #region Classes
        /// <summary>
        /// One row of a level: its pieces.
        /// </summary>
        [System.Serializable]
        public class RowData
        {
            public List<GamePieceLevelInfo> Pieces = new List<GamePieceLevelInfo>();
        }

        /// <summary>
        /// One wave of a level: the row it starts at.
        /// </summary>
        public class WaveData
        {
            public WaveData(int rowStartIndex)
            {
                RowStartIndex = rowStartIndex;
            }

            public int RowStartIndex { get; private set; }
        }
        #endregion
    }
}
