/*
 * Runs the spawn phase of a challenge turn as a small state machine driven by UpdateState. OnBegin
 * prepares the wave and places its pieces above the top row. UpdateState then moves the spawning,
 * active and pushed-back pieces down each frame until the wave distance is covered, and starts the
 * enemy actions once. It waits for those actions and for any falling pieces before finishing the
 * turn and choosing the next state. All shared data lives in m_TurnContext.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// A wave comes in: the next wave's pieces are taken from their pools and set above the board, row
    /// after row (those destroyed in an earlier try stay out, damaged ones keep their damage), then every
    /// piece moves down the wave's distance at the state's speed with the belts. Then the enemies on the
    /// board do their actions; once they and the pieces attacking the front line are done, the next turn
    /// is readied, and the player's turn follows unless the game ended.
    /// </summary>
    public class SpawnTurnState : TurnState
    {
        [SerializeField]
        private float m_MoveSpeed = 300.0f;

        private bool m_HasMoved;
        /// <summary>
        /// Reused each frame, so the moving set is rebuilt without allocating a new list.
        /// </summary>
        private List<GamePieceBase> m_MovingGamePieces = new List<GamePieceBase>();

        protected override eTurnStateId Id { get { return eTurnStateId.SPAWN_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            // Reset so every spawn turn starts with the movement phase.
            m_HasMoved = false;

            // The wave is set up before spawning, which reads the context's spawn infos and its
            // destroyed and damaged records.
            m_TurnContext.SetupNextWave();
            SpawnGamePieces();
            m_TurnContext.PlayBeltSFX();
        }

        public override void UpdateState()
        {
            if (!m_HasMoved)
            {
                MoveGamePieces();
                return;
            }

            // The turn waits while any enemy is still running actions.
            foreach (GamePieceBase gamePiece in m_TurnContext.ActiveGamePieces)
            {
                if (gamePiece is Enemy && ((Enemy)gamePiece).IsRunningActions)
                {
                    return;
                }
            }

            if (m_TurnContext.FallingGamePieces.Count > 0)
            {
                return;
            }

            // Runs only after movement, enemy actions and falling pieces have all finished;
            // TryEndGame runs before the alive-pony check that picks the next state.
            m_TurnContext.PostSpawnSetup();
            m_TurnContext.TryEndGame();
            GoTo(m_TurnContext.GameBoard.HasAlivePonies ? eTurnStateId.PLAYER_TURN_STATE : eTurnStateId.END_STATE);
        }

        private void MoveGamePieces()
        {
            // The step is capped by what is left: at 300 per second and a 0.02-second frame the
            // step is 6, but with 4 left only 4 is moved, and the next frame finds 0 left and ends
            // the movement.
            float distance = Mathf.Min(m_MoveSpeed * Time.deltaTime, m_TurnContext.DistanceToMove - m_TurnContext.CurrentDistanceMoved);
            if (distance > 0.0f)
            {
                m_MovingGamePieces.Clear();
                // Spawning, active and pushed-back pieces all move the same distance, together
                // with the belt visuals.
                m_MovingGamePieces.AddRange(m_TurnContext.SpawningGamePieces);
                m_MovingGamePieces.AddRange(m_TurnContext.ActiveGamePieces);
                m_MovingGamePieces.AddRange(m_TurnContext.PushedBackGamePieces);
                m_TurnContext.MoveGamePieces(m_MovingGamePieces, new Vector3(0.0f, -distance, 0.0f));
                m_TurnContext.GameBoard.BoardVisuals.Move(distance);
                m_TurnContext.CurrentDistanceMoved += distance;
                return;
            }

            m_HasMoved = true;
            m_TurnContext.StopBeltSFX();

            // A copy is walked so enemy actions can change the active list; DoActions is called
            // only once, on the frame movement ends.
            foreach (GamePieceBase gamePiece in new List<GamePieceBase>(m_TurnContext.ActiveGamePieces))
            {
                if (gamePiece is Enemy)
                {
                    ((Enemy)gamePiece).DoActions();
                }
            }
        }

        private void SpawnGamePieces()
        {
            GameBoard board = m_TurnContext.GameBoard;
            // With tiles 100 high and spacing 10 the pitch is 110, so a piece at wave row 0 starts
            // 110 above its column's top tile, and a piece at row 2 starts 330 above.
            float rowPitch = board.TileSize.y + board.TileSpacing.y;

            foreach (GamePieceLevelInfo pieceInfo in m_TurnContext.SpawningGamePieceInfos)
            {
                List<Vector2Int> destroyed;
                // Pieces destroyed at this wave position in an earlier try are skipped entirely.
                if (m_TurnContext.DestroyedGamePieces.TryGetValue(pieceInfo.WaveIndex, out destroyed) && destroyed.Contains(pieceInfo.WavePosition))
                {
                    continue;
                }

                GamePieceBase gamePiece = m_TurnContext.GetGamePieceFromPool(pieceInfo.Id);
                if (gamePiece == null)
                {
                    Debug.LogWarning("No pool for the game piece " + pieceInfo.Id);
                    continue;
                }

                Transform topTile = board.TileRows[board.TileRows.Count - 1].Tiles[pieceInfo.WavePosition.x].transform;
                // Parented without keeping the world position, then placed in world space on the
                // next line.
                gamePiece.transform.SetParent(m_TurnContext.transform, false);
                gamePiece.transform.position = topTile.position + Vector3.up * rowPitch * (pieceInfo.WavePosition.y + 1);
                // Initialize runs before AssignHealthBar because the bar is filled from the
                // progression that Initialize selects.
                gamePiece.Initialize(board.BoardInfo, pieceInfo);

                IDamageable damageable = gamePiece as IDamageable;
                if (damageable != null)
                {
                    damageable.AssignHealthBar(m_TurnContext.HealthBarController.GetGamePieceHealthBar(pieceInfo.Element));

                    Dictionary<Vector2Int, int> damaged;
                    if (m_TurnContext.DamagedGamePieces.TryGetValue(pieceInfo.WaveIndex, out damaged) && damaged.ContainsKey(pieceInfo.WavePosition))
                    {
                        // The damaged record holds the remaining health: with 10 health and 4
                        // saved, the piece takes 6 damage and ends at 4.
                        damageable.TakeDirectDamage(eElementId.NONE, ePocketPonyRarity.NONE, damageable.CurrentHealth - damaged[pieceInfo.WavePosition]);
                    }
                }

                m_TurnContext.SpawningGamePieces.Add(gamePiece);
            }
        }
    }
}
