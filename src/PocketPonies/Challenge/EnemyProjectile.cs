/*
 * Moves an enemy shot toward a pony each time its owner calls UpdateMovement, then applies damage
 * and freeze and hands itself back through the done callback. Initialize sets the callback and
 * material. StartMoving loads the target, speed, power and freeze time for each shot and must run
 * before UpdateMovement. HandleCollision ends the shot early when a pony's projectile meets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.VFX;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// An enemy's shot, used by the pieces whose id it lists: it flies from the piece to its pony and, on
    /// arrival, deals its power and freezes the pony for its freeze time. A pony's shot that meets it
    /// destroys both.
    /// </summary>
    public class EnemyProjectile : MonoBehaviour, ICollisionListener
    {
        /// <summary>
        /// Extra reach, beyond the frame's step, at which the shot counts as arrived.
        /// </summary>
        private const float ARRIVAL_DISTANCE = 1.0f;

        #region Serialized Members
        [SerializeField]
        private List<string> m_ValidIds = new List<string>();
        [SerializeField]
        private Renderer m_Renderer = null;
        #endregion

        #region Members
        private Action<EnemyProjectile> m_OnDone;
        private PonyController m_Target;
        private float m_Speed;
        private int m_Power;
        private float m_TimeToFreeze;
        #endregion

        #region Properties
        public List<string> ValidIds { get { return m_ValidIds; } }
        public GamePieceBase CurrentGamePiece { get; private set; }
        public bool HasBeenReleased { get; set; }
        #endregion

        #region Public Methods
        public void Initialize(Material material, Action<EnemyProjectile> onDone)
        {
            m_OnDone = onDone;
            // Without both a material and a renderer, the previous material stays.
            if (material != null && m_Renderer != null)
            {
                m_Renderer.sharedMaterial = material;
            }
        }

        public void StartMoving(GamePieceBase gamePiece, PonyController target, float speed, int power, float timeToFreeze)
        {
            CurrentGamePiece = gamePiece;
            m_Target = target;
            m_Speed = speed;
            m_Power = power;
            m_TimeToFreeze = timeToFreeze;
            // Cleared for each new shot; nothing here sets it back to true.
            HasBeenReleased = false;
            transform.position = gamePiece.transform.position;
        }

        public void UpdateMovement()
        {
            Vector3 toTarget = m_Target.transform.position - transform.position;
            // Depth is ignored, so both the direction and the distance are measured in the x-y
            // plane.
            toTarget.z = 0.0f;
            float step = m_Speed * Time.deltaTime;
            // With 5 units to go, speed 10 and a 0.1-second frame, the step is 1 and 5 - 1 = 4 >
            // 1, so it moves. At 1.8 units, 1.8 - 1 = 0.8, so it arrives; arrival therefore
            // happens within ARRIVAL_DISTANCE plus one step.
            if (toTarget.magnitude - step > ARRIVAL_DISTANCE)
            {
                transform.position += toTarget.normalized * step;
                return;
            }

            // Snaps onto the target in x and y, keeping its own z.
            transform.position += toTarget;
            if (m_Power > 0)
            {
                m_Target.Damage(CurrentGamePiece.ElementId, m_Power, PonyVFXController.ePonyVFX.DAMAGE_PROJECTILE);
            }
            if (m_TimeToFreeze > 0.0f)
            {
                m_Target.Freeze(m_TimeToFreeze);
            }
            m_OnDone(this);
        }

        /// <summary>
        /// A pony's shot met it: both are destroyed.
        /// </summary>
        public bool HandleCollision(IProjectile projectile, Vector2 hit)
        {
            projectile.Kill(this);
            m_OnDone(this);
            // Returns false, where a living Damageable returns true after bouncing the shot.
            return false;
        }
        #endregion
    }
}
