/*
 * A pony's projectile that travels in straight lines, bounces off colliders and reports when it
 * ends. Setup gives it the shared material and the finish callback, Initialize sets element,
 * rarity, damage and speeds, and StartMoving places and aims it. The owner then calls
 * UpdateProjectile every frame. Each update circle-casts along the frame's step and stops at the
 * first new contact. It then gathers surface normals from listeners that accept the hit, turns,
 * and spends the rest of the step in the new direction. Until its first contact it uses a separate
 * start layer mask, and Kill has no effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    public class PonyProjectile : MonoBehaviour, IProjectile
    {
        /// <summary>
        /// Pitch shift amount passed to AudioManager when a bounce sound plays.
        /// </summary>
        private const int PITCH_SHIFT_BOUNCE_SFX = 2;
        /// <summary>
        /// The larger overlap radius in UpdateProjectile, 16.56, equals 14.4 times this factor.
        /// </summary>
        private const float PROJECTILE_SIZE_MODIFIER = 1.15f;

        public const string CONFIG_KEY_PROJECTILE_SPEED = "Challenge_ProjectileSpeed";
        public const string CONFIG_KEY_PROJECTILE_FAST_SPEED = "Challenge_ProjectileFastSpeed";

        public eElementId ElementId { get; set; }
        public ePocketPonyRarity Rarity { get; set; }
        public int Damage { get; set; } = 0;
        public Vector2 Position { get { return transform.position; } }
        public bool HasBeenReleased { get; set; }

        /// <summary>
        /// Finish callback. Kill calls it only once the projectile has hit something.
        /// </summary>
        private Action<PonyProjectile, UnityEngine.Object> m_OnProjectileKilled = null;

        [SerializeField, Header("Assets")]
        private AlriLix m_ProjectileSprite                          = null;
        [SerializeField]
        private AlriLix m_TrailSprite                               = null;

        [SerializeField, Header("Layer Masking")]
        private string[] m_StartLayerMaskStrings                        = null;
        [SerializeField]
        private string[] m_LayerMaskStrings                             = null;
        /// <summary>
        /// Used for casts until the first contact; m_LayerMask is used afterwards.
        /// </summary>
        private LayerMask m_StartLayerMask                              = default;
        private LayerMask m_LayerMask                                   = default;

        [SerializeField, Header("Attributes")]
        private float m_Speed                                           = 0;
        [SerializeField]
        private float m_FastSpeed                                       = 0;
        [SerializeField]
        private float m_SpeedUpTime                                     = 0;

        [SerializeField, Header("SFX")]
        private AudioClip m_BounceSFX                                   = null;

        private Vector2 m_CurrentDirection                              = Vector2.zero;
        private Vector2 m_PreviousDirection                             = Vector2.zero;
        private Vector3 m_TempPosition                                  = Vector3.zero;
        /// <summary>
        /// Each cast writes at most five results into these buffers, so further contacts in the
        /// same frame are dropped.
        /// </summary>
        private RaycastHit2D[] m_Hits                                   = new RaycastHit2D[5];
        private RaycastHit2D[] m_BigHits                                = new RaycastHit2D[5];

        private float m_Time                                            = 0;
        private bool m_IsSpeedingUp                                     = false;
        private float m_CurrentSpeed                                    = 0;
        /// <summary>
        /// Set at the first contact and reset by StartMoving. It switches the layer mask and allows
        /// Kill to act.
        /// </summary>
        private bool m_CanBeDestroyed                                   = false;

        private ICollisionListener m_CollisionListener                  = null;

        private int m_NumHits                                           = 0;
        private bool m_HasHit                                           = false;
        /// <summary>
        /// The part of this frame's step taken before the contact, kept so the remainder can be
        /// moved after the bounce.
        /// </summary>
        private float m_Fraction                                        = 0;

        /// <summary>
        /// Colliders touched on the last hit frame. The casts skip them, so the projectile does not
        /// hit the same surface again while still touching it.
        /// </summary>
        private List<Collider2D> m_PreviousColliders                    = new List<Collider2D>();
        private List<Collider2D> m_TempColliders                        = new List<Collider2D>();
        private List<Vector2> m_CollisionNormals                        = new List<Vector2>();

        private void Awake()
        {
            // Masks are resolved once from layer names.
            m_StartLayerMask = LayerMask.GetMask(m_StartLayerMaskStrings);
            m_LayerMask = LayerMask.GetMask(m_LayerMaskStrings);
        }

        public void Setup(ref Material material, Action<PonyProjectile, UnityEngine.Object> onProjectileKilled)
        {
            // Only the first caller creates the material. The copy is written back through ref so
            // later projectiles reuse it.
            if (material == null)
            {
                material = new Material(m_ProjectileSprite.MeshRenderer.material);
            }

            // The projectile and its trail share one material.
            m_ProjectileSprite.MeshRenderer.material = material;
            m_TrailSprite.MeshRenderer.material = material;
            m_OnProjectileKilled = onProjectileKilled;
        }

        public void Initialize(eElementId elementId, ePocketPonyRarity rarity, int damage, float speed, float fastSpeed)
        {
            Damage = damage;
            ElementId = elementId;
            Rarity = rarity;

            // Colors both sprites for the element.
            eElementId.SetMultiRampColor(elementId, m_ProjectileSprite);
            eElementId.SetMultiRampColor(elementId, m_TrailSprite);

            m_Speed = speed;
            m_FastSpeed = fastSpeed;

            // Cleared so the owner can release the projectile again after this use.
            HasBeenReleased = false;
        }

        public void StartMoving(Vector3 startPosition, Vector2 direction, float overflowTime)
        {
            m_CanBeDestroyed = false;
            transform.up = direction;
            m_CurrentDirection = direction;
            // Pushed ahead by the time that has already overflowed: with speed 600 and
            // overflowTime 0.01 it starts 6 units along the direction. This uses m_Speed, so
            // Initialize must run first.
            transform.position = startPosition + (Vector3)(direction * m_Speed * overflowTime);
            m_IsSpeedingUp = false;
            m_Time = 0;
            // Speeds up again only after SpeedUp is called.
            m_CurrentSpeed = m_Speed;
        }

        public void SpeedUp()
        {
            m_IsSpeedingUp = true;
        }

        public void UpdateProjectile()
        {
            if (m_IsSpeedingUp)
            {
                m_Time += Time.deltaTime;
                // Eases in with the square of the elapsed share. With m_SpeedUpTime 0.5 and 0.25 s
                // elapsed, t is 0.25, so the speed is a quarter of the way from m_Speed to
                // m_FastSpeed. Mathf.Lerp clamps t, so the speed stays at m_FastSpeed once the
                // time is up.
                m_CurrentSpeed = Mathf.Lerp(m_Speed, m_FastSpeed, Mathf.Pow(m_Time / m_SpeedUpTime, 2.0f));

                if (m_Time > m_SpeedUpTime)
                {
                    m_IsSpeedingUp = false;
                }
            }

            m_TempPosition = transform.position;
            // Sweeps a circle of radius 14.4 over this frame's travel distance.
            m_NumHits = Physics2D.CircleCastNonAlloc(m_TempPosition, 14.4f, m_CurrentDirection, m_Hits, m_CurrentSpeed * Time.deltaTime, (int)(m_CanBeDestroyed ?
                m_LayerMask : m_StartLayerMask));
            m_HasHit = false;

            for (int i = 0; i < m_NumHits; i++)
            {
                // Only the first listed contact that was not touched on the last hit frame counts.
                // The projectile moves up to that contact.
                if (m_Hits[i].collider != null && !m_PreviousColliders.Contains(m_Hits[i].collider))
                {
                    m_HasHit = true;
                    m_Fraction = m_Hits[i].fraction;
                    m_PreviousDirection = m_CurrentDirection;
                    m_CanBeDestroyed = true;
                    MoveProjectile(m_PreviousDirection, m_Hits[i].fraction);
                    break;
                }
            }

            if (m_HasHit)
            {
                // A larger overlap at the contact point collects every surface touched there. By
                // now m_TempPosition has already moved to the contact, and the mask is the
                // post-contact one.
                m_NumHits = Physics2D.CircleCastNonAlloc(m_TempPosition, 16.56f, Vector2.zero, m_BigHits, 0, (int)(m_CanBeDestroyed ? m_LayerMask : m_StartLayerMask));
                m_CollisionNormals.Clear();
                m_TempColliders.Clear();

                for (int i = 0; i < m_NumHits; i++)
                {
                    if (m_BigHits[i].collider != null && !m_PreviousColliders.Contains(m_BigHits[i].collider))
                    {
                        m_PreviousColliders.Add(m_BigHits[i].collider);
                        m_TempColliders.Add(m_BigHits[i].collider);

                        // Each new collider is remembered even without a listener. Only listeners
                        // that return true add a normal for the bounce.
                        m_CollisionListener = m_BigHits[i].collider.GetComponent<ICollisionListener>();
                        if (m_CollisionListener != null && m_CollisionListener.HandleCollision(this, m_BigHits[i].point))
                        {
                            m_CollisionNormals.Add(m_BigHits[i].normal);
                        }
                    }
                }
                // The new direction is derived from the incoming direction and the collected
                // normals.
                m_CurrentDirection = CollisionUtilities.GetIncidentAngle(m_CurrentDirection, m_CollisionNormals);
                transform.up = m_CurrentDirection;
                // Spends the rest of the step: with fraction 0.4, 40% of the step came before the
                // contact and 60% follows the turn.
                MoveProjectile(m_CurrentDirection, 1.0f - m_Fraction);

                // Swaps list references, so the older list is reused as m_TempColliders and
                // cleared on the next hit.
                List<Collider2D> swapColliders = m_PreviousColliders;
                m_PreviousColliders = m_TempColliders;
                m_TempColliders = swapColliders;
            }
            else
            {
                MoveProjectile(m_CurrentDirection, 1.0f);
                // A frame without a hit clears the ignore list, so a collider can be hit again
                // once the projectile has left it.
                m_PreviousColliders.Clear();
            }

            // The position is written once, after all of the frame's movement.
            transform.position = m_TempPosition;
        }

        private void MoveProjectile(Vector2 direction, float deltaTimeFraction = 1.0f)
        {
            m_TempPosition.x += direction.x * m_CurrentSpeed * Time.deltaTime * deltaTimeFraction;
            m_TempPosition.y += direction.y * m_CurrentSpeed * Time.deltaTime * deltaTimeFraction;
        }

        public void Bounce()
        {
            AudioManager.Instance.PlaySFXEachXFrames(m_BounceSFX, 5);

            AudioSource audioSource = AudioManager.Instance.GetAudioSourceForClip(m_BounceSFX);
            if (audioSource != null)
            {
                float raisedPitch = AudioManager.Instance.GetRaisedPitch(PITCH_SHIFT_BOUNCE_SFX);
                // Adds a random pitch offset, within plus or minus the raised pitch returned for
                // PITCH_SHIFT_BOUNCE_SFX, to the clip's audio source.
                audioSource.pitch += UnityEngine.Random.Range(-raisedPitch, raisedPitch);
            }
        }

        public void Kill(UnityEngine.Object killer)
        {
            // Ignored before the first contact, so a freshly fired projectile cannot be ended by
            // Kill.
            if (m_CanBeDestroyed && m_OnProjectileKilled != null)
            {
                m_OnProjectileKilled(this, killer);
            }
        }
    }
}
