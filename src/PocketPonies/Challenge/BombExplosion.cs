/*
 * Applies a bomb's damage to a list of board positions, either at once from the short constructor
 * or after a delay that counts down in Update. Explode looks up each position's tile, emits one
 * particle there and deals the bomb's FrontLinePower to every damageable piece on it except the
 * bomb. The delayed form reports completion through the callback passed to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A bomb's blast over some board positions, at once or after its delay (then updated by its owner
    /// until done): every other damageable piece on those tiles takes the bomb's front-line power as direct
    /// damage, with a burst of particles on each tile.
    /// </summary>
    public class BombExplosion
    {
        private float m_TimeLeft;
        private List<Vector2Int> m_Positions;
        private Bomb m_Bomb;
        private GameBoard m_Board;
        private ParticleSystem m_Particles;
        private Action<BombExplosion> m_OnDone;

        public BombExplosion(List<Vector2Int> positions, Bomb bomb, BombData data, GameBoard board, ParticleSystem particles)
            : this(0.0f, positions, bomb, data, board, particles, null)
        {
            Explode();
        }

        public BombExplosion(float delay, List<Vector2Int> positions, Bomb bomb, BombData data, GameBoard board, ParticleSystem particles, Action<BombExplosion> onDone)
        {
            m_TimeLeft = delay;
            m_Positions = positions;
            m_Bomb = bomb;
            m_Board = board;
            m_Particles = particles;
            m_OnDone = onDone;
        }

        public void Update()
        {
            // With a 0.5 delay and 0.2-second frames the time reads 0.3, then 0.1, then -0.1, so
            // it explodes on the third call; after that, every further call explodes and calls
            // onDone again, as nothing resets the time.
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0.0f)
            {
                Explode();
                m_OnDone(this);
            }
        }

        private void Explode()
        {
            for (int i = 0; i < m_Positions.Count; ++i)
            {
                BoardTile tile = m_Board.GetTileAtPosition(m_Positions[i]);
                // Positions off the board have no tile and get neither particles nor damage.
                if (tile == null)
                {
                    continue;
                }

                if (m_Particles != null)
                {
                    ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                    emitParams.position = tile.transform.position;
                    m_Particles.Emit(emitParams, 1);
                }

                // A copy is walked so the tile's piece list can change while damage is dealt.
                foreach (GamePieceBase gamePiece in new List<GamePieceBase>(tile.GamePieces))
                {
                    IDamageable damageable = gamePiece as IDamageable;
                    if (gamePiece != m_Bomb && damageable != null)
                    {
                        damageable.TakeDirectDamage(m_Bomb.ElementId, ePocketPonyRarity.NONE, m_Bomb.DamageableData.FrontLinePower);
                    }
                }
            }
        }
    }
}
