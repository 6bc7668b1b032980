using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// What the pieces and ponies need to know about the board they are set up on.
    /// </summary>
    public struct GameBoardInfo
    {
        private Vector2 m_TileSize;
        private Vector2 m_TileSpacing;
        private Transform m_TopTransform;
        private Transform m_BottomTransform;
        private bool m_IsMaster;

        public GameBoardInfo(Vector2Int boardSize, Vector2 tileSize, Vector2 tileSpacing, int nbPonies,
            Transform visibilityLimit, Transform topTransform, Transform bottomTransform,
            List<eElementId> requirementElements, List<eElementId> ponyElements, bool isMaster)
        {
            m_TileSize = tileSize;
            m_TileSpacing = tileSpacing;
            m_TopTransform = topTransform;
            m_BottomTransform = bottomTransform;
            m_IsMaster = isMaster;
        }

        public Vector2 TileSize { get { return m_TileSize; } }
        public Vector2 TileSpacing { get { return m_TileSpacing; } }
        /// <summary>
        /// The top limit of the board, where the pieces come in.
        /// </summary>
        public Transform TopTransfrom { get { return m_TopTransform; } }
        public Transform BottomTransform { get { return m_BottomTransform; } }
        /// <summary>
        /// Whether the challenge is a master's.
        /// </summary>
        public bool IsMaster { get { return m_IsMaster; } }
    }
}
