/*
 * Runs a board challenge one turn at a time. It reads rows of level data into waves, moves game
 * pieces down the board, and tracks each piece as it passes through spawning, active, front-line,
 * pushed-back and pooling lists. Game events registered in Initialize move pieces between those
 * lists, and OnGameEnded unregisters them. Removed pieces wait in the pooling list until
 * SetupNextWave hands the ready ones back to their pools. The selected pony is held in static
 * fields, so every instance shares it. SaveCurrentState and LoadFromSave carry row indexes,
 * distances, destroyed and damaged records and piece lists across sessions, and LoadFromSave needs
 * the level data that Initialize builds.
 */
using TelraTia.Patterns.Pooling;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.GamePieces.States;
using PocketPonies.Overworld;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// Builds on Context's state switching (SetCurrentState, m_PreviousStateId and Update) and adds
    /// the piece lists and row counters a level run needs.
    /// </summary>
    public class TurnContext : Context
    {
        #region Constants
        /// <summary>
        /// Pools whose prefab appears in the level data are pre-filled with this many objects by
        /// TemporalFill.
        /// </summary>
        private const int POOL_FILL_COUNT = 6;
        private const float POOL_FILL_INTERVAL = 0.1f;
        /// <summary>
        /// SetupNextWave multiplies this per-row time by the pushed-back rows: with the default of
        /// 5 and 3 rows, the next wave waits 15.
        /// </summary>
        private const string CONFIG_KEY_PUSHBACK_TIME_PER_ROW = "PushbackTimePerRow";
        private const float DEFAULT_PUSHBACK_TIME_PER_ROW = 5f;
        /// <summary>
        /// Any piece whose new y lies above the board's top transform gets this fixed z, whatever
        /// affectZ says.
        /// </summary>
        private const float BELOW_ARCH_Z_POSITION = -1.5f;
        /// <summary>
        /// The AudioManager uses this key for the belt loop when playing, pausing, resuming,
        /// stopping and removing it.
        /// </summary>
        private const string ENEMY_FORWARD_SFX_LOOP = "ENEMY_FORWARD_SFX_LOOP";
        #endregion

        #region Delegates
        public Action m_OnPlayerStateEnd;
        public Action m_OnPlayerStateBegun;
        #endregion

        #region SerializedData
        [SerializeField]
        private GameBoard m_GameBoard;

        [SerializeField]
        private PocketPonySpecialAbilityController m_SpecialController;

        [SerializeField]
        private PocketPonyProjectileController m_ProjectileController;

        [SerializeField]
        private HealthBarController m_HealthBarController;

        [SerializeField]
        private PonyTouchController m_PonyTouchController;

        /// <summary>
        /// Each pool is keyed by its prefab name in m_GamePiecePoolDictionary, so the names must be
        /// unique or Dictionary.Add throws.
        /// </summary>
        [SerializeField, Header("Spawning")]
        private List<GameObjectPool> m_GamePiecePools;

        /// <summary>
        /// Both belt clips are handed to PlayLoopingSFX, the loop first and the end clip second.
        /// </summary>
        [SerializeField, Header("SFX")]
        private AudioClip m_BeltSFXLoop;

        [SerializeField]
        private AudioClip m_BeltSFXEnd;
        #endregion

        #region Member Vars
        /// <summary>
        /// These are static, so every TurnContext shares them. m_LastSelectedPony is what
        /// SelectPreviousPony restores after a freeze or revive.
        /// </summary>
        private static PonyController m_CurrentSelectedPony;
        private static PonyController m_LastSelectedPony = null;
        /// <summary>
        /// The fields below marked Temp are scratch values that are overwritten on each use and
        /// carry no state between calls.
        /// </summary>
        private GameObjectPool m_TempPool;

        // Actions
        private Action m_EndEndTurnFTUX;
        private Action m_StopEndTurnFTUXTimer;
        private Action m_StartFTUXFrontLineAttack;
        private Action m_OnNewPonySelected;
        private Action m_Start2ndPonyFTUX;

        // Level Data
        protected List<string> m_LevelIds;
        /// <summary>
        /// Holds the first level's data with every further level appended to it by CreateLevelData.
        /// </summary>
        protected LevelDataNew m_LevelData;
        /// <summary>
        /// Set by OnLevelDataDone once the last level row has been read, and by LoadFromSave when
        /// the saved row index is past the end; OnContinue clears it so rows can be read again.
        /// </summary>
        protected bool m_HasSpawnedAllGamePieces = false;

        // Turn Data
        private int m_PushedBackRows;
        private float m_PushBackTimePerRow;
        /// <summary>
        /// World-space distance for the current advance, as rows times (TileSpacing.y +
        /// TileSize.y). The moved and remaining values are kept in step by the CurrentDistanceMoved
        /// setter.
        /// </summary>
        private float m_DistanceToMove = 0f;
        private float m_CurrentDistanceMoved = 0f;
        private float m_RemainingMoveDistance = 0f;
        /// <summary>
        /// Number of board rows the coming advance covers. RefreshWarningList flags enemies and
        /// bombs whose tile row is below this count.
        /// </summary>
        private int m_RowsToMove;
        private int m_PreviousRowIndex;
        /// <summary>
        /// Index of the next level row to read. OnContinue moves it back to the start row of the
        /// revive wave.
        /// </summary>
        protected int m_RowIndex;
        private float m_TimeUntilNextWave;
        private int m_PreviousNumRowsMoved;
        private int m_WaveNumber;
        private bool m_IsResetting = false;
        /// <summary>
        /// The wave a continue rewinds to at most. PostSpawnSetup sets it to the previous wave
        /// while any pony is alive.
        /// </summary>
        private int m_ReviveWaveIndex = 0;

        // Spawning
        private string m_StartState = (string)eTurnStateId.START_STATE;
        /// <summary>
        /// Maps a prefab name to its pool. Piece Ids are looked up here, so a piece's Id must match
        /// its prefab name to be pooled.
        /// </summary>
        private Dictionary<string, GameObjectPool> m_GamePiecePoolDictionary = new Dictionary<string, GameObjectPool>();
        private List<GamePieceLevelInfo> m_SpawningGamePieceInfos = new List<GamePieceLevelInfo>();
        private List<GamePieces.GamePieceBase> m_SpawningGamePieces = new List<GamePieces.GamePieceBase>();
        /// <summary>
        /// A piece is expected to sit in at most one of these lists; the event listeners below move
        /// it from one to another.
        /// </summary>
        private List<GamePieces.GamePieceBase> m_ActiveGamePieces = new List<GamePieces.GamePieceBase>();
        private List<GamePieces.GamePieceBase> m_PoolingGamePieces = new List<GamePieces.GamePieceBase>();
        private List<GamePieces.GamePieceBase> m_WarningGamePieces = new List<GamePieces.GamePieceBase>();
        private List<GamePieces.GamePieceBase> m_FrontLineActionGamePieces = new List<GamePieces.GamePieceBase>();
        private List<GamePieces.GamePieceBase> m_PushedBackGamePieces = new List<GamePieces.GamePieceBase>();

        /// <summary>
        /// Both are keyed by wave index and then by a piece's position in that wave; damaged
        /// entries store current health.
        /// </summary>
        private Dictionary<int, List<Vector2Int>> m_DestroyedGamePieces = new Dictionary<int, List<Vector2Int>>();
        private Dictionary<int, Dictionary<Vector2Int, int>> m_DamagedGamePieces = new Dictionary<int, Dictionary<Vector2Int, int>>();

        // Temporary
        private float m_TempRatio;
        /// <summary>
        /// Rebuilt each unpaused Update from the four live lists. OnContinue reads it as it stood
        /// at the last Update.
        /// </summary>
        private List<GamePieces.GamePieceBase> m_AllGamePieces = new List<GamePieces.GamePieceBase>();
        private Vector3 m_TempPosition = Vector3.zero;
        private GamePieces.GamePieceBase m_TempGamePiece;
        private IDamageable m_TempDamageable;
        private IWall m_TempWall;
        #endregion

        #region Properties
        public GameBoard GameBoard
        {
            get { return m_GameBoard; }
        }

        public HealthBarController HealthBarController
        {
            get { return m_HealthBarController; }
        }

        /// <summary>
        /// The setter never lets null overwrite the last selection. If A is current and null is
        /// set, last becomes A; if nothing is current and B is set, last becomes B.
        /// </summary>
        public static PonyController CurrentSelectedPony
        {
            get
            {
                return m_CurrentSelectedPony;
            }
            private set
            {
                if (m_CurrentSelectedPony != null)
                {
                    m_LastSelectedPony = m_CurrentSelectedPony;
                }
                else if (value != null)
                {
                    m_LastSelectedPony = value;
                }

                m_CurrentSelectedPony = value;
            }
        }

        public Action EndEndTurnFTUX
        {
            get
            {
                return m_EndEndTurnFTUX;
            }

            set
            {
                m_EndEndTurnFTUX = value;
            }
        }

        public Action StopEndTurnFTUXTimer
        {
            get
            {
                return m_StopEndTurnFTUXTimer;
            }

            set
            {
                m_StopEndTurnFTUXTimer = value;
            }
        }

        public Action StartFTUXFrontLineAttack
        {
            get
            {
                return m_StartFTUXFrontLineAttack;
            }

            set
            {
                m_StartFTUXFrontLineAttack = value;
            }
        }

        public Action OnNewPonySelected
        {
            get
            {
                return m_OnNewPonySelected;
            }

            set
            {
                m_OnNewPonySelected = value;
            }
        }

        public Action Start2ndPonyFTUX
        {
            get
            {
                return m_Start2ndPonyFTUX;
            }

            set
            {
                m_Start2ndPonyFTUX = value;
            }
        }

        /// <summary>
        /// Returned without a wrapper, so callers can change it, whereas ActiveGamePieces and
        /// FallingGamePieces come as read-only wrappers.
        /// </summary>
        public IList<GamePieces.GamePieceBase> SpawningGamePieces
        {
            get { return m_SpawningGamePieces; }
        }

        public IList<GamePieces.GamePieceBase> ActiveGamePieces
        {
            get { return m_ActiveGamePieces.AsReadOnly(); }
        }

        /// <summary>
        /// Exposes the front-line list, the pieces that OnGamePieceStartedFalling took out of play.
        /// </summary>
        public IList<GamePieces.GamePieceBase> FallingGamePieces
        {
            get { return m_FrontLineActionGamePieces.AsReadOnly(); }
        }

        public IList<GamePieces.GamePieceBase> WarningGamePieces
        {
            get { return m_WarningGamePieces; }
        }

        public IList<GamePieces.GamePieceBase> PushedBackGamePieces
        {
            get { return m_PushedBackGamePieces; }
        }

        public IList<GamePieceLevelInfo> SpawningGamePieceInfos
        {
            get { return m_SpawningGamePieceInfos; }
        }

        public Dictionary<int, List<Vector2Int>> DestroyedGamePieces
        {
            get { return m_DestroyedGamePieces; }
        }

        public Dictionary<int, Dictionary<Vector2Int, int>> DamagedGamePieces
        {
            get { return m_DamagedGamePieces; }
        }

        public float DistanceToMove
        {
            get { return m_DistanceToMove; }
        }

        /// <summary>
        /// Setting this also refreshes the remaining distance: with 10 to move and 4 moved, 6
        /// remain. AdjustSpawningMoveDistance works from that remainder.
        /// </summary>
        public float CurrentDistanceMoved
        {
            get { return m_CurrentDistanceMoved; }
            set
            {
                m_CurrentDistanceMoved = value;
                m_RemainingMoveDistance = m_DistanceToMove - m_CurrentDistanceMoved;
            }
        }

        public float TimeUntilNextWave
        {
            get { return m_TimeUntilNextWave; }
        }

        public bool HasSpawnedAllGamePieces
        {
            get { return m_HasSpawnedAllGamePieces; }
        }

        /// <summary>
        /// Returns true for an empty list, so a board with no active pieces counts as all walls in
        /// HasWon.
        /// </summary>
        public bool AreAllActiveGamePiecesWalls
        {
            get
            {
                for (int i = 0; i < m_ActiveGamePieces.Count; ++i)
                {
                    m_TempWall = m_ActiveGamePieces[i] as IWall;
                    if (m_TempWall == null)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public int WaveNumber
        {
            get { return m_WaveNumber; }
            set { m_WaveNumber = value; }
        }

        public PonyTouchController PonyTouchController
        {
            get { return m_PonyTouchController; }
        }

        public bool IsResetting
        {
            get { return m_IsResetting; }
        }

        public LevelDataNew LevelData
        {
            get { return m_LevelData; }
        }

        public int EnemyCount { get; protected set; }
        #endregion

        #region Unity Overrides
        /// <summary>
        /// Returns before base.Update while paused, so neither the state machine nor any piece or
        /// timer advances.
        /// </summary>
        protected override void Update()
        {
            if (PauseManager.Instance.IsPaused || m_GameBoard.IsPaused)
            {
                return;
            }

            base.Update();

            // Iterating a snapshot means that handlers moving a piece between lists during the
            // loop cannot make it skip or repeat pieces.
            m_AllGamePieces.Clear();
            m_AllGamePieces.AddRange(m_SpawningGamePieces);
            m_AllGamePieces.AddRange(m_ActiveGamePieces);
            m_AllGamePieces.AddRange(m_FrontLineActionGamePieces);
            m_AllGamePieces.AddRange(m_PushedBackGamePieces);

            // While the freeze timer runs, pieces only check their activation; the countdown moves
            // only while the board timer is active or disabled, and a super timer still updates.
            if (m_GameBoard.FrozenTimerDuration > 0)
            {
                if (m_GameBoard.BoardTimer.TimerIsActive || m_GameBoard.BoardTimer.IsDisabled)
                {
                    m_GameBoard.FrozenTimerDuration -= Time.deltaTime;
                }

                if (m_GameBoard.BoardTimer != null && m_GameBoard.BoardTimer.IsSuper)
                {
                    m_GameBoard.BoardTimer.UpdateTimer();
                }

                // When the countdown ends it is clamped to 0, the frozen look is stopped and the
                // stun effect is taken off every active piece.
                if (m_GameBoard.FrozenTimerDuration <= 0)
                {
                    m_GameBoard.FrozenTimerDuration = 0;
                    m_GameBoard.BoardTimer.StopFrozenEffect();
                    StopStunEffect();
                }

                for (int i = 0; i < m_AllGamePieces.Count; i++)
                {
                    m_AllGamePieces[i].CheckActivationState(true);
                }
            }
            else
            {
                for (int i = 0; i < m_AllGamePieces.Count; ++i)
                {
                    m_AllGamePieces[i].UpdateGamePiece();
                }

                if (m_GameBoard.BoardTimer != null)
                {
                    m_GameBoard.BoardTimer.UpdateTimer();
                }
            }

            // Pooling pieces tick their timers in both branches, so a freeze does not delay their
            // return to a pool.
            for (int i = 0; i < m_PoolingGamePieces.Count; i++)
            {
                m_PoolingGamePieces[i].UpdatePoolingTimer();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Prepares the TurnContext with important information
        /// </summary>
        /// <param name="levelIds">Ids of the levels to play</param>
        public virtual void Initialize(List<string> levelIds)
        {
            // CreateLevelData must run before pony setup, because it builds the pools and
            // EnemyCount from these ids.
            m_LevelIds = levelIds;
            CreateLevelData();

            for (var i = 0; i < m_GameBoard.PonyControllers.Count; ++i)
            {
                m_GameBoard.PonyControllers[i].RegisterCallbacks(
                    OnPonySelectionButtonFired,
                    OnPonyControllerDied,
                    OnPonyFrozen,
                    OnSpecialAbilityFired,
                    OnPonyControllerFired);
            }

            SelectDefaultPony();

            m_SpecialController.Initialize(m_GameBoard, OnSpecialCompleted);
            m_PonyTouchController.gameObject.SetActive(false);

            m_PushBackTimePerRow = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_PUSHBACK_TIME_PER_ROW, DEFAULT_PUSHBACK_TIME_PER_ROW);

            // Each registration here has a matching Unregister in OnGameEnded; the handlers are
            // the protected methods with the same names.
            GameEvents.Register(GameEvent.OnGamePieceActivated, this);
            GameEvents.Register(GameEvent.OnGamePieceDeactivated, this);
            GameEvents.Register(GameEvent.OnGamePieceRemoved, this);
            GameEvents.Register(GameEvent.OnGamePieceStartedFalling, this);
            GameEvents.Register(GameEvent.OnGamePieceDestroyed, this);
            GameEvents.Register(GameEvent.ActionPushBackGamePieces, this);
            GameEvents.Register(GameEvent.ActionPauseTimer, this);
            GameEvents.Register(GameEvent.OnPocketPonyUnfrozen, this);
            GameEvents.Register(GameEvent.OnPocketPonyRevived, this);
        }

        /// <summary>
        /// Enters START_STATE unless LoadFromSave has swapped in the saved state.
        /// </summary>
        public void StartTurnOrder(bool enableTouchController)
        {
            m_PonyTouchController.gameObject.SetActive(enableTouchController);
            SetCurrentState(m_StartState);
        }

        /// <summary>
        /// Tries to end the game
        /// </summary>
        public void TryEndGame()
        {
            // Failure is checked first, so if no pony is alive the fail payoff runs even when the
            // win condition also holds. If neither holds, nothing happens.
            if (HasFailed())
            {
                m_GameBoard.KillAllProjectiles();
                m_GameBoard.GoToFailPayoff();
            }
            else if (HasWon())
            {
                OnGameEnded();
                m_GameBoard.GoToSuccessPayoff();
            }
        }

        /// <summary>
        /// Manually end game - success
        /// </summary>
        public void Debug_EndGame()
        {
            // Unlike TryEndGame, this goes to the success payoff through GameBoard.Progression.
            OnGameEnded();
            m_GameBoard.Progression.GoToSuccessPayoff();
        }

        /// <summary>
        /// Pushed-back rows take priority over new level rows. With 5 pushed rows and 4 tile rows,
        /// 4 rows move, 1 is kept for later and the wait is 4 times the per-row time. If neither
        /// branch runs, the distance and row count keep their earlier values.
        /// </summary>
        public void SetupNextWave()
        {
            // Handing ready pieces back to their pools first lets the coming wave reuse them.
            ReturnGamePiecesToPool();
            m_SpawningGamePieceInfos.Clear();
            m_PreviousRowIndex = m_RowIndex;

            if (m_PushedBackGamePieces.Count > 0 && m_PushedBackRows > 0)
            {
                m_RowsToMove = Mathf.Min(m_GameBoard.TileRows.Count, m_PushedBackRows);
                m_DistanceToMove = m_RowsToMove * (m_GameBoard.TileSpacing.y + m_GameBoard.TileSize.y);
                m_PushedBackRows -= m_RowsToMove;
                m_TimeUntilNextWave = m_RowsToMove * m_PushBackTimePerRow;
            }
            else if (!m_HasSpawnedAllGamePieces)
            {
                // Both are zeroed here because CollectNextWaveGamePieceInfos adds to them row by
                // row.
                m_DistanceToMove = 0;
                m_RowsToMove = 0;
                CollectNextWaveGamePieceInfos();
                m_WaveNumber++;
            }
        }

        public void MoveGamePieces(IList<GamePieces.GamePieceBase> gamePieces, Vector3 deltaMovement, bool affectZ = true)
        {
            for (int i = 0; i < gamePieces.Count; ++i)
            {
                MoveGamePiece(gamePieces[i], deltaMovement, affectZ);
            }
        }

        /// <summary>
        /// The ratio is 0 at the board top and 1 at the bottom, clamped. With top y 10, bottom y 0,
        /// new y 7.5, top z 4 and bottom z 0, the ratio is 0.25 and the floored lerp gives z 3.
        /// </summary>
        public void MoveGamePiece(GamePieces.GamePieceBase gamePiece, Vector3 deltaMovement, bool affectZ = true)
        {
            m_TempPosition = gamePiece.transform.position + deltaMovement;
            m_TempRatio = Mathf.Clamp01((m_GameBoard.BoardInfo.TopTransfrom.position.y - m_TempPosition.y) / (m_GameBoard.BoardInfo.TopTransfrom.position.y - m_GameBoard.BoardInfo.BottomTransform.position.y));
            if (m_TempPosition.y > m_GameBoard.BoardInfo.TopTransfrom.position.y)
            {
                m_TempPosition.z = BELOW_ARCH_Z_POSITION;
            }
            else if (affectZ)
            {
                // At Benchmark.Quality 0 or below, every piece on the board shares the bottom z
                // instead of a depth based on its row.
                if (Benchmark.Quality <= 0)
                {
                    m_TempPosition.z = m_GameBoard.BoardInfo.BottomTransform.position.z;
                }
                else
                {
                    m_TempPosition.z = Mathf.Floor(Mathf.Lerp(m_GameBoard.BoardInfo.TopTransfrom.position.z, m_GameBoard.BoardInfo.BottomTransform.position.z, m_TempRatio));
                }
            }
            gamePiece.transform.position = m_TempPosition;
        }

        /// <summary>
        /// Kicks off the next turn
        /// </summary>
        public virtual void PostSpawnSetup()
        {
            if (m_GameBoard.HasAlivePonies)
            {
                m_ReviveWaveIndex = m_WaveNumber - 1;
            }

            if (!m_HasSpawnedAllGamePieces)
            {
                m_RowsToMove = 0;
                bool foundDelayedRow = false;
                for (int i = m_RowIndex; i < m_LevelData.TimeBetweenRows.Count && !foundDelayedRow; ++i)
                {
                    foundDelayedRow = m_LevelData.TimeBetweenRows[i] > 0f;
                    ++m_RowsToMove;
                }
            }
            RefreshWarningList();
            // Writes the field directly, so the remaining distance set through the property is not
            // recalculated here.
            m_CurrentDistanceMoved = 0;
        }

        public void RefreshWarningList()
        {
            // Highlight the tiles that will be moved next based if they have enemies in them
            m_GameBoard.RefreshAllTiles();

            // Clear warnings list
            m_WarningGamePieces.Clear();

            // Gather list of enemies and bombs that are going to be repositioned
            for (int i = 0; i < m_ActiveGamePieces.Count; ++i)
            {
                // Only enemies and bombs on a tile whose board row y is below m_RowsToMove are
                // flagged; other piece types are never warned about.
                if (m_ActiveGamePieces[i].HasParentTile((x) => { return x.BoardPosition.y < m_RowsToMove; }))
                {
                    if (m_ActiveGamePieces[i] is Enemy || m_ActiveGamePieces[i] is Bomb)
                    {
                        m_WarningGamePieces.Add(m_ActiveGamePieces[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Used to assign game piece pools
        /// </summary>
        public GamePieces.GamePieceBase GetGamePieceFromPool(string id)
        {
            if (m_GamePiecePoolDictionary.ContainsKey(id))
            {
                m_TempPool = m_GamePiecePoolDictionary[id];

                if (m_TempPool != null && m_TempPool.Prefab != null)
                {
                    return m_TempPool.Get().GetComponent<GamePieces.GamePieceBase>();
                }
            }

            return null;
        }

        public void StopSpecial()
        {
            m_SpecialController.StopSpecial();
        }

        /// <summary>
        /// Rewinds to the earliest wave among the revive index and all tracked pieces: with a
        /// revive index of 3 and pieces from waves 2 and 4, rows restart at wave 2's RowStartIndex.
        /// Front-line pieces are marked not to be counted.
        /// </summary>
        public void OnContinue()
        {
            if (m_IsResetting)
            {
                // If CONTINUE has already been pressed, we shouldn't reset it again
                return;
            }

            // m_IsResetting stays true until OnResetDone, which blocks a second continue and makes
            // SaveCurrentState store the player turn state.
            SetCurrentState((string)eTurnStateId.PLAYER_TURN_STATE);

            m_IsResetting = true;
            m_HasSpawnedAllGamePieces = false;
            int testminRowIndex = m_ReviveWaveIndex;

            for (int i = 0; i < m_AllGamePieces.Count; ++i)
            {

                // If they've been hit by a pony, the player gets go grace period
                if (m_FrontLineActionGamePieces.Contains(m_AllGamePieces[i]))
                {
                    m_AllGamePieces[i].CanBeCounted = false;
                }

                if (m_AllGamePieces[i].WaveIndex < testminRowIndex)
                {
                    testminRowIndex = m_AllGamePieces[i].WaveIndex;
                }
            }

            m_RowIndex = m_LevelData.WaveDatas[testminRowIndex].RowStartIndex;
        }

        /// <summary>
        /// Called when the reset animation is complete
        /// </summary>
        public void OnResetDone()
        {
            m_GameBoard.ResetCounter(m_RowIndex);

            StopBeltSFX();

            // Remove enemies that aren't on the board
            ForceRepoolGamePieces(m_SpawningGamePieces);

            // Remove enemies that are still on the board
            ForceRepoolGamePieces(m_ActiveGamePieces);

            // Remove enemies that aren't on the board
            ForceRepoolGamePieces(m_PushedBackGamePieces);

            // Force Clear warning list
            m_WarningGamePieces.Clear();

            m_IsResetting = false;
        }

        /// <summary>
        /// m_LevelData must already exist, since Rows.Count is read here. Distance to move is
        /// restored before the CurrentDistanceMoved property, so the remaining distance comes out
        /// right.
        /// </summary>
        public void LoadFromSave(SaveState.TurnContextInfo turnInfo)
        {
            m_RowIndex = turnInfo.RowIndex;
            m_PreviousRowIndex = turnInfo.PreviousRowIndex;
            m_DistanceToMove = turnInfo.DistanceToMove;
            CurrentDistanceMoved = turnInfo.CurrentDistanceMoved;
            m_TimeUntilNextWave = turnInfo.TimeUntilNextWave;
            m_StartState = (string)turnInfo.StateId;
            m_PreviousNumRowsMoved = turnInfo.PreviousNumRowsMoved;
            m_DestroyedGamePieces = turnInfo.DestroyedGamePieces;
            m_DamagedGamePieces = turnInfo.DamagedGamePieces;
            m_ReviveWaveIndex = turnInfo.ReviveWaveIndex;
            // The wave counter restarts at the revive wave, not at the wave that was running when
            // the game was saved.
            m_WaveNumber = m_ReviveWaveIndex;

            m_GameBoard.BoardTimer.LoadFromSave(turnInfo);

            if (m_RowIndex >= m_LevelData.Rows.Count)
            {
                m_HasSpawnedAllGamePieces = true;
            }

            SpawnLoadedGamePieces(turnInfo.ActiveGamePieces, ref m_ActiveGamePieces);
            SpawnLoadedGamePieces(turnInfo.PushedBackGamePieces, ref m_PushedBackGamePieces);
            SpawnLoadedGamePieces(turnInfo.SpawningGamePieces, ref m_SpawningGamePieces);
        }

        /// <summary>
        /// The player turn state is stored when there is no previous state, it was the player turn,
        /// no pony is alive, or a reset is running; otherwise loading resumes in the spawn state.
        /// </summary>
        public void SaveCurrentState(ref SaveState.TurnContextInfo turnInfo)
        {
            if (string.IsNullOrEmpty(m_PreviousStateId) || m_PreviousStateId == (string)eTurnStateId.PLAYER_TURN_STATE || !m_GameBoard.HasAlivePonies || m_IsResetting)
            {
                turnInfo.StateId = eTurnStateId.PLAYER_TURN_STATE;
            }
            else
            {
                turnInfo.StateId = eTurnStateId.SPAWN_STATE;
            }

            turnInfo.RowIndex = m_RowIndex;
            turnInfo.PreviousRowIndex = m_PreviousRowIndex;
            turnInfo.DistanceToMove = m_DistanceToMove;
            turnInfo.CurrentDistanceMoved = m_CurrentDistanceMoved;
            turnInfo.TimeUntilNextWave = m_TimeUntilNextWave;
            turnInfo.PreviousNumRowsMoved = m_PreviousNumRowsMoved;
            turnInfo.DestroyedGamePieces = m_DestroyedGamePieces;
            turnInfo.ReviveWaveIndex = m_ReviveWaveIndex;

            // The damage records are refreshed with the current health of every active piece
            // before they are written.
            for (int i = 0; i < m_ActiveGamePieces.Count; ++i)
            {
                AddDamagedGamePiece(m_ActiveGamePieces[i]);
            }

            turnInfo.DamagedGamePieces = m_DamagedGamePieces;

            if (m_GameBoard.BoardTimer != null)
            {
                m_GameBoard.BoardTimer.SaveCurrentState(ref turnInfo);
            }

            // Each piece is saved into its own new GamePieceInfo and appended, so the turnInfo
            // lists should start empty. Front-line pieces are not saved.
            SaveState.GamePieceInfo gamePieceInfo;
            for (int i = 0; i < m_ActiveGamePieces.Count; ++i)
            {
                gamePieceInfo = ScriptableObject.CreateInstance<SaveState.GamePieceInfo>();
                m_ActiveGamePieces[i].SaveCurrentState(ref gamePieceInfo);
                turnInfo.ActiveGamePieces.Add(gamePieceInfo);
            }

            for (int i = 0; i < m_SpawningGamePieces.Count; ++i)
            {
                gamePieceInfo = ScriptableObject.CreateInstance<SaveState.GamePieceInfo>();
                m_SpawningGamePieces[i].SaveCurrentState(ref gamePieceInfo);
                turnInfo.SpawningGamePieces.Add(gamePieceInfo);
            }

            for (int i = 0; i < m_PushedBackGamePieces.Count; ++i)
            {
                gamePieceInfo = ScriptableObject.CreateInstance<SaveState.GamePieceInfo>();
                m_PushedBackGamePieces[i].SaveCurrentState(ref gamePieceInfo);
                turnInfo.PushedBackGamePieces.Add(gamePieceInfo);
            }
        }

        public void PlayBeltSFX()
        {
            AudioManager.Instance.PlayLoopingSFX(ENEMY_FORWARD_SFX_LOOP, null, m_BeltSFXLoop, m_BeltSFXEnd, 1f, false);
        }

        /// <summary>
        /// Pause and resume act only while the belt loop is playing, so neither starts it.
        /// </summary>
        public void PauseBeltSFX()
        {
            if (AudioManager.Instance.IsLoopingSFXPlaying(ENEMY_FORWARD_SFX_LOOP))
            {
                AudioManager.Instance.PauseLoopingSFX(ENEMY_FORWARD_SFX_LOOP);
            }
        }

        public void ResumeBeltSFX()
        {
            if (AudioManager.Instance.IsLoopingSFXPlaying(ENEMY_FORWARD_SFX_LOOP))
            {
                AudioManager.Instance.ResumeLoopingSFX(ENEMY_FORWARD_SFX_LOOP);
            }
        }

        public void StopBeltSFX()
        {
            AudioManager.Instance.StopLoopingSFX(ENEMY_FORWARD_SFX_LOOP, false);
        }

        /// <summary>
        /// Projectiles are cleared and the end state is entered before the belt loop is removed and
        /// the event handlers are unregistered.
        /// </summary>
        public void OnGameEnded()
        {
            m_GameBoard.KillAllProjectiles();
            SetCurrentState((string)eTurnStateId.END_STATE);

            if (AudioManager.Instance.IsLoopingSFXPlaying(ENEMY_FORWARD_SFX_LOOP))
            {
                AudioManager.Instance.RemoveLoopingSFX(ENEMY_FORWARD_SFX_LOOP);
            }

            GameEvents.Unregister(GameEvent.OnGamePieceActivated, this);
            GameEvents.Unregister(GameEvent.OnGamePieceDeactivated, this);
            GameEvents.Unregister(GameEvent.OnGamePieceRemoved, this);
            GameEvents.Unregister(GameEvent.OnGamePieceStartedFalling, this);
            GameEvents.Unregister(GameEvent.OnGamePieceDestroyed, this);
            GameEvents.Unregister(GameEvent.ActionPushBackGamePieces, this);
            GameEvents.Unregister(GameEvent.ActionPauseTimer, this);
            GameEvents.Unregister(GameEvent.OnPocketPonyUnfrozen, this);
            GameEvents.Unregister(GameEvent.OnPocketPonyRevived, this);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The first level is the base and each later id is appended in list order; EnemyCount
        /// comes from the combined data.
        /// </summary>
        protected virtual void CreateLevelData()
        {
            if (m_LevelIds.Count > 0)
            {
                m_LevelData = LevelDataManager.GetLevelData(m_LevelIds[0]);
                LevelDataNew nextLevelData;

                for (int i = 1; i < m_LevelIds.Count; i++)
                {
                    nextLevelData = LevelDataManager.GetLevelData(m_LevelIds[i]);
                    m_LevelData.Append(nextLevelData);
                }
            }

            InitializeGamePiecePools(m_LevelData);
            EnemyCount = m_LevelData.TotalEnemies;
        }

        /// <summary>
        /// Goes through the list of pools and records them in a dictionary paired by their prefab names
        /// </summary>
        protected void InitializeGamePiecePools(LevelDataNew levelData)
        {
            HashSet<string> objectsInPool = new HashSet<string>();
            List<GamePieceLevelInfo> rowInfoList = levelData.GetPieceInfos();
            for (int i = 0; i < rowInfoList.Count; ++i)
            {
                objectsInPool.Add(rowInfoList[i].Id);
            }

            for (int i = 0; i < m_GamePiecePools.Count; ++i)
            {
                m_GamePiecePoolDictionary.Add(m_GamePiecePools[i].Prefab.name, m_GamePiecePools[i]);

                if (objectsInPool.Contains(m_GamePiecePools[i].Prefab.name))
                {
                    m_GamePiecePools[i].TemporalFill(POOL_FILL_COUNT, POOL_FILL_INTERVAL);
                }
            }
        }

        /// <summary>
        /// Reads rows until one has a non-zero delay or the data runs out. With delays 0, 0, 3,
        /// three rows are read, the distance grows by three row heights and the wait becomes 3.
        /// </summary>
        protected virtual void CollectNextWaveGamePieceInfos()
        {
            bool movedGamePiece = false;

            while (!movedGamePiece && !m_HasSpawnedAllGamePieces && m_RowIndex < m_LevelData.TimeBetweenRows.Count)
            {
                m_TimeUntilNextWave = m_LevelData.TimeBetweenRows[m_RowIndex];
                movedGamePiece = m_TimeUntilNextWave != 0;
                m_SpawningGamePieceInfos.AddRange(m_LevelData.GetRowPieceInfos(m_RowIndex));

                m_DistanceToMove += m_GameBoard.TileSpacing.y + m_GameBoard.TileSize.y;
                m_RowIndex++;
                ++m_RowsToMove;

                // The loop is bounded by TimeBetweenRows.Count, but completion is judged by
                // Rows.Count.
                if (m_RowIndex >= m_LevelData.Rows.Count)
                {
                    OnLevelDataDone();
                }
            }
        }

        /// <summary>
        /// Virtual hook run once the last row has been read; subclasses can add more behaviour
        /// here.
        /// </summary>
        protected virtual void OnLevelDataDone()
        {
            m_HasSpawnedAllGamePieces = true;
        }

        /// <summary>
        /// Winning needs every row read, every active piece to be a wall and nothing still pushed
        /// back.
        /// </summary>
        protected virtual bool HasWon()
        {
            return HasSpawnedAllGamePieces && AreAllActiveGamePiecesWalls && m_PushedBackGamePieces.Count == 0;
        }

        protected bool HasFailed()
        {
            return !GameBoard.HasAlivePonies;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Picks the first pony that exists and has health, in the order returned for board
        /// position (2, 0). If none qualifies, the selection stays as it was.
        /// </summary>
        private void SelectDefaultPony()
        {
            var ponies = m_GameBoard.GetClosestPonyControllerOrder(new Vector2Int(2, 0));
            for (int i = 0; i < ponies.Count; ++i)
            {
                if (ponies[i].Exists && ponies[i].CurrentHealth > 0)
                {
                    CurrentSelectedPony = ponies[i];
                    CurrentSelectedPony.Select(false);
                    break;
                }
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Ignores the pony already selected, a dead pony and a frozen pony. The new pony's
        /// Select(true) is held back while a special runs, and OnSpecialCompleted selects it later.
        /// </summary>
        private void OnPonySelectionButtonFired(PonyController ponyController)
        {
            if (ponyController != CurrentSelectedPony && ponyController.Health > 0 && !ponyController.IsFrozen)
            {
                if (CurrentSelectedPony != null)
                {
                    CurrentSelectedPony.Deselect();
                }
                CurrentSelectedPony = ponyController;
                if (!m_SpecialController.IsRunning)
                {
                    CurrentSelectedPony.Select(true);
                }

                if (OnNewPonySelected != null)
                {
                    OnNewPonySelected.Invoke();
                }
            }
        }

        /// <summary>
        /// Only the death of the selected pony changes the selection, and the next pony is chosen
        /// by SelectDefaultPony.
        /// </summary>
        private void OnPonyControllerDied(PonyController ponyController)
        {
            if (ponyController == CurrentSelectedPony)
            {
                CurrentSelectedPony.Deselect();
                CurrentSelectedPony = null;

                SelectDefaultPony();
            }
        }

        private void OnPonyControllerFired(PonyController ponyController)
        {
            // The pony's earlier projectiles are cleared before each new shot.
            m_GameBoard.KillPonyProjectiles();
            m_ProjectileController.Shoot(ponyController);
        }

        /// <summary>
        /// The firing pony becomes selected, all projectiles are cleared and tiles refreshed before
        /// the special starts; OnSpecialCompleted then selects the pony without the true flag.
        /// </summary>
        private void OnSpecialAbilityFired(PonyController ponyController)
        {
            if (CurrentSelectedPony != null)
            {
                CurrentSelectedPony.Deselect();
            }

            CurrentSelectedPony = ponyController;
            m_GameBoard.KillAllProjectiles();
            m_GameBoard.RefreshAllTiles();
            m_SpecialController.DoSpecial(ponyController);
        }

        private void OnSpecialCompleted()
        {
            if (CurrentSelectedPony != null)
            {
                CurrentSelectedPony.Select(false);
            }
        }

        /// <summary>
        /// Leaves nothing selected; SelectPreviousPony restores the pony when OnPocketPonyUnfrozen
        /// or OnPocketPonyRevived arrives.
        /// </summary>
        private void OnPonyFrozen(PonyController ponyController)
        {
            if (ponyController == CurrentSelectedPony)
            {
                CurrentSelectedPony.Deselect();
                CurrentSelectedPony = null;
            }
        }
        #endregion

        #region Spawning Logic
        /// <summary>
        /// Only active pieces lose the stun effect; pieces in other lists are not touched.
        /// </summary>
        private void StopStunEffect()
        {
            for (int i = 0; i < m_ActiveGamePieces.Count; ++i)
            {
                GameBoardEventListener.ToggleEffect(m_ActiveGamePieces[i].gameObject, typeof(StunEffect), false, null);
            }
        }

        /// <summary>
        /// Pieces whose id has no pool are skipped. Each loaded piece is parented here,
        /// initialised, given a health bar for its element if it can take damage, and then given
        /// its saved values.
        /// </summary>
        private void SpawnLoadedGamePieces(List<SaveState.GamePieceInfo> gamePieceInfoList, ref List<GamePieces.GamePieceBase> myList)
        {
            for (int i = 0; i < gamePieceInfoList.Count; ++i)
            {
                m_TempGamePiece = GetGamePieceFromPool(gamePieceInfoList[i].Id);
                if (m_TempGamePiece != null)
                {
                    m_TempGamePiece.transform.parent = transform;
                    m_TempGamePiece.Initialize(m_GameBoard.BoardInfo, gamePieceInfoList[i].LevelInfo);

                    m_TempDamageable = m_TempGamePiece as IDamageable;
                    if (m_TempDamageable != null)
                    {
                        m_TempDamageable.AssignHealthBar(m_HealthBarController.GetGamePieceHealthBar(gamePieceInfoList[i].Element));
                    }

                    m_TempGamePiece.LoadFromSave(gamePieceInfoList[i]);
                    myList.Add(m_TempGamePiece);
                }
            }
        }

        /// <summary>
        /// The index moves forward only when nothing was removed, so no piece is skipped.
        /// HasBeenReleased stops a piece being released twice, and ready pieces whose id has no
        /// pool are dropped from the list without being released.
        /// </summary>
        private void ReturnGamePiecesToPool()
        {
            int i = 0;
            while (i < m_PoolingGamePieces.Count)
            {
                if (m_PoolingGamePieces[i].IsReadyToRepool)
                {
                    if (m_GamePiecePoolDictionary.ContainsKey(m_PoolingGamePieces[i].Id) && !m_PoolingGamePieces[i].HasBeenReleased)
                    {
                        m_PoolingGamePieces[i].HasBeenReleased = true;
                        m_GamePiecePoolDictionary[m_PoolingGamePieces[i].Id].Release(m_PoolingGamePieces[i].gameObject);
                        m_PoolingGamePieces[i].transform.localPosition = Vector3.zero;
                    }

                    m_PoolingGamePieces.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Pieces whose id has no pool are not released, but the whole list is cleared anyway.
        /// </summary>
        private void ForceRepoolGamePieces(List<GamePieces.GamePieceBase> listToPool)
        {
            string id = string.Empty;
            for (int i = 0; i < listToPool.Count; ++i)
            {
                id = listToPool[i].Id;

                if (m_GamePiecePoolDictionary.ContainsKey(id))
                {
                    listToPool[i].ForceRelease();
                    m_GamePiecePoolDictionary[id].Release(listToPool[i].gameObject);
                    listToPool[i].transform.localPosition = Vector3.zero;
                }
            }

            listToPool.Clear();
        }

        /// <summary>
        /// Whole rows left in the remainder become pushed-back rows. With a row height of 2, 6 to
        /// move and 1 moved, 5 remain, giving 2 rows; the distance drops to 2 and pushed rows rise
        /// by 2.
        /// </summary>
        private void AdjustSpawningMoveDistance()
        {
            int numRowsMoved = Mathf.FloorToInt(m_RemainingMoveDistance / (m_GameBoard.TileSpacing.y + m_GameBoard.TileSize.y));
            m_DistanceToMove = Mathf.Max(0f, m_DistanceToMove - (numRowsMoved * (m_GameBoard.TileSpacing.y + m_GameBoard.TileSize.y)));
            m_PushedBackRows += numRowsMoved;
        }

        /// <summary>
        /// Only IDamageable pieces are recorded. A later call for the same wave and position
        /// overwrites the stored health.
        /// </summary>
        private void AddDamagedGamePiece(GamePieces.GamePieceBase gamePiece)
        {
            m_TempDamageable = gamePiece as IDamageable;
            if (m_TempDamageable != null)
            {
                if (!m_DamagedGamePieces.ContainsKey(gamePiece.WaveIndex))
                {
                    m_DamagedGamePieces.Add(gamePiece.WaveIndex, new Dictionary<Vector2Int, int>());
                }

                if (m_DamagedGamePieces[gamePiece.WaveIndex].ContainsKey(gamePiece.WavePosition))
                {
                    m_DamagedGamePieces[gamePiece.WaveIndex][gamePiece.WavePosition] = m_TempDamageable.CurrentHealth;
                }
                else
                {
                    m_DamagedGamePieces[gamePiece.WaveIndex].Add(gamePiece.WavePosition, m_TempDamageable.CurrentHealth);
                }
            }
        }

        /// <summary>
        /// Acts only when nothing is selected, so a pony the player picked in the meantime is kept.
        /// </summary>
        private void SelectPreviousPony()
        {
            if (CurrentSelectedPony == null && m_LastSelectedPony != null)
            {
                CurrentSelectedPony = m_LastSelectedPony;
                CurrentSelectedPony.Select(false);
            }
        }
        #endregion

        #region Event Listeners
        /// <summary>
        /// Only pieces taken from the pushed-back or spawning lists become active. If a freeze is
        /// running, the newly active piece gets the stun effect.
        /// </summary>
        protected void OnGamePieceActivated(object sender, params object[] args)
        {
            m_TempGamePiece = (GamePieces.GamePieceBase)sender;
            if (m_TempGamePiece != null)
            {
                bool foundPiece = false;
                foundPiece |= m_PushedBackGamePieces.Remove(m_TempGamePiece);
                foundPiece |= m_SpawningGamePieces.Remove(m_TempGamePiece);

                if (foundPiece)
                {
                    m_ActiveGamePieces.Add(m_TempGamePiece);
                    if (m_GameBoard.FrozenTimerDuration > 0)
                    {
                        GameBoardEventListener.ToggleEffect(m_TempGamePiece.gameObject, typeof(StunEffect), true, null);
                    }
                }
            }
        }

        /// <summary>
        /// An active piece that deactivates goes back to the pushed-back list and loses its
        /// warning.
        /// </summary>
        protected void OnGamePieceDeactivated(object sender, params object[] args)
        {
            m_TempGamePiece = (GamePieces.GamePieceBase)sender;
            if (m_TempGamePiece != null)
            {
                m_WarningGamePieces.Remove(m_TempGamePiece);
                if (m_ActiveGamePieces.Remove(m_TempGamePiece))
                {
                    m_PushedBackGamePieces.Add(m_TempGamePiece);
                }
            }
        }

        /// <summary>
        /// A piece found in any tracked list moves to the pooling list, where
        /// ReturnGamePiecesToPool collects it once it is ready. Untracked pieces are ignored.
        /// </summary>
        protected void OnGamePieceRemoved(object sender, params object[] args)
        {
            m_TempGamePiece = sender as GamePieces.GamePieceBase;
            if (m_TempGamePiece != null)
            {
                bool foundPiece = false;
                m_WarningGamePieces.Remove(m_TempGamePiece);
                foundPiece |= m_ActiveGamePieces.Remove(m_TempGamePiece);
                foundPiece |= m_FrontLineActionGamePieces.Remove(m_TempGamePiece);
                foundPiece |= m_SpawningGamePieces.Remove(m_TempGamePiece);
                foundPiece |= m_PushedBackGamePieces.Remove(m_TempGamePiece);

                if (foundPiece)
                {
                    m_PoolingGamePieces.Add(m_TempGamePiece);
                }
            }
        }

        /// <summary>
        /// Active pieces move to the front-line list. Damage is recorded in either case.
        /// </summary>
        protected void OnGamePieceStartedFalling(object sender, params object[] args)
        {
            m_TempGamePiece = sender as GamePieces.GamePieceBase;
            if (m_TempGamePiece != null)
            {
                if (m_ActiveGamePieces.Contains(m_TempGamePiece))
                {
                    m_ActiveGamePieces.Remove(m_TempGamePiece);
                    m_FrontLineActionGamePieces.Add(m_TempGamePiece);
                }

                AddDamagedGamePiece(m_TempGamePiece);
            }
        }

        /// <summary>
        /// GAME EVENT - ActionPushBackGamePieces: Pushes back enemies because we bought another move back!
        /// </summary>
        protected void ActionPushBackGamePieces(object sender, params object[] args)
        {
            int numRows = args.Length > 0 ? (int)args[0] : -1;
            if (numRows > 0)
            {
                m_PushedBackGamePieces.AddRange(m_SpawningGamePieces);
                m_SpawningGamePieces.Clear();
                m_PushedBackRows += numRows;

                AdjustSpawningMoveDistance();
            }
        }

        /// <summary>
        /// Does the same as a push-back but adds no rows, so only the remaining whole rows become
        /// pushed-back rows.
        /// </summary>
        protected void ActionPauseTimer(object sender, params object[] args)
        {
            m_PushedBackGamePieces.AddRange(m_SpawningGamePieces);
            m_SpawningGamePieces.Clear();

            AdjustSpawningMoveDistance();
        }

        protected void OnPocketPonyUnfrozen(object sender, params object[] args)
        {
            SelectPreviousPony();
        }

        protected void OnPocketPonyRevived(object sender, params object[] args)
        {
            SelectPreviousPony();
        }

        /// <summary>
        /// The piece comes from args[0], not from the sender. A wave position already recorded is
        /// not added again.
        /// </summary>
        protected void OnGamePieceDestroyed(object sender, params object[] args)
        {
            m_TempGamePiece = args.Length > 0 ? args[0] as GamePieces.GamePieceBase : null;
            if (m_TempGamePiece != null)
            {
                if (!m_DestroyedGamePieces.ContainsKey(m_TempGamePiece.WaveIndex))
                {
                    m_DestroyedGamePieces.Add(m_TempGamePiece.WaveIndex, new List<Vector2Int>());
                }

                if (!m_DestroyedGamePieces[m_TempGamePiece.WaveIndex].Contains(m_TempGamePiece.WavePosition))
                {
                    m_DestroyedGamePieces[m_TempGamePiece.WaveIndex].Add(m_TempGamePiece.WavePosition);
                }
            }
        }
        #endregion
    }
}
