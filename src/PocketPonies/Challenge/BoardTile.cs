using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// One tile of the board, at its board position (column, row from the ponies' side). A refresh finds
    /// the active pieces whose collider covers the tile's centre: they are its pieces, and it is their
    /// parent tile.
    /// </summary>
    public class BoardTile : MonoBehaviour
    {
        private const float PROBE_RADIUS = 1.0f;

        [SerializeField]
        private Vector2Int m_BoardPosition = Vector2Int.zero;

        private List<GamePieceBase> m_GamePieces = new List<GamePieceBase>();
        private RaycastHit2D[] m_Hits = new RaycastHit2D[8];

        public Vector2Int BoardPosition { get { return m_BoardPosition; } }

        public List<GamePieceBase> GamePieces { get { return m_GamePieces; } }

        public void RefreshTile()
        {
            for (int i = 0; i < m_GamePieces.Count; ++i)
            {
                m_GamePieces[i].RemoveParentTile(this);
            }
            m_GamePieces.Clear();

            int numHits = Physics2D.CircleCastNonAlloc(transform.position, PROBE_RADIUS, Vector2.zero, m_Hits, 0.0f);
            for (int i = 0; i < numHits; ++i)
            {
                GamePieceBase gamePiece = m_Hits[i].collider.GetComponentInParent<GamePieceBase>();
                if (gamePiece != null && gamePiece.IsActive && !m_GamePieces.Contains(gamePiece))
                {
                    m_GamePieces.Add(gamePiece);
                    gamePiece.AddParentTile(this);
                }
            }
        }
    }
}
