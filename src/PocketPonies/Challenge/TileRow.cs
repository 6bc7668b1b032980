using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// One row of the board: its tiles, left to right.
    /// </summary>
    public class TileRow : MonoBehaviour
    {
        [SerializeField]
        private BoardTile[] m_Tiles = null;

        public BoardTile[] Tiles { get { return m_Tiles; } }

        /// <summary>
        /// The pieces on the row's tiles, as the tiles were last refreshed.
        /// </summary>
        public List<GamePieceBase> GetRowPieces()
        {
            List<GamePieceBase> pieces = new List<GamePieceBase>();
            for (int i = 0; i < m_Tiles.Length; ++i)
            {
                pieces.AddRange(m_Tiles[i].GamePieces);
            }
            return pieces;
        }

        /// <summary>
        /// The tile in that column, or null outside the row.
        /// </summary>
        public BoardTile GetTileAtPosition(int x)
        {
            return x >= 0 && x < m_Tiles.Length ? m_Tiles[x] : null;
        }
    }
}
