/*
 * Runs one pony in a challenge. It builds the pony's visuals, special ability, boosted stats and
 * projectile pool from a PonySlot, then handles selection, touch aiming, volleys, damage, healing,
 * shields, freezing, curses, revives and mid-fight swaps. After Initialize, the owner supplies the
 * health bar through AddHealthBar and the callbacks through RegisterCallbacks, and must call
 * UpdatePony every frame. That call removes destroyed shields, ticks the freeze timer and fires
 * queued projectiles. A release inside the aiming band stores a direction and notifies the owner,
 * who later calls ShootAllProjectiles. Health lives in the PonyHealthBar, and m_IsSwapping blocks
 * damage, healing, shields and freezing from SwapPonyOut until one frame after SwapPonyIn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Patterns.Pooling;
using PocketPonyUtils = TelraTia.Utilities;
using TelraTia.Utilities;
using TelraTia.Extensions;
using PocketPonies.Utilities;
using PocketPonies.Challenge.VFX;
using PocketPonies.Challenge.SpecialAbility;

namespace PocketPonies.Challenge
{
    public class PonyController : PocketPonyBase
    {
        /// <summary>
        /// Resources path for a pony's visual prefab, filled in LoadVisuals with the stripped pony
        /// id.
        /// </summary>
        private const string PONY_FORMAT = "Prefabs/Scenes/Challenges/PocketPonies/{0}";
        /// <summary>
        /// Name searched for inside the loaded visual to find the renderer that gets the rainbow
        /// shader.
        /// </summary>
        private const string PONY_ASSET_TRANSFORM_NAME = "Asset_Pony";
        /// <summary>
        /// Name of the child that LoadVisuals moves under the special button's icon anchor.
        /// </summary>
        private const string ICON_TRANSFORM_NAME = "SpecialIcon";
        /// <summary>
        /// Resources path for a special ability prefab, filled with the ability's ActionId.
        /// </summary>
        private const string SPECIAL_ABILITY_RESOURCE_PATH = "Prefabs/Scenes/Challenges/SpecialAbilities/SpecialAbility{0}";

        /// <summary>
        /// Public hook that InteractedWithPony invokes on touches, selection-button presses and
        /// special use.
        /// </summary>
        public System.Action m_OnInteractedWithPony;

        /// <summary>
        /// This and the next four callbacks are set only by RegisterCallbacks, and each is
        /// null-checked before it is invoked.
        /// </summary>
        private System.Action<PonyController> m_OnSelectionButtonFired;
        private System.Action<PonyController> m_OnPonyDied;
        private System.Action<PonyController> m_OnPonyControllerFired;
        private System.Action<PonyController> m_OnPonyFrozen;
        private System.Action<PonyController> m_OnSpecialAbilityFired;

        [Header("Pony Order")]
        [SerializeField] private int m_PositionIndex;
        /// <summary>
        /// Single target cell (column m_PositionIndex, row 0), handed to shields in Damage and
        /// Freeze; wrapped read-only in Initialize.
        /// </summary>
        private IList<Vector2Int> m_CurrentTarget;

        [Header("Visuals")]
        [SerializeField] private Transform m_VisualsAnchor;
        [SerializeField] private AlriLix m_PonyBase;
        [SerializeField] private Material m_RainbowTemplate;
        private Material m_RainbowMaterial;
        /// <summary>
        /// Sprites that receive the shared colour-ramp material and the element colour in
        /// ColorRampVisuals.
        /// </summary>
        private List<AlriLix> m_ColourRampedSprites = new List<AlriLix>();

        [Header("Health")]
        [SerializeField] private Transform m_HealthBarAnchor;
        [SerializeField] private PonyHealthCounter m_HealthCounter;
        private PonyHealthBar m_HealthBar;

        /// <summary>
        /// Direction copied from m_CurrentDirection when a valid touch ends; every projectile of
        /// the next volley uses it.
        /// </summary>
        private Vector2 m_ShootDirection = Vector2.zero;
        /// <summary>
        /// Active shields, checked in list order by Damage and Freeze; UpdatePony drops the ones
        /// reporting IsDestroyed.
        /// </summary>
        private List<PocketPonyShield> m_CurrentShields = new List<PocketPonyShield>();
        [Header("Input")]
        [SerializeField] private UIButton m_SelectionButton;
        [SerializeField] private PonyTouchController m_TouchController;

        [Header("Shooting")]
        [SerializeField] private AimingGuide m_AimingGuide;
        [SerializeField] private Transform m_MinAimingAnchor;
        [SerializeField] private Transform m_MaxAimingAnchor;
        [SerializeField] private float m_TimeBetweenProjectiles;
        private GameObjectPool m_ProjectilePool;
        /// <summary>
        /// Countdown to the next shot; it may go negative, and the overshoot carries into the next
        /// interval.
        /// </summary>
        private float m_TimeUntilNextProjectile;
        private int m_NumProjectilesLeftToFire;
        private float m_ProjectileSpeed;
        private float m_ProjectileFastSpeed;

        [Header("VFX")]
        [SerializeField] private PonyVFXController m_VFXController;
        [SerializeField] private Transform m_AttackTransform;

        [SerializeField] private ActionShot m_SpecialAbilityActionShot;

        [Header("Special")]
        [SerializeField] private Transform m_PonyAnchor;
        [SerializeField] private SpecialButton m_SpecialButton;
        private SpecialButtonFillEffect m_SpecialFillEffect;
        private SpecialAbilityData m_SpecialAbilityData;
        private SpecialAbilityContext m_SpecialAbility;

        [Header("SFX")]
        [SerializeField] private AudioClip[] m_ShootingSFXs;
        [SerializeField] private AudioClip[] m_ProjectileDamageSFXs;
        [SerializeField] private AudioClip[] m_MeeleeDamageSFXs;
        [SerializeField] private AudioClip m_PonyDownSFX;
        [SerializeField] private AudioClip m_PonyFreezeSFX;
        [SerializeField] private AudioClip m_PonySelectedSFX;

        [Header("Revive")]
        [SerializeField] private InGameReviveButton m_ReviveButton;

        /// <summary>
        /// World position the pony anchor is moved to when a new pony is swapped in.
        /// </summary>
        [SerializeField] private Vector3 m_SwapPosition;

        [SerializeField] private AudioClip m_SwapSFX;

        private bool m_IsSelected;
        private PonySlot m_PonySlot;

        private bool m_IsFrozen;
        private bool m_IsStopped;
        private bool m_IsSwapping;

        /// <summary>
        /// Idle until Freeze starts it; when it ends, OnFreezeTimerDone clears the frozen state.
        /// </summary>
        private Timer m_FreezeTimer = new Timer(0.0f, false);

        /// <summary>
        /// Set by Curse and never cleared in this class; while set, every enemy destroyed by this
        /// pony's projectile heals m_CurseHeal.
        /// </summary>
        private bool m_IsCursed;
        private int m_CurseHeal;

        private Vector2 m_CurrentDirection;
        private eBoostType m_Boost = eBoostType.NONE;
        /// <summary>
        /// The three boost extras stay 0 unless ApplyBoost finds a positive configured amount for
        /// their boost type.
        /// </summary>
        private int m_BoostedHealth;
        private int m_BoostedPower;
        private int m_BoostedProjectiles;

        private bool m_IsInvincible;

        /// <summary>
        /// Per-pony objects (visual, icon, special ability) that DestroyPonyAssets removes before a
        /// swap loads the next pony.
        /// </summary>
        private List<GameObject> m_PonySpecificAssets = new List<GameObject>();
        /// <summary>
        /// Shuffle bag of elements for rainbow volleys, emptied at the start of each volley.
        /// </summary>
        private List<eElementId> m_ProjectileElementHistory = new List<eElementId>();

        public eBoostType Boost
        {
            get
            {
                return m_Boost;
            }
        }

        public override int Health
        {
            get
            {
                // Base value plus the HP boost; for example, a base of 100 with BoostAmount_HP of
                // 20 gives 120.
                return base.Health + m_BoostedHealth;
            }
        }

        public override int Power
        {
            get
            {
                return base.Power + m_BoostedPower;
            }
        }

        public override int NbOfProjectiles
        {
            get
            {
                return base.NbOfProjectiles + m_BoostedProjectiles;
            }
        }

        /// <summary>
        /// Reads 0 when there is no health bar or no pony data, so HasFainted is then true.
        /// </summary>
        public int CurrentHealth
        {
            get
            {
                if (m_HealthBar != null && m_PonyData != null)
                {
                    return m_HealthBar.CurrentValue;
                }
                return 0;
            }
        }

        public PonySlot PonySlot
        {
            get
            {
                return m_PonySlot;
            }
        }

        public Transform AttackTransform
        {
            get
            {
                return m_AttackTransform;
            }
        }

        public bool IsShooting
        {
            get
            {
                // True while the current volley still has shots queued.
                return m_NumProjectilesLeftToFire > 0;
            }
        }

        public AimingGuide AimingGuide
        {
            get
            {
                return m_AimingGuide;
            }
        }

        public bool IsSpecialReady
        {
            get
            {
                return m_SpecialButton.IsFull;
            }
        }

        public SpecialButton SpecialButton
        {
            get
            {
                return m_SpecialButton;
            }
        }

        public bool HasFainted
        {
            get
            {
                return CurrentHealth <= 0;
            }
        }

        public bool IsFrozen
        {
            get
            {
                return m_IsFrozen;
            }
        }

        public Transform PonyAnchor
        {
            get
            {
                return m_PonyAnchor;
            }
        }

        public InGameReviveButton ReviveButton
        {
            get
            {
                return m_ReviveButton;
            }
        }

        public TouchHandler SelectionButtonTouchHandler
        {
            get
            {
                return m_SelectionButton.TouchHandler;
            }
        }

        /// <summary>
        /// Releases VFX, the special-button subscription and the rainbow material when the object
        /// goes away.
        /// </summary>
        private void OnDestroy()
        {
            Clean();
        }

        /// <summary>
        /// An empty slot hides the pony, its VFX, the revive button and the special, and stores a
        /// fresh PonySlot so that saving still writes a slot.
        /// </summary>
        public void Initialize(GameBoardInfo gameBoardInfo, string missionId, PonySlot ponySlot, eBoostType boost, Dictionary<Material, Material> sharedMaterials, Texture colourRampBase, Texture colourRampUI, GameObjectPool projectilePool)
        {
            if(ponySlot.OriginalPony == ePocketPonyId.NONE)
            {
                m_PonyAnchor.gameObject.SetActive(false);
                m_VFXController.gameObject.SetActive(false);
                m_ReviveButton.gameObject.SetActive(false);
                m_SpecialButton.Disable();
                m_SpecialAbilityActionShot.gameObject.SetActive(false);

                m_PonySlot = new PonySlot();
                return;
            }

            m_PonySlot = ponySlot;
            // Sets up base data for the slot's first pony; ApplyBoost must follow it and run
            // before the pool fill, because NbOfProjectiles includes the boost.
            Initialize(ponySlot.PonyIds[0]);
            ApplyBoost(boost);

            // Without pony data, the visuals, pool, inputs and special are left unset.
            if (m_PonyData == null)
            {
                return;
            }

            m_CurrentTarget = new List<Vector2Int>() { new Vector2Int(m_PositionIndex, 0) }.AsReadOnly();

            m_FreezeTimer.m_OnDone = OnFreezeTimerDone;

            // Collected before LoadVisuals adds the pony's visual, so the list holds only what is
            // already under the anchor, plus the special button's visuals.
            m_ColourRampedSprites = new List<AlriLix>(m_VisualsAnchor.GetComponentsInChildren<AlriLix>());
            m_ColourRampedSprites.AddRange(m_SpecialButton.ColorRampedVisuals);
            LoadVisuals(ponySlot.PonyIds[0]);
            ColorRampVisuals(sharedMaterials, colourRampUI);
            ColorRampBase(sharedMaterials, colourRampBase);
            InitializeSpecialAbility(gameBoardInfo, missionId);

            m_ProjectilePool = projectilePool;
            // Pre-fills the shared pool with one volley's worth of projectiles, boost included.
            m_ProjectilePool.Fill(NbOfProjectiles);

            EnableSpecial(true);
            m_VFXController.Initialize(Element, m_PonyBase.MeshRenderer.sharedMaterial);

            // Unsubscribing first keeps a single subscription if Initialize runs again on the same
            // object.
            m_SelectionButton.ButtonDownResponse -= OnSelectionButtonDown;
            m_SelectionButton.ButtonDownResponse += OnSelectionButtonDown;

            m_ReviveButton.Initialize(m_Progression, Element);

            // Speeds come from configuration, falling back to 750 and 1000 when the keys are
            // absent.
            m_ProjectileSpeed = ConfigurationManager.Instance.GetFloatValue("Challenge_ProjectileSpeed", 750.0f);
            m_ProjectileFastSpeed = ConfigurationManager.Instance.GetFloatValue("Challenge_ProjectileFastSpeed", 1000.0f);
        }

        /// <summary>
        /// Same as the other overload, then clamps the level to the rarity's cap; a level of 30
        /// with a cap of 25 becomes 25 before ApplyProgression.
        /// </summary>
        public void Initialize(GameBoardInfo gameBoardInfo, string missionId, PonySlot ponySlot, eBoostType boost, Dictionary<Material, Material> sharedMaterials, Texture colourRampBase, Texture colourRampUI, GameObjectPool projectilePool, int level)
        {
            Initialize(gameBoardInfo, missionId, ponySlot, boost, sharedMaterials, colourRampBase, colourRampUI, projectilePool);

            if (m_Progression != null)
            {
                m_Progression.SetLevel(Mathf.Min(level, Singleton<PocketPonyLevellingManager>.Instance.GetLevelCapForRarity(Rarity)), 0);
                ApplyProgression(m_Progression);
            }
        }

        public void UpdatePony()
        {
            // The index advances only when nothing is removed, so the shield shifted into the
            // freed slot is not skipped.
            for(int iShield = 0; iShield < m_CurrentShields.Count;)
            {
                if(m_CurrentShields[iShield].IsDestroyed)
                {
                    m_CurrentShields.RemoveAt(iShield);
                }
                else
                {
                    iShield++;
                }
            }

            m_FreezeTimer.Update();

            // At most one projectile is fired per frame here; Shoot then pushes the countdown
            // forward by one interval.
            if(m_NumProjectilesLeftToFire > 0)
            {
                m_TimeUntilNextProjectile -= Time.deltaTime;
                if(m_TimeUntilNextProjectile <= 0.0f)
                {
                    Shoot();
                }
            }
        }

        public void Curse(int healAmount)
        {
            m_IsCursed = true;
            m_CurseHeal = healAmount;

            m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.CURSE);
        }

        public void ApplyPotion(float delay)
        {
            m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.APPLY_POTION, delay);
        }

        /// <summary>
        /// Called when this pony's projectile destroys an enemy. The special meter fills only for a
        /// matching element or a rainbow pony, and only when a fill effect exists and the button is
        /// not disabled.
        /// </summary>
        public void OnDestroyedEnemyWithProjectile(Vector2 origin, eElementId elementId)
        {
            if (m_IsCursed)
            {
                Heal(m_CurseHeal);
            }

            if((Element == elementId
                || Rarity == ePocketPonyRarity.RAINBOW)
                && m_SpecialFillEffect != null
                && !m_SpecialButton.IsDisabled)
            {
                m_SpecialFillEffect.Trigger(origin, elementId);
            }
        }

        /// <summary>
        /// The bar starts full at Health and calls OnHealthUpdated on changes; it is reparented and
        /// reset to sit on this pony's anchor.
        /// </summary>
        public void AddHealthBar(HealthBar healthBar)
        {
            m_HealthBar = healthBar as PonyHealthBar;
            m_HealthBar.Initialize(Health, OnHealthUpdated, Health);
            m_HealthBar.transform.parent = m_HealthBarAnchor;
            m_HealthBar.transform.localPosition = Vector3.zero;
            m_HealthBar.transform.localScale = Vector3.one;
            m_HealthCounter.Initialize();

            // A pony still fatigued from fainting starts this fight fainted, with its bar set to
            // 0.
            if (m_Progression != null
                && m_Progression.IsFatigued)
            {
                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.FAINT);
                m_HealthBar.SetTarget(0, true);
            }
        }

        /// <summary>
        /// Replaces every stored callback; null entries are skipped when events occur.
        /// </summary>
        public void RegisterCallbacks(System.Action<PonyController> onSelectionButtonFired, System.Action<PonyController> onPonyDied, System.Action<PonyController> onPonyFrozen, System.Action<PonyController> onSpecialAbilityFired, System.Action<PonyController> onPonyControllerFired)
        {
            m_OnSelectionButtonFired = onSelectionButtonFired;
            m_OnSpecialAbilityFired = onSpecialAbilityFired;
            m_OnPonyFrozen = onPonyFrozen;
            m_OnPonyDied = onPonyDied;
            m_OnPonyControllerFired = onPonyControllerFired;
        }

        /// <summary>
        /// Does nothing if already selected or empty, so touch handlers are never registered twice.
        /// The game event toggles the selected effect on game pieces.
        /// </summary>
        public void Select(bool playSFX = false)
        {
            if(!m_IsSelected && m_PonyData != null)
            {
                m_TouchController.RegisterTouches(OnTouchBegan, OnTouchMoved, OnTouchEnded);
                m_AimingGuide.Initialize(Element);

                m_IsSelected = true;

                if (playSFX)
                {
                    AudioManager.Instance.PlaySFX(m_PonySelectedSFX);
                }

                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.SELECTION);

                GameEvents.Fire(GameEvent.TriggerEffectOnGamePieces, this, null, typeof(SelectedEffect), true);
            }
        }

        /// <summary>
        /// DisableFire hides the guide and unregisters touches before the flag is cleared.
        /// </summary>
        public void Deselect()
        {
            if(m_IsSelected && m_PonyData != null)
            {
                DisableFire();

                m_IsSelected = false;

                m_VFXController.StopVFX(PonyVFXController.ePonyVFX.SELECTION);

                GameEvents.Fire(GameEvent.TriggerEffectOnGamePieces, this, null, typeof(SelectedEffect), false);
            }
        }

        public void DisableFire()
        {
            m_AimingGuide.Hide();
            m_TouchController.UnregisterTouches();
        }

        public bool IsSpecialRunning()
        {
            if(m_SpecialAbility != null)
            {
                return m_SpecialAbility.IsSpecialRunning;
            }

            return false;
        }

        /// <summary>
        /// Returns false when invincible, swapping, or when the first shield whose TakeHit returns
        /// true absorbs the hit. Otherwise it returns true, even if the pony is already fainted or
        /// empty and nothing changes.
        /// </summary>
        public bool Damage(eElementId elementId, int amount, PonyVFXController.ePonyVFX vfx = PonyVFXController.ePonyVFX.DAMAGE)
        {
            if (m_IsInvincible || m_IsSwapping)
            {
                return false;
            }

            for(int i = 0; i < m_CurrentShields.Count; i++)
            {
                if(m_CurrentShields[i].TakeHit(this, m_CurrentTarget))
                {
                    return false;
                }
            }

            if (m_PonyData != null && CurrentHealth > 0)
            {
                // Abs makes any amount count as damage; a negative amount still lowers health.
                m_HealthBar.UpdateTarget(-Mathf.Abs(amount));
                // OnDied runs only when this hit brings a living pony to 0 or below, because the
                // guard above skips ponies already at 0.
                if (CurrentHealth <= 0)
                {
                    OnDied();
                }

                m_VFXController.PlayVFX(vfx, elementId, -amount);

                // Only projectile and melee damage play a random clip from their array; other VFX
                // types stay silent.
                if(vfx == PonyVFXController.ePonyVFX.DAMAGE_PROJECTILE)
                {
                    AudioManager.Instance.PlaySFXEachXFrames(m_ProjectileDamageSFXs[UnityEngine.Random.Range(0, m_ProjectileDamageSFXs.Length)], 5);
                }else if(vfx == PonyVFXController.ePonyVFX.DAMAGE)
                {
                    AudioManager.Instance.PlaySFXEachXFrames(m_MeeleeDamageSFXs[UnityEngine.Random.Range(0, m_MeeleeDamageSFXs.Length)], 5);
                }

                GameEvents.Fire(GameEvent.OnPocketPonyDamaged, this, amount);
            }

            return true;
        }


        /// <summary>
        /// Ignored during a swap; otherwise it shows a heal number and raises the bar, without
        /// checking whether the pony has fainted.
        /// </summary>
        public void Heal(int amount)
        {
            if(m_IsSwapping)
            {
                return;
            }

            if(m_PonyData != null)
            {
                m_HealthCounter.Show(eElementId.HEAL, amount, false);
                m_HealthBar.Heal(amount);
            }
        }

        /// <summary>
        /// Ignored during a swap or for null; the same shield can be added twice.
        /// </summary>
        public void Protect(PocketPonyShield shield)
        {
            if(m_IsSwapping)
            {
                return;
            }

            if(shield != null)
            {
                m_CurrentShields.Add(shield);
            }
        }

        /// <summary>
        /// Returns false during a swap or when a shield deflects. A non-positive time returns true
        /// without freezing.
        /// </summary>
        public bool Freeze(float timeToFreeze)
        {
            if(m_IsSwapping)
            {
                return false;
            }

            for (int i = 0; i < m_CurrentShields.Count; i++)
            {
                if (m_CurrentShields[i].Deflect(this, m_CurrentTarget))
                {
                    return false;
                }
            }

            if (timeToFreeze > 0.0f)
            {
                m_IsFrozen = true;
                // Freezing cancels the rest of any volley in progress.
                StopShooting();

                m_FreezeTimer.Start(timeToFreeze);

                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.FREEZE);

                AudioManager.Instance.PlaySFXEachXFrames(m_PonyFreezeSFX, 5);

                if (m_OnPonyFrozen != null)
                {
                    m_OnPonyFrozen(this);
                }
            }

            return true;
        }

        /// <summary>
        /// The VFX and button subscription exist only for a real pony. The rainbow material is
        /// destroyed and nulled, so a second call skips it.
        /// </summary>
        public void Clean()
        {
            if (m_PonyData != null)
            {
                m_VFXController.Clean();
                m_SpecialButton.ButtonFiredResponse -= ExecuteSpecial;
            }

            if (m_RainbowMaterial != null)
            {
                Destroy(m_RainbowMaterial);
                m_RainbowMaterial = null;
            }
        }

        public void StopShooting()
        {
            // Drops the remaining shots of the current volley; UpdatePony then stops firing.
            m_NumProjectilesLeftToFire = 0;
        }

        public void Revive(bool wasAdTriggered = false)
        {
            // Only a fainted pony with a health bar is revived, back to full Health with its
            // special re-enabled.
            if(m_HealthBar != null && HasFainted)
            {
                m_HealthBar.SetTarget(Health, true);
                m_VFXController.StopVFX(PonyVFXController.ePonyVFX.FAINT);
                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.REVIVE);
                EnableSpecial(true);

                m_ReviveButton.Hide();
                GameEvents.Fire(GameEvent.OnPocketPonyRevived, this);
            }
        }

        public void ShootAllProjectiles()
        {
            // Resets the countdown, queues NbOfProjectiles shots, clears the rainbow bag and fires
            // the first shot at once.
            m_TimeUntilNextProjectile = 0.0f;
            m_NumProjectilesLeftToFire = NbOfProjectiles;
            m_ProjectileElementHistory.Clear();

            Shoot();
        }

        public void UpdateSpecialClipping()
        {
            m_SpecialButton.ForceUpdateClippingLimits();
        }

        public void StopSpecial()
        {
            m_SpecialAbility.StopSpecial();
        }

        /// <summary>
        /// Restores saved HP and special fill, skipping whichever widget is missing.
        /// </summary>
        public void LoadFromSave(SaveState.PonyInfo ponyInfo)
        {
            if(m_HealthBar != null)
            {
                m_HealthBar.SetTarget(ponyInfo.Hp, false);
            }

            if(m_SpecialButton != null)
            {
                m_SpecialButton.SetFillRatio(ponyInfo.SpecialRatio);
            }
        }

        public void SaveCurrentState(ref SaveState.PonyInfo ponyInfo)
        {
            ponyInfo.PonySlot = m_PonySlot;
            // HP is read from the health bar, so it is 0 when no bar was attached.
            ponyInfo.Hp = CurrentHealth;
            ponyInfo.SpecialRatio = m_SpecialButton.Ratio;
        }

        /// <summary>
        /// Flips invincibility and returns the new state; while it is on, Damage returns false.
        /// </summary>
        public bool ToggleInvincible()
        {
            m_IsInvincible = !m_IsInvincible;
            return m_IsInvincible;
        }

        /// <summary>
        /// Sets the swapping flag first so hits, heals, shields and freezes are ignored until
        /// SwapPonyIn's delayed step. It then destroys the old pony's objects and rebuilds data,
        /// boost, visuals and special for the new id.
        /// </summary>
        public void SwapPonyOut(GameBoardInfo boardInfo, string missionId, string ponyId, Dictionary<Material, Material> sharedMaterials, Texture colourRampBase, Texture colourRampUI)
        {
            m_IsSwapping = true;

            DestroyPonyAssets();
            m_PonySlot.SwapPony((ePocketPonyId)ponyId);
            Initialize((ePocketPonyId)ponyId);
            ApplyBoost(m_Boost);

            LoadVisuals((ePocketPonyId)ponyId);
            ColorRampVisuals(sharedMaterials, colourRampUI);
            ColorRampBase(sharedMaterials, colourRampBase);
            InitializeSpecialAbility(boardInfo, missionId);
            EnableSpecial(true);

            // The incoming pony starts unfatigued, and its health bar is re-initialized full at
            // the new Health.
            if(m_Progression.IsFatigued)
            {
                m_Progression.ResetFatigue();
            }

            m_ReviveButton.Initialize(m_Progression);

            if(m_HealthBar != null)
            {
                m_HealthBar.Initialize(Health, OnHealthUpdated, Health);
            }

            m_VFXController.StopVFX(PonyVFXController.ePonyVFX.FAINT);
            // Moves the pony to the swap position and updates the VFX screenshot one frame later,
            // after the new visuals are in place.
            m_PonyAnchor.position = m_SwapPosition;
            DelayCall.ByOneFrame(OnSwapOutDelayDone);
        }

        /// <summary>
        /// Plays the swap effect, using the health bar's bounce render texture when a bar exists;
        /// the swapping flag clears one frame later.
        /// </summary>
        public void SwapPonyIn()
        {
            if(m_HealthBar != null)
            {
                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.SWAP, m_HealthBar.SwapBounce.RenderTexture);
            }else
            {
                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.SWAP);
            }

            AudioManager.Instance.PlaySFXEachXFrames(m_SwapSFX, 5);

            DelayCall.ByOneFrame(OnSwapInDelayDone);
        }

        public void Stop()
        {
            // Only suppresses the faint sound, faint VFX and revive refresh in OnHealthUpdated.
            m_IsStopped = true;
        }

        private void LoadVisuals(ePocketPonyId pony)
        {
            // A missing prefab leaves the pony without a visual, icon or rainbow shader.
            GameObject visual = Resources.Load<GameObject>(string.Format(PONY_FORMAT, ePocketPonyId.StrippedPonyId(pony)));
            if(visual != null)
            {
                visual = Instantiate(visual);
                visual.transform.parent = m_VisualsAnchor;
                visual.transform.localPosition = Vector3.zero;
                visual.transform.localScale = Vector3.one;
                m_PonySpecificAssets.Add(visual);

                Transform icon = null;
                TransformUtilities.FindTransformContainingName(ICON_TRANSFORM_NAME, visual.transform, ref icon, false, false);
                if(icon != null)
                {
                    // The icon is moved out of the visual, so it is tracked separately; destroying
                    // the visual alone would leave it on the button.
                    icon.parent = m_SpecialButton.IconAnchor;
                    icon.localPosition = Vector3.zero;
                    icon.localRotation = Quaternion.identity;
                    icon.localScale = Vector3.one;
                    m_PonySpecificAssets.Add(icon.gameObject);
                }

                SetupPonySprite(visual.transform);
            }
        }

        /// <summary>
        /// The caller's dictionary maps each original material to its ramped copy, so each original
        /// is ramped once across all ponies. For example, the first pony adds A→A′, and a later
        /// sprite using A reuses A′.
        /// </summary>
        private void ColorRampVisuals(Dictionary<Material, Material> sharedMaterials, Texture colourRamp)
        {
            if (m_ColourRampedSprites.Count > 0)
            {
                Material originalMaterial = null;
                for (int i = 0; i < m_ColourRampedSprites.Count; i++)
                {
                    originalMaterial = m_ColourRampedSprites[i].MeshRenderer.sharedMaterial;
                    if(originalMaterial == null)
                    {
                        continue;
                    }

                    // A sprite already using a ramped copy (a dictionary value) keeps it, so a
                    // copy is never ramped again; its element colour is still refreshed.
                    if (!sharedMaterials.ContainsValue(originalMaterial))
                    {
                        if (!sharedMaterials.ContainsKey(originalMaterial))
                        {
                            sharedMaterials.Add(originalMaterial, ColourRamping.CreateMaterial(originalMaterial, colourRamp, ColourRamping.eRampingShader.REGULAR));
                        }

                        m_ColourRampedSprites[i].MeshRenderer.sharedMaterial = sharedMaterials[originalMaterial];
                    }

                    ColourRamping.SetSpriteElementColour(m_ColourRampedSprites[i], Element);
                }
            }
        }

        private void ColorRampBase(Dictionary<Material, Material> sharedMaterials, Texture colourRamp)
        {
            Material originalMaterial = m_PonyBase.MeshRenderer.sharedMaterial;
            if (originalMaterial == null)
            {
                return;
            }

            // The element colour is set only when the material is replaced here; a base already
            // using a ramped copy keeps its current colour.
            if (!sharedMaterials.ContainsValue(originalMaterial))
            {
                if (!sharedMaterials.ContainsKey(originalMaterial))
                {
                    sharedMaterials.Add(originalMaterial, ColourRamping.CreateMaterial(originalMaterial, colourRamp, ColourRamping.eRampingShader.REGULAR));
                }

                m_PonyBase.MeshRenderer.sharedMaterial = sharedMaterials[originalMaterial];

                ColourRamping.SetSpriteElementColour(m_PonyBase, Element);
            }
        }

        private void InitializeSpecialAbility(GameBoardInfo gameBoardInfo, string missionId)
        {
            m_SpecialAbilityData = Singleton<SpecialAbilityDataManager>.Instance.GetPonySpecialAbility(PonyId);
            // Cleared first so that a pony without an ability does not keep the previous pony's
            // destroyed one after a swap.
            m_SpecialAbility = null;
            if(m_SpecialAbilityData != null && m_SpecialAbilityData.Action != null)
            {
                SpecialAbilityContext prefab = Resources.Load<SpecialAbilityContext>(string.Format(SPECIAL_ABILITY_RESOURCE_PATH, m_SpecialAbilityData.Action.ActionId));
                if (prefab != null)
                {
                    m_SpecialAbility = Instantiate(prefab);
                    // Replaces Unity's "(Clone)" suffix with the pony id in the instance name.
                    m_SpecialAbility.name = m_SpecialAbility.name.Replace("(Clone)", PonyId);
                    m_PonySpecificAssets.Add(m_SpecialAbility.gameObject);
                }
            }

            if (m_SpecialAbility != null)
            {
                m_SpecialAbility.transform.SetParent(this.transform, false);
                m_SpecialAbility.Initialize(gameBoardInfo, m_PositionIndex, this, m_SpecialAbilityData, m_SpecialAbilityActionShot);
                // When the tutorial can trigger for this mission, the button is disabled and never
                // subscribed.
                if (FTUXConstants.CanTriggerFtux(missionId, "ChallengeFtux_Pony_MissionId"))
                {
                    m_SpecialButton.Disable();
                }
                else
                {
                    m_SpecialButton.Initialize(m_PonyData.Element);
                    m_SpecialButton.ButtonFiredResponse -= ExecuteSpecial;
                    m_SpecialButton.ButtonFiredResponse += ExecuteSpecial;
                    m_SpecialFillEffect = m_SpecialButton.GetComponentInChildren<SpecialButtonFillEffect>();
                    if (m_SpecialFillEffect != null)
                    {
                        m_SpecialFillEffect.Initialize(m_SpecialButton, m_PonyData.Rarity);
                    }
                }
            }
            else
            {
                // Ponies without an ability hide the special button entirely.
                m_SpecialButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Has no effect without an ability.
        /// </summary>
        private void EnableSpecial(bool isEnabled)
        {
            if(m_SpecialAbility != null)
            {
                m_SpecialButton.SetEnabled(isEnabled);
            }
        }

        /// <summary>
        /// Fainted ponies ignore the selection button.
        /// </summary>
        private void OnSelectionButtonDown()
        {
            if(CurrentHealth > 0)
            {
                InteractedWithPony();
                Telemetry.Challenge_Pony_Selected_InGame();

                if (m_OnSelectionButtonFired != null)
                {
                    m_OnSelectionButtonFired(this);
                }
            }
        }

        private void OnTouchBegan(Vector3 worldPosition)
        {
            InteractedWithPony();
            UpdateDirection(worldPosition);
        }

        private void OnTouchMoved(Vector3 worldPosition)
        {
            InteractedWithPony();
            UpdateDirection(worldPosition);
        }

        /// <summary>
        /// Releasing inside the band strictly between the two anchors' heights stores the aim and
        /// asks the owner to fire; the owner calls ShootAllProjectiles.
        /// </summary>
        private void OnTouchEnded(Vector3 worldPosition)
        {
            InteractedWithPony();
            UpdateDirection(worldPosition);
            m_AimingGuide.Hide();

            if (m_IsSelected)
            {
                if(worldPosition.y > m_MinAimingAnchor.position.y
                    && worldPosition.y < m_MaxAimingAnchor.position.y)
                {
                    // Shoot
                    m_ShootDirection = m_CurrentDirection;

                    if (m_OnPonyControllerFired != null)
                    {
                        m_OnPonyControllerFired(this);
                    }
                }   
            }
        }

        private void Shoot()
        {
            // Trace for 3 shots at a 0.1 interval: the first shot leaves 2 with the countdown at
            // 0.1; frames bring it to -0.004; the next shot leaves 1 with the countdown at 0.096.
            m_NumProjectilesLeftToFire--;
            PonyProjectile projectile = m_ProjectilePool.Get().GetComponent<PonyProjectile>();
            if(projectile != null)
            {
                projectile.Initialize(GetNextProjectileElement(), Rarity, Power, m_ProjectileSpeed, m_ProjectileFastSpeed);
                // The third argument is how far past zero the countdown went.
                projectile.StartMoving(m_AttackTransform.position, m_ShootDirection, Mathf.Abs(m_TimeUntilNextProjectile));
                AudioManager.Instance.PlaySFXEachXFrames(m_ShootingSFXs[UnityEngine.Random.Range(0, m_ShootingSFXs.Length)], 5);
            }   

            if(m_NumProjectilesLeftToFire > 0)
            {
                m_TimeUntilNextProjectile += m_TimeBetweenProjectiles;
            }
        }

        private eElementId GetNextProjectileElement()
        {
            if(Rarity == ePocketPonyRarity.RAINBOW)
            {
                // A rainbow pony refills the bag with every element in PRIORITY_ORDER at random
                // positions and draws from the front, so each element appears once before the next
                // refill.
                if(m_ProjectileElementHistory.Count == 0)
                {
                    for(int i = 0; i < eElementId.PRIORITY_ORDER.Count; i++)
                    {
                        m_ProjectileElementHistory.Insert(UnityEngine.Random.Range(0, m_ProjectileElementHistory.Count), eElementId.PRIORITY_ORDER[i]);
                    }
                }

                eElementId element = m_ProjectileElementHistory[0];
                m_ProjectileElementHistory.RemoveAt(0);
                return element;
            }

            // Any other rarity always fires its own element.
            return Element;
        }

        private void UpdateDirection(Vector3 worldPosition)
        {
            // Inside the band, the aim becomes the unit vector from the pony to the touch; outside
            // it, the guide hides and the last direction is kept.
            if (m_IsSelected)
            {
                if (worldPosition.y > m_MinAimingAnchor.position.y
                    && worldPosition.y < m_MaxAimingAnchor.position.y)
                {
                    m_CurrentDirection = worldPosition - transform.position;
                    m_CurrentDirection.Normalize();
                    m_AimingGuide.UpdateGuide(this.transform.position, m_CurrentDirection);
                }
                else
                {
                    // Hide aiming guide
                    m_AimingGuide.Hide();
                }
            }
        }

        private void OnDied()
        {
            // Marks fatigue so the pony starts fainted when AddHealthBar runs later, then disables
            // the special and deselects before notifying.
            m_Progression.SetFatigue();

            EnableSpecial(false);
            Deselect();
            GameEvents.Fire(GameEvent.OnPocketPonyFainted, this);

            if(m_OnPonyDied != null)
            {
                m_OnPonyDied(this);
            }
        }

        /// <summary>
        /// Health-bar callback; on reaching 0 it plays the faint feedback and refreshes the revive
        /// button unless Stop was called.
        /// </summary>
        private void OnHealthUpdated()
        {
            if(!m_IsStopped && m_HealthBar.CurrentValue <= 0)
            {
                AudioManager.Instance.PlaySFXEachXFrames(m_PonyDownSFX, 5);
                m_VFXController.PlayVFX(PonyVFXController.ePonyVFX.FAINT);

                m_ReviveButton.Refresh();
            }
        }

        /// <summary>
        /// Subscribed to the special button's fired event in InitializeSpecialAbility.
        /// </summary>
        private void ExecuteSpecial()
        {
            if (m_SpecialAbility != null)
            {
                InteractedWithPony();
                m_SpecialAbility.ExecuteSpecial();

                Telemetry.Challenge_Pony_SpecialtyUsed(m_PonyData.PonyId.ToString().EnumToAssetName());

                if (m_OnSpecialAbilityFired != null)
                {
                    m_OnSpecialAbilityFired(this);
                }
            }
        }

        private void InteractedWithPony()
        {
            if (m_OnInteractedWithPony != null)
            {
                m_OnInteractedWithPony();
            }
        }

        /// <summary>
        /// Ends the freeze started in Freeze and announces the pony is unfrozen.
        /// </summary>
        private void OnFreezeTimerDone()
        {
            m_IsFrozen = false;

            m_VFXController.StopVFX(PonyVFXController.ePonyVFX.FREEZE);

            GameEvents.Fire(GameEvent.OnPocketPonyUnfrozen, this);
        }

        private void ApplyBoost(eBoostType boostType)
        {
            m_Boost = boostType;

            // The key is "BoostAmount_" plus the boost name, defaulting to -1. A missing or
            // non-positive amount gives no boost; for example, BoostAmount_POWER of 5 adds 5 to
            // Power.
            int boostAmount = ConfigurationManager.Instance.GetIntValue(string.Format("BoostAmount_{0}", boostType), -1);
            if(boostAmount > 0)
            {
                if(boostType == eBoostType.PROJECTILE)
                {
                    m_BoostedProjectiles = boostAmount;
                }else if(boostType == eBoostType.POWER)
                {
                    m_BoostedPower = boostAmount;
                } else if (boostType == eBoostType.HP)
                {
                    m_BoostedHealth = boostAmount;
                }
            }
        }

        /// <summary>
        /// Only rainbow ponies with a template get the rainbow shader; the created material is
        /// stored so Clean can destroy it.
        /// </summary>
        private void SetupPonySprite(Transform anchor)
        {
            if(Rarity == ePocketPonyRarity.RAINBOW && m_RainbowTemplate != null)
            {
                Transform ponyAsset = null;
                TransformUtilities.FindTransformContainingName(PONY_ASSET_TRANSFORM_NAME, anchor, ref ponyAsset, false, false);
                if(ponyAsset != null)
                {
                    PocketPony.ApplyRainbowShader(this.PonyId, ponyAsset.GetComponent<Renderer>(), m_RainbowTemplate, ref m_RainbowMaterial);
                }
            }
        }

        private void DestroyPonyAssets()
        {
            for(int i = 0; i < m_PonySpecificAssets.Count; i++)
            {
                // Deactivated first because Destroy takes effect at the end of the frame, and this
                // hides the object immediately.
                m_PonySpecificAssets[i].SetActive(false);
                Destroy(m_PonySpecificAssets[i]);
            }

            m_PonySpecificAssets.Clear();
        }

        /// <summary>
        /// One frame after swap-out, it refreshes the VFX screenshot and prepares the health bar
        /// bounce.
        /// </summary>
        private void OnSwapOutDelayDone()
        {
            m_VFXController.UpdateScreenshot();
            if(m_HealthBar != null)
            {
                m_HealthBar.SwapBounce.Initialize(true);
            }
        }

        /// <summary>
        /// Starts the bounce and ends the swap, so damage, healing, shields and freezing apply
        /// again.
        /// </summary>
        private void OnSwapInDelayDone()
        {
            if(m_HealthBar != null)
            {
                m_HealthBar.SwapBounce.StartBounce(null, null);
            }
            m_IsSwapping = false;
        }
    }
}
