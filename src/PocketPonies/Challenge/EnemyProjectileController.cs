/*
 * Spawns, moves and recycles projectiles that enemy game pieces fire at ponies. Initialize builds
 * one object pool per projectile prefab and maps every id in that prefab's ValidIds to that pool,
 * so the public Shoot can find a pool from the shooting piece's Id. Active projectiles are grouped
 * by the piece that fired them, and Update advances them on each unpaused frame before applying
 * queued removals. A finished projectile reaches OnProjectileDone through the callback handed to
 * it at creation, and that method only queues it. RemoveProjectiles later takes it out of its list
 * and releases it to the pool that its piece's Id maps to.
 */
using TelraTia.Patterns.Pooling;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    public class EnemyProjectileController : MonoBehaviour
    {
        /// <summary>
        /// Each pool is pre-filled with this many projectiles during Initialize.
        /// </summary>
        private const int NUM_PROJECTILES_TO_FILL = 10;
        /// <summary>
        /// Pools are parked far from the board at (-2000, -2000), so their children sit out of
        /// view.
        /// </summary>
        private static readonly Vector3 POOL_POSITION = new Vector3(-2000, -2000, 0);

        [SerializeField]
        private GameBoard                                                       m_GameBoard             = null;

        [SerializeField]
        private Texture                                                         m_ColorRampTex          = null;
        [SerializeField]
        private Shader                                                          m_ColorRampShader       = null;
        /// <summary>
        /// Scratch reference shared by OnProjectileCreated and the private Shoot.
        /// </summary>
        private EnemyProjectile                                                 m_TempProjectile        = null;
        private Material                                                        m_ProjectileMaterial    = null;

        /// <summary>
        /// Prefab list set in the inspector. One pool is created per entry, and each entry's
        /// ValidIds decide which piece ids use that pool.
        /// </summary>
        [SerializeField]
        private List<EnemyProjectile>                                           m_EnemyProjectiles              = new List<EnemyProjectile>();
        /// <summary>
        /// Keyed by game piece Id. Several ids can share one pool, and the first prefab that claims
        /// an id keeps it.
        /// </summary>
        private Dictionary<string, GameObjectPool>                              m_PoolDictionary                = new Dictionary<string, GameObjectPool>();
        /// <summary>
        /// Active projectiles grouped by the piece that fired them. A piece gets an entry on its
        /// first successful shot, and that entry is only emptied here, never removed.
        /// </summary>
        private Dictionary<GamePieces.GamePieceBase, List<EnemyProjectile>>     m_Projectiles                   = new Dictionary<GamePieces.GamePieceBase, List<EnemyProjectile>>();
        /// <summary>
        /// Removal queue. Queuing instead of removing at once keeps the per-piece lists unchanged
        /// while Update and ClearActiveProjectiles loop over them.
        /// </summary>
        private List<EnemyProjectile>                                           m_ProjectilesToRemove           = new List<EnemyProjectile>();

        private void Update()
        {
            // While either the global pause or the board pause is set, projectiles neither move
            // nor get removed.
            if (PauseManager.Instance.IsPaused || m_GameBoard.IsPaused)
            {
                return;
            }

            foreach (List<EnemyProjectile> projList in m_Projectiles.Values)
            {
                for (int i = 0; i < projList.Count; i++)
                {
                    projList[i].UpdateMovement();
                }
            }

            // Runs after all movement, so projectiles that finished this frame are released before
            // the next one.
            RemoveProjectiles();
        }

        public void Initialize()
        {
            GameObjectPool projPool = null;

            for (int i = 0; i < m_EnemyProjectiles.Count; i++)
            {
                projPool = new GameObject(m_EnemyProjectiles[i].name + "Pool").AddComponent<GameObjectPool>();
                projPool.transform.parent = transform;
                projPool.transform.position = POOL_POSITION;
                projPool.Prefab = m_EnemyProjectiles[i].gameObject;
                // Detaching first ensures OnProjectileCreated is attached only once to this pool.
                projPool.ActionOnCreate -= OnProjectileCreated;
                projPool.ActionOnCreate += OnProjectileCreated;
                projPool.Fill(NUM_PROJECTILES_TO_FILL);

                for (int j = 0; j < m_EnemyProjectiles[i].ValidIds.Count; j++)
                {
                    // For a duplicate id the earlier pool keeps the mapping, and this prefab only
                    // triggers a warning.
                    if (m_PoolDictionary.ContainsKey(m_EnemyProjectiles[i].ValidIds[j]))
                    {
                        Debug.LogWarning("Multiple Enemy Projectiles have the Id" + m_EnemyProjectiles[i].ValidIds[j] + ". Make sure it is unique.");
                        continue;
                    }

                    m_PoolDictionary.Add(m_EnemyProjectiles[i].ValidIds[j], projPool);
                }
            }
        }

        public void Shoot(GamePieces.GamePieceBase gamePiece, int numProjectiles, float speed, int power, float timeToFreeze)
        {
            // An id without a pool only logs a warning, and nothing is fired.
            if (m_PoolDictionary.ContainsKey(gamePiece.Id))
            {
                Shoot(m_PoolDictionary[gamePiece.Id], gamePiece, numProjectiles, speed, power, timeToFreeze);
                return;
            }

            Debug.LogWarning("Id: \"" + gamePiece.Id + "\" does not exist in the dictionary. Make sure the Enemy Projectile it is supposed to use the Id listed.");
        }

        public void ClearActiveProjectiles()
        {
            foreach (List<EnemyProjectile> projList in m_Projectiles.Values)
            {
                for (int i = 0; i < projList.Count; i++)
                {
                    // This only queues each projectile. The release itself happens in
                    // RemoveProjectiles after the loop.
                    OnProjectileDone(projList[i]);
                }
            }

            RemoveProjectiles();
        }

        private void OnProjectileCreated(GameObject projectile)
        {
            m_TempProjectile = projectile.GetComponent<EnemyProjectile>();
            if (m_TempProjectile != null)
            {
                // Built once from the first AlriLix child found; if there is none the material
                // stays null and shots are initialized with null until one is found.
                if (m_ProjectileMaterial == null)
                {
                    AlriLix alriLix = GetComponentInChildren<AlriLix>(true);
                    if (alriLix != null)
                    {
                        m_ProjectileMaterial = new Material(alriLix.MeshRenderer.sharedMaterial);
                        m_ProjectileMaterial.shader = m_ColorRampShader;
                        m_ProjectileMaterial.SetTexture("_RampTex", m_ColorRampTex);
                    }
                }
                // Every projectile gets this controller's OnProjectileDone as its finish callback.
                m_TempProjectile.Initialize(m_ProjectileMaterial, OnProjectileDone);
            }
            else
            {
                // Pool objects without an EnemyProjectile component are destroyed rather than
                // kept.
                Destroy(projectile);
            }
        }

        private void Shoot(GameObjectPool projectilePool, GamePieces.GamePieceBase gamePiece, int numProjectiles, float speed, int power, float timeToFreeze)
        {
            // Targets come back ordered by distance from the shooter's WavePosition.
            List<PonyController> ponies = m_GameBoard.GetClosestPonyControllerOrder(gamePiece.WavePosition);
            if (ponies.Count > 0)
            {
                for (int i = 0; i < numProjectiles; i++)
                {
                    // Shots go round-robin over the ordered ponies: with 5 projectiles and 2
                    // ponies the targets are 0, 1, 0, 1, 0. A shot whose target has no health left
                    // is skipped, not redirected, so fewer projectiles may fly.
                    if (ponies[i % ponies.Count].CurrentHealth > 0)
                    {
                        m_TempProjectile = projectilePool.Get().GetComponent<EnemyProjectile>();
                        if (m_TempProjectile != null)
                        {
                            // Reparented under this controller while in flight.
                            m_TempProjectile.transform.parent = transform;

                            if (!m_Projectiles.ContainsKey(gamePiece))
                            {
                                m_Projectiles.Add(gamePiece, new List<EnemyProjectile>());
                            }

                            m_TempProjectile.StartMoving(gamePiece, ponies[i % ponies.Count], speed, power, timeToFreeze);
                            // Stored under gamePiece. RemoveProjectiles finds it again through the
                            // projectile's CurrentGamePiece, so the two must match.
                            m_Projectiles[gamePiece].Add(m_TempProjectile);
                        }
                    }
                }
            }
        }

        private void OnProjectileDone(EnemyProjectile projectile)
        {
            // Projectiles whose piece has no list are ignored. The Contains check stops a
            // projectile reported twice before the next removal pass from being queued twice.
            if (m_Projectiles.ContainsKey(projectile.CurrentGamePiece) && !m_ProjectilesToRemove.Contains(projectile))
            {
                m_ProjectilesToRemove.Add(projectile);
            }
        }

        private void RemoveProjectiles()
        {
            for (int i = 0; i < m_ProjectilesToRemove.Count; i++)
            {
                RemoveProjectiles(m_ProjectilesToRemove[i]);
            }

            // Cleared only after every queued projectile has been processed.
            m_ProjectilesToRemove.Clear();
        }

        private void RemoveProjectiles(EnemyProjectile projectile)
        {
            if (m_Projectiles.ContainsKey(projectile.CurrentGamePiece))
            {
                m_Projectiles[projectile.CurrentGamePiece].Remove(projectile);

                // HasBeenReleased prevents the same object from being returned to the pool twice.
                // The pool is looked up again from the piece's Id.
                if (!projectile.HasBeenReleased)
                {
                    projectile.HasBeenReleased = true;
                    m_PoolDictionary[projectile.CurrentGamePiece.Id].Release(projectile.gameObject);
                }

                // Reset after release, so the projectile's local position under its current parent
                // is zero.
                projectile.transform.localPosition = Vector3.zero;
            }
            else
            {
                // Only logs a warning. The projectile is neither removed nor released.
                Debug.LogWarning("There is a rogue projectile roaming around, do some debugging.");
            }
        }
    }
}
