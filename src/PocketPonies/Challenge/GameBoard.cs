/*
 * Runs one challenge board. Initialize builds board info from the tile rows and the challenge
 * definition, seeds the random generator from the mission id, loads the location's visuals, sets
 * up the pony controllers and the projectile pool, and then hands the level data to the turn
 * context and the progression. StartPlaying then starts the ambiance and the turn order, while
 * Update ticks each pony and a static game clock unless the game is paused globally or locally.
 * Continue and the ResetWave coroutine push the belts and pieces back after a continue, then bring
 * back the ponies queued by SwapPony. CleanCallbacks and CleanAssets undo the event registration
 * and destroy the per-board materials.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using TelraTia.Extensions;

namespace PocketPonies.Challenge
{
    public class GameBoard : MonoBehaviour, IPausable
    {
        #region Constants
        /// <summary>
        /// Filled by string.Format with the value that eLocationId.LocationGameboard maps a
        /// location to, and loaded through Resources.
        /// </summary>
        protected const string VISUALS_FORMAT = "Prefabs/Scenes/Challenges/BoardVisuals/{0}_Visuals";
        private const string LEVEL_DATA_FORMAT = "Prefabs/Scenes/Challenges/Levels/{0}";
        private const string FLOW_RESTART_CHALLENGE = "RESTART_CHALLENGE";
        private const string AMBIANCE_SFX_TAG = "Challenge_Ambiance";
        /// <summary>
        /// Distance per second that ResetWave moves belts and pieces, in the same units as the tile
        /// size and spacing.
        /// </summary>
        const float MOVE_BACK_SPEED = 300;
        #endregion //Constants


        #region Serialized Members
        [SerializeField] protected Transform m_RowsParent = null;

        /// <summary>
        /// Rows are indexed by the board's y coordinate, and each row's Tiles array by x.
        /// GetGameBoardInfo takes the board width from the first row only.
        /// </summary>
        [SerializeField, ReadOnly] protected List<TileRow> m_TileRows = null;
        [SerializeField] private Transform m_VisibilityLimit = null;
        [SerializeField] private Transform m_TopBoardLimit = null;
        [SerializeField] private Transform m_BottomBoardLimit = null;

        protected ChallengeDefinition m_ChallengeDefinition = null;
        protected GameBoardInfo m_BoardInfo = default(GameBoardInfo);
        protected BoardVisuals m_BoardVisuals = null;
        private BoardTimer m_BoardTimer = null;
        [SerializeField, Header("Pocket Ponies")] protected List<PonyController> m_PonyControllers = null;

        [SerializeField, Header("Visuals")] private Transform m_VisualsParent = null;

        [SerializeField, Header("Color Ramp")] private Shader m_MultiColorRampShader = null;
        [SerializeField] private Texture2D m_ColorRampUITex = null;
        [SerializeField] private Texture2D m_ColorRampBaseTex = null;

        [SerializeField, ReadOnly] protected Vector2 m_TileSize = Vector2.one;
        [ReadOnly, SerializeField] protected Vector2 m_TileSpacing = Vector2.zero;

        [SerializeField, Header("Turns")] protected TurnContext m_TurnContext = null;

        [SerializeField, Header("Progression")] protected GameBoardProgression m_Progression = null;

        [SerializeField, Header("Projectile")] private PocketPonyProjectileController m_PonyProjectileController = null;
        [SerializeField] private EnemyProjectileController m_EnemyProjectileController = null;

        [SerializeField, Header("SFX")]
        private AudioClip m_AmbianceSFXStart = null;
        [SerializeField] private AudioClip m_AmbianceSFXLoop = null;
        [SerializeField] private AudioClip m_AmbianceSFXEnd = null;

        [SerializeField, Header("Music")] AudioClip m_MasterMusicTrack = null;
        #endregion //Serialized Members


        #region Members
        /// <summary>
        /// Optional component on the same object. It stays null when it is absent, and each use
        /// checks for that.
        /// </summary>
        private GameBoardEventListener m_EventListener = null;

        /// <summary>
        /// Grows through the pool's ActionOnGet hook set in Initialize, and SpeedUpProjectiles
        /// walks it.
        /// </summary>
        private List<PonyProjectile> m_ActiveProjectiles = new List<PonyProjectile>();
        /// <summary>
        /// Shared with every pony controller through Initialize and SwapPonyOut, which fill it.
        /// CleanAssets destroys its values.
        /// </summary>
        private Dictionary<Material, Material> m_PonySharedMaterials = new Dictionary<Material, Material>();

        /// <summary>
        /// Ponies swapped out since the last reset. ResetWave swaps each one back in and then
        /// empties the list, so a pony can be swapped out only once per continue.
        /// </summary>
        private List<PonyController> m_SwappedPonies = new List<PonyController>();

        /// <summary>
        /// Holds the local pause state from before OnPause, so OnResume can restore it.
        /// </summary>
        private bool m_WasPaused = false;
        private bool m_IsPaused = false;
        private float m_FrozenTimerDuration = 0;
        #endregion //Members


        #region Properties
        public string MissionId { get { return m_ChallengeDefinition.MissionId; } }

        public List<TileRow> TileRows { get { return m_TileRows; } }

        public Vector2 TileSize { get { return m_TileSize; } }

        public Vector2 TileSpacing { get { return m_TileSpacing; } }

        public Transform RowsParent { get { return m_RowsParent; } }

        public List<PonyController> PonyControllers
        {
            get
            {
                return m_PonyControllers;
            }
        }

        /// <summary>
        /// True as soon as one controller has health above zero, and false for an empty list.
        /// </summary>
        public bool HasAlivePonies
        {
            get
            {
                for (int i = 0; i < m_PonyControllers.Count; ++i)
                {
                    if (m_PonyControllers[i].CurrentHealth > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public GameBoardInfo BoardInfo { get { return m_BoardInfo; } }

        public TurnContext TurnContext { get { return m_TurnContext; } }
        public GameBoardProgression Progression { get { return m_Progression; } }
        public BoardVisuals BoardVisuals { get { return m_BoardVisuals;} }
        public BoardTimer BoardTimer { get { return m_BoardTimer; } }

        /// <summary>
        /// Setting it writes both flags, so a later OnResume restores the value set here instead of
        /// an older one.
        /// </summary>
        public bool IsPaused
        {
            get { return m_IsPaused; }
            set
            {
                m_WasPaused = value;
                m_IsPaused = value;
            }
        }

        /// <summary>
        /// Only stored and exposed here. Other code reads and writes it.
        /// </summary>
        public float FrozenTimerDuration
        {
            get
            {
                return m_FrozenTimerDuration;
            }
            set
            {
                m_FrozenTimerDuration = value;
            }
        }

        public int EnemyCount { get { return m_TurnContext.EnemyCount; } }

        /// <summary>
        /// Static, so it is shared by every board. Initialize resets it to zero and Update advances
        /// it only while nothing is paused.
        /// </summary>
        public static float GameTime { get; private set; }
        #endregion //Properties


        #region MonoBehaviour Functions
        private void Update()
        {
            // Ponies and the game clock freeze if either the global pause manager or this board's
            // own flag is paused.
            if (PauseManager.Instance.IsPaused || m_IsPaused)
            {
                return;
            }

            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                m_PonyControllers[i].UpdatePony();
            }

            GameTime += Time.deltaTime;
        }
        #endregion //MonoBehaviour Functions


        #region Initialize Functions
        /// <summary>
        /// The order matters. Board info is built before LoadVisuals because LoadVisuals reads its
        /// IsMaster flag. The projectile controller's pre-step comes before the ponies take its
        /// pool. The turn context must be initialized before its LevelData feeds ChallengeSetup and
        /// the progression.
        /// </summary>
        public virtual void Initialize(ChallengeDefinition challengeDefinition)
        {
            if (challengeDefinition == null)
            {
                Debudge.LogError("Challenge definition is null, cannot start the Challenge.");
                return;
            }

            GameTime = 0;
            m_ChallengeDefinition = challengeDefinition;

            //Game Board Information that needs to be passed down to all the game pieces.
            m_BoardInfo = GetGameBoardInfo(challengeDefinition.SelectedPonies, challengeDefinition.CurrentMissionData.SlotRequirements);

            // This runs before anything that may draw random numbers during setup.
            SetRandomSeed(challengeDefinition.MissionId);

            LoadVisuals(challengeDefinition.LocationId, challengeDefinition.SelectedPonies, challengeDefinition.MissionId);

            m_EventListener = GetComponent<GameBoardEventListener>();
            if (m_EventListener != null)
            {
                m_EventListener.RegisterCallbacks(this, m_ChallengeDefinition.PonySlots);
            }

            //Pony
            m_PonyProjectileController.PrePonyInitialize(m_MultiColorRampShader, m_ColorRampUITex);
            InitializePonyControllers();
            m_PonyProjectileController.PostPonyInitialize();
            // Pooled objects are reused, so the Contains check keeps a projectile from being
            // listed twice when it is taken from the pool again.
            m_PonyProjectileController.ProjectilePool.ActionOnGet += projectile => { if (!m_ActiveProjectiles.Contains(projectile.GetComponent<PonyProjectile>())) m_ActiveProjectiles.Add(projectile.GetComponent<PonyProjectile>()); };

            //Turn Context get initialized with the List of Data ids that represents all the levels for turns.
            m_TurnContext.Initialize(challengeDefinition.LevelDataIds);

            m_TurnContext.LevelData.ChallengeSetup(m_BoardInfo);

            //Setup the progression bar
            if (m_Progression != null)
            {
                m_Progression.Initialize(m_ChallengeDefinition, m_TurnContext.LevelData);
            }

            if (m_EventListener != null)
            {
                m_EventListener.Initialize();
            }

            // CleanCallbacks removes this registration.
            GameEvents.Register(GameEvent.RefreshBoardTiles, RefreshBoardTiles);
        }

        public void StartPlaying(bool enableTouchController)
        {
            // Ambiance plays unless the save's Hallway1FTUX flag is set. The one exception is the
            // mission whose id is configured under ChallengeFtux_Timer_MissionId, which always
            // gets it. An empty config value falls back to string.Empty.
            if (!(SaveManager.Instance.Hallway1FTUX) || m_ChallengeDefinition.MissionId == ConfigurationManager.Instance.GetStringValue("ChallengeFtux_Timer_MissionId", string.Empty))
            {
                AudioManager.Instance.PlayLoopingSFX(AMBIANCE_SFX_TAG, m_AmbianceSFXStart, m_AmbianceSFXLoop, m_AmbianceSFXEnd, 1, true);
            }

            m_TurnContext.StartTurnOrder(enableTouchController);
        }

        public void StopAmbiance()
        {
            AudioManager.Instance.StopLoopingSFX(AMBIANCE_SFX_TAG, true);
        }
        #endregion //Initialize Functions


        #region Destroy Functions
        public void GoToSuccessPayoff()
        {
            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                m_PonyControllers[i].Stop();
            }

            // Unlike GoToFailPayoff, this path calls the progression without a null check.
            m_Progression.GoToSuccessPayoff();
        }


        public void GoToFailPayoff()
        {
            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                m_PonyControllers[i].Stop();
            }

            // With no progression bar, the flow manager is told to move to the failure payoff
            // directly.
            if (m_Progression == null)
            {
                FlowManager.Instance.TriggerAction("GO_TO_FAILED_PAYOFF");
            }
            else
            {
                m_Progression.GoToFailPayoff();
            }
        }

        public virtual void CleanAssets()
        {
            // The values are copied first, so destroying them does not touch the dictionary while
            // it is being read. Only the values are destroyed; the keys are left alone.
            List<Material> ponyMaterials = new List<Material>(m_PonySharedMaterials.Values);
            for (int i = 0; i < ponyMaterials.Count; ++i)
            {
                Material matToDestroy = ponyMaterials[i];
                Destroy(matToDestroy);
            }
            m_PonySharedMaterials.Clear();
        }

        public virtual void CleanCallbacks()
        {
            GameEvents.Unregister(GameEvent.RefreshBoardTiles, RefreshBoardTiles);
            if (m_Progression != null)
            {
                m_Progression.CleanCallbacks();
            }

            if (m_EventListener != null)
            {
                m_EventListener.CleanCallbacks();
            }
        }

        /// <summary>
        /// Ponies stop firing before the pool is emptied, so no new shots are made while the old
        /// ones are killed.
        /// </summary>
        public void KillPonyProjectiles()
        {
            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                m_PonyControllers[i].StopShooting();
            }
            m_PonyProjectileController.KillAllProjectiles();
        }

        public void KillAllProjectiles()
        {
            KillPonyProjectiles();
            m_EnemyProjectileController.ClearActiveProjectiles();
        }
        #endregion //Destroy Functions


        /// <summary>
        /// Orders the ponies by how far their index is from the lane under the x position, and ties
        /// go to the lower index. Integer division splits the six columns evenly among the ponies.
        /// For example, with three ponies and x = 4, the first step gives 6 / 3 = 2, and 4 / 2 = 2.
        /// Index 2 is picked at distance 0, then 1 at distance 1, then 0 at distance 2, so the
        /// result is [2, 1, 0].
        /// </summary>
        public List<PonyController> GetClosestPonyControllerOrder(Vector2Int boardPosition)
        {
            List<PonyController> sortedList = new List<PonyController>();
            int closestPonyIndex = Mathf.FloorToInt(boardPosition.x / (6 / m_PonyControllers.Count));
            int index = 0;
            int minDist = m_PonyControllers.Count;

            for (int j = 0; j < m_PonyControllers.Count; ++j)
            {
                for (int i = 0; i < m_PonyControllers.Count; ++i)
                {
                    // The strict less-than keeps the first index found at a given distance, which
                    // is what breaks ties toward lower indices.
                    if (!sortedList.Contains(m_PonyControllers[i]) && Mathf.Abs(closestPonyIndex - i) < minDist)
                    {
                        index = i;
                        minDist = Mathf.Abs(closestPonyIndex - i);
                    }
                }
                sortedList.Add(m_PonyControllers[index]);
                // Resetting to the pony count before the next pass works because no index gap can
                // reach it.
                minDist = m_PonyControllers.Count;
            }

            return sortedList;
        }

        public void SpeedUpProjectiles()
        {
            for (int i = 0; i < m_ActiveProjectiles.Count; ++i)
            {
                m_ActiveProjectiles[i].SpeedUp();
            }
        }

        public List<GamePieces.GamePieceBase> GetAllGamePiecesOnBoard()
        {
            List<GamePieces.GamePieceBase> gamePieces = new List<GamePieces.GamePieceBase>();

            for (int i = 0; i < m_TileRows.Count; ++i)
            {
                gamePieces.AddRange(m_TileRows[i].GetRowPieces());
            }
            // Passing through a HashSet keeps each piece once even if several rows return it. The
            // order of the result is not guaranteed.
            gamePieces = new List<GamePieces.GamePieceBase>(new HashSet<GamePieces.GamePieceBase>(gamePieces));
            return gamePieces;
        }

        public int GetNumberPocketPonies()
        {
            int nbPocketPonies = 0;
            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                if (m_PonyControllers[i].Exists)
                {
                    ++nbPocketPonies;
                }
            }
            return nbPocketPonies;
        }

        public void RefreshAllTiles()
        {
            for (int i = 0; i < m_TileRows.Count; ++i)
            {
                for (int j = 0; j < m_TileRows[i].Tiles.Length; ++j)
                {
                    m_TileRows[i].Tiles[j].RefreshTile();
                }
            }
        }

        public BoardTile GetTileAtPosition(Vector2Int position)
        {
            // Only the row index is checked here. The row's own lookup handles the column.
            if (position.y < 0 || position.y >= m_TileRows.Count)
            {
                return null;
            }

            return m_TileRows[position.y].GetTileAtPosition(position.x);
        }

        /// <summary>
        /// Unpauses, resets the progression and clears every projectile. If the turn context is
        /// already resetting, it stops there.
        /// </summary>
        public void Continue()
        {
            m_IsPaused = false;
            m_Progression.Reset();
            KillAllProjectiles();

            if(m_TurnContext.IsResetting)
            {
                return;
            }

            RefreshAllTiles();

            int TotalRowCount = m_TileRows.Count;
            int CurrentRowCount = 0;

            // Counts only the empty rows at the start of the list and stops at the first row
            // holding pieces. For example, with 8 rows where rows 0 and 1 are empty, TotalRowCount
            // becomes 6 and the wave is pushed back 7 spaces.
            for (int i = 0; i < m_TileRows.Count; i++)
            {
                CurrentRowCount = m_TileRows[i].GetRowPieces().Count;
                if (CurrentRowCount == 0)
                {
                    TotalRowCount -= 1;
                }
                else
                {
                    break;
                }
            }

            m_TurnContext.OnContinue();
            this.StartStoppableCoroutine(ResetWave(TotalRowCount + 1), true);
        }

        /// <summary>
        /// Does nothing here; derived boards can override it.
        /// </summary>
        public virtual void ResetCounter(int resetRowIndex)
        {

        }

        public virtual void LoadFromSave(SaveState saveState)
        {
            // Saved entries are matched to controllers by index, so the save must not hold more
            // ponies than there are controllers.
            for (int i = 0; i < saveState.Ponies.Count; ++i)
            {
                m_PonyControllers[i].LoadFromSave(saveState.Ponies[i]);
            }
        }

        /// <summary>
        /// Adds one new PonyInfo per controller, in controller order, to whatever the list already
        /// holds, which is the order LoadFromSave expects.
        /// </summary>
        public virtual void SaveCurrentState(ref SaveState saveState)
        {
            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                SaveState.PonyInfo ponyInfo = ScriptableObject.CreateInstance<SaveState.PonyInfo>();
                m_PonyControllers[i].SaveCurrentState(ref ponyInfo);
                saveState.Ponies.Add(ponyInfo);
            }
        }

        #region Pony Swap
        public void SwapPony(string faintedPonyId, string newPonyId)
        {
            // Enemy shots are cleared first, even when no matching pony is found.
            m_EnemyProjectileController.ClearActiveProjectiles();

            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                // Only the first existing pony with the fainted id is considered. The loop breaks
                // there even when that pony was already swapped, so it is never swapped twice
                // before ResetWave clears the list.
                if (m_PonyControllers[i].Exists && m_PonyControllers[i].PonyId == faintedPonyId)
                {
                    if (!m_SwappedPonies.Contains(m_PonyControllers[i]))
                    {
                        m_SwappedPonies.Add(m_PonyControllers[i]);
                        m_PonyControllers[i].SwapPonyOut(m_BoardInfo, m_ChallengeDefinition.MissionId, newPonyId, m_PonySharedMaterials, m_ColorRampBaseTex, m_ColorRampUITex);
                    }
                    break;
                }
            }
        }

        #endregion //Pony Swap
        #region Private Functions
        /// <summary>
        /// Walks only as far as the shorter of the controller list and the selected ponies. Any
        /// extra controllers are left uninitialized. PonySlots and SelectedBoosts are indexed the
        /// same way.
        /// </summary>
        protected virtual void InitializePonyControllers()
        {
            for (int i = 0; i < m_PonyControllers.Count && i < m_ChallengeDefinition.SelectedPonies.Count; ++i)
            {
                // In debug challenges a positive level from PonyLevels is passed explicitly.
                // Otherwise the overload without a level is used.
                if (m_ChallengeDefinition.IsDebug && m_ChallengeDefinition.PonyLevels.Count > i && m_ChallengeDefinition.PonyLevels[i] > 0)
                {
                    m_PonyControllers[i].Initialize(m_BoardInfo, m_ChallengeDefinition.MissionId, m_ChallengeDefinition.PonySlots[i], (eBoostType)m_ChallengeDefinition.SelectedBoosts[i], m_PonySharedMaterials, m_ColorRampBaseTex, m_ColorRampUITex, m_PonyProjectileController.ProjectilePool, m_ChallengeDefinition.PonyLevels[i]);
                }
                else
                {
                    m_PonyControllers[i].Initialize(m_BoardInfo, m_ChallengeDefinition.MissionId, m_ChallengeDefinition.PonySlots[i], (eBoostType)m_ChallengeDefinition.SelectedBoosts[i], m_PonySharedMaterials, m_ColorRampBaseTex, m_ColorRampUITex, m_PonyProjectileController.ProjectilePool);
                }
            }
        }

        protected virtual GameBoardInfo GetGameBoardInfo(List<string> pocketPonies, List<Overworld.Requirement.PonyRequirementData> slotRequirements)
        {
            // Height is the row count and width is the first row's tile count, so a board with no
            // rows is 0 by 0.
            Vector2Int boardSize = Vector2Int.zero;
            boardSize.y = m_TileRows.Count;

            if (m_TileRows.Count > 0)
            {
                boardSize.x = m_TileRows[0].Tiles.Length;
            }

            List<eElementId> requirementElements = new List<eElementId>();
            List<Overworld.Requirement.PonyElementRequirement> requirements = new List<Overworld.Requirement.PonyElementRequirement>();

            // Produces exactly one entry per slot: the element of the slot's first element
            // requirement, or NONE when it has none. For example, if slot 0 requires element E and
            // slot 1 has no requirement, the list is [E, NONE].
            for (int slotIndex = 0; slotIndex < slotRequirements.Count; ++slotIndex)
            {
                if (slotRequirements[slotIndex].HasRequirement)
                {
                    requirements = slotRequirements[slotIndex].GetRequirementsOfType<Overworld.Requirement.PonyElementRequirement>();
                    if (requirements.Count > 0)
                    {
                        requirementElements.Add(requirements[0].ElementId);
                    }
                }

                // Pads the list whenever the slot added nothing, which keeps entries aligned with
                // slot indices.
                if (requirementElements.Count <= slotIndex)
                {
                    requirementElements.Add(eElementId.NONE);
                }
            }

            List<eElementId> pocketPonyElements = new List<eElementId>();
            PocketPonyData ponyData = null;

            for (int slotIndex = 0; slotIndex < pocketPonies.Count; ++slotIndex)
            {
                ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(pocketPonies[slotIndex]);
                // A pony id with no data still takes a slot, as NONE, so indices keep matching the
                // selected ponies.
                pocketPonyElements.Add(ponyData == null ? eElementId.NONE : ponyData.Element);
            }

            return new GameBoardInfo(boardSize, m_TileSize, m_TileSpacing, 
                m_PonyControllers.Count, m_VisibilityLimit, m_TopBoardLimit, m_BottomBoardLimit,
                requirementElements, pocketPonyElements, m_ChallengeDefinition.CurrentMissionData.IsMaster);
        }

        /// <summary>
        /// Leaves m_BoardVisuals untouched when the location has no mapping. Resources.Load returns
        /// null when the path holds no BoardVisuals, which the caller checks for.
        /// </summary>
        protected virtual void LoadVisuals(eLocationId location)
        {
            if(eLocationId.LocationGameboard.ContainsKey(location))
            {
                m_BoardVisuals = Resources.Load<BoardVisuals>(string.Format(VISUALS_FORMAT, eLocationId.LocationGameboard[location]));
            }
            else
            {
                Debug.LogError("No game board set for location: " + location);
            }
        }

        void SetRandomSeed(string challengeId)
        {
            // The random sequence is seeded from a stable hash of the mission id, so the same mission
            // gives the same sequence in every run.
            UnityEngine.Random.InitState(System.Linq.Enumerable.Aggregate(challengeId, 17, (hash, character) => hash * 31 + character));
        }

        void LoadVisuals(eLocationId location, List<string> ponyIds, string missionId)
        {
            LoadVisuals(location);

            // If the location's visuals can't be loaded, it retries with the first hallway
            // location.
            if(m_BoardVisuals == null)
            {
                LoadVisuals(eLocationId.HALLWAY_1, ponyIds, missionId);
                return;
            }

            // Replaces the loaded prefab reference with a scene instance, places it under the
            // visuals parent, and resets its local position and scale.
            m_BoardVisuals = Instantiate(m_BoardVisuals);
            m_BoardVisuals.transform.parent = m_VisualsParent;
            m_BoardVisuals.transform.localPosition = Vector3.zero;
            m_BoardVisuals.transform.localScale = Vector3.one;
            // The master music track is passed only for master missions.
            m_BoardVisuals.Initialize(ponyIds, m_BoardInfo.IsMaster ? m_MasterMusicTrack : null);

            // The timer is optional. Anything reading BoardTimer has to handle null.
            m_BoardTimer = m_BoardVisuals.GetComponentInChildren<BoardTimer>();
            if (m_BoardTimer != null)
            {
                m_BoardTimer.Initialize(missionId);
            }
        }

        private void OnRestartCircleTransitionDone()
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            // Passing the same definition makes the restart replay this challenge.
            args.Add("ChallengeDefinition", m_ChallengeDefinition);

            FlowManager.Instance.TriggerAction(FLOW_RESTART_CHALLENGE, args, null);
        }

        /// <summary>
        /// Pushes the belts and all moving pieces back by nbSpaces rows, then returns swapped
        /// ponies and tells the turn context the reset is done. For example, a tile height of 100,
        /// spacing of 10 and 7 spaces give a distance of 770, which takes about 2.6 seconds at 300
        /// per second.
        /// </summary>
        IEnumerator ResetWave(int nbSpaces)
        {
            if (m_BoardTimer != null)
            {
                // The timer is completed at the start of the wave reset.
                m_BoardTimer.CompleteTimer(1f);
            }

            float moveBackDistance = nbSpaces * (BoardInfo.TileSize.y + BoardInfo.TileSpacing.y);
            Vector3 deltaDistance = Vector3.zero;

            m_TurnContext.PlayBeltSFX();
            for (float distance = 0; distance < moveBackDistance;)
            {
                // Waits out any pause, global or local, without moving, so no distance is lost.
                while (m_IsPaused || PauseManager.Instance.IsPaused)
                {
                    yield return null;
                }

                deltaDistance.y = Time.deltaTime * MOVE_BACK_SPEED;
                // Clamps the last step so the total moved is exactly the target distance. This
                // also ends the loop.
                if (distance + deltaDistance.y > moveBackDistance)
                {
                    deltaDistance.y = moveBackDistance - distance;
                }

                distance += deltaDistance.y;

                for (int i = 0; i < BoardVisuals.Belts.Count; ++i)
                {
                    // Belts move by the negative amount, while pieces get the positive delta
                    // through the turn context.
                    BoardVisuals.Belts[i].Move(-deltaDistance.y);
                }

                for (int i = 0; i < TurnContext.ActiveGamePieces.Count; ++i)
                {
                    m_TurnContext.MoveGamePiece(m_TurnContext.ActiveGamePieces[i], deltaDistance, true);
                }

                for (int i = 0; i < TurnContext.PushedBackGamePieces.Count; ++i)
                {
                    m_TurnContext.MoveGamePiece(m_TurnContext.PushedBackGamePieces[i], deltaDistance, true);
                }

                for (int i = 0; i < TurnContext.SpawningGamePieces.Count; ++i)
                {
                    m_TurnContext.MoveGamePiece(m_TurnContext.SpawningGamePieces[i], deltaDistance, true);
                }

                yield return null;
            }

            // Ponies swap back in only after the motion ends. Clearing the list lets them be
            // swapped again on a later continue.
            for (int i = 0; i < m_SwappedPonies.Count; ++i)
            {
                m_SwappedPonies[i].SwapPonyIn();
            }

            m_SwappedPonies.Clear();
            m_TurnContext.OnResetDone();
        }

        /// <summary>
        /// Event handler signature for the RefreshBoardTiles registration. The sender and arguments
        /// are ignored.
        /// </summary>
        protected void RefreshBoardTiles(object sender, params object[] args)
        {
            RefreshAllTiles();
        }

        #endregion //Private Functions

        #region Pausable Interface
        public void OnPause()
        {
            // Remembers the local pause state before forcing a pause, so OnResume goes back to it
            // rather than always unpausing.
            m_WasPaused = m_IsPaused;
            m_IsPaused = true;
        }

        public void OnResume()
        {
            m_IsPaused = m_WasPaused;
        }
        #endregion //Pausable Interface
    }
}
