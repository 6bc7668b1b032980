using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A piece on the challenge board, set up from its level info (id, element, wave and place in the
    /// wave). It is inactive above the board's top, becomes active on the board (its colliders on) and
    /// falls when it passes the bottom, where its front-line action runs; then it is removed and waits
    /// its repool delay. The board's tiles tell it which tiles it stands on.
    /// </summary>
    public class GamePieceBase : MonoBehaviour, ICollisionListener, IPausable
    {
        #region Enums
        protected enum ePieceState
        {
            INACTIVE,
            ACTIVE,
            FALLING,
            REMOVED
        }
        #endregion

        #region Constants
        private static readonly Vector2Int OFF_BOARD = new Vector2Int(-1, -1);
        #endregion

        #region Serialized Members
        [SerializeField]
        private float m_RepoolDelay = 0.5f;
        [SerializeField]
        protected GamePieceActionBase m_FrontLineAction = null;
        #endregion

        #region Members
        protected GameBoardInfo m_BoardInfo;
        private GamePieceLevelInfo m_LevelInfo;
        private ePieceState m_State = ePieceState.INACTIVE;
        private bool m_IsInitialized;
        private bool m_IsPaused;
        private bool m_HasFrontLineAction;
        private float m_PoolingTime;
        private GamePieceActionBase m_RunningAction;
        private List<BoardTile> m_ParentTiles = new List<BoardTile>();
        #endregion

        #region Properties
        public string Id { get { return m_LevelInfo.Id; } }
        public eElementId ElementId { get { return m_LevelInfo.Element; } }
        public int WaveIndex { get { return m_LevelInfo.WaveIndex; } }
        public Vector2Int WavePosition { get { return m_LevelInfo.WavePosition; } }

        /// <summary>
        /// The position of the first tile it stands on; (-1, -1) off the board.
        /// </summary>
        public Vector2Int BoardPosition { get { return m_ParentTiles.Count > 0 ? m_ParentTiles[0].BoardPosition : OFF_BOARD; } }

        public bool IsActive { get { return m_State == ePieceState.ACTIVE; } }
        public bool IsReadyToRepool { get { return m_State == ePieceState.REMOVED && m_PoolingTime >= m_RepoolDelay; } }
        public bool HasBeenReleased { get; set; }

        /// <summary>
        /// Whether the piece still counts for the challenge's tallies.
        /// </summary>
        public bool CanBeCounted { get; set; }
        #endregion

        #region Public Methods
        public virtual void Initialize(GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo)
        {
            if (!m_IsInitialized)
            {
                m_IsInitialized = true;
                OnFirstInitialization(gameBoardInfo);
            }

            m_BoardInfo = gameBoardInfo;
            m_LevelInfo = gamePieceLevelInfo;
            m_State = ePieceState.INACTIVE;
            m_IsPaused = false;
            m_PoolingTime = 0.0f;
            m_RunningAction = null;
            m_ParentTiles.Clear();
            HasBeenReleased = false;
            CanBeCounted = true;
            EnableComponents(false);

            GamePieceData data = GamePieceManager.Instance.GetGamePieceData(Id);
            m_HasFrontLineAction = m_FrontLineAction != null && data != null && data.FrontLine != null;
            if (m_HasFrontLineAction)
            {
                InitializeAction(m_FrontLineAction, data.FrontLine);
            }

            GameEvents.Fire(GameEvent.OnGamePieceSpawned, this);
        }

        /// <summary>
        /// Takes the identity (level info) of another piece.
        /// </summary>
        public virtual void CopyFrom(GamePieceBase gamePiece)
        {
            m_LevelInfo = gamePiece.m_LevelInfo;
        }

        public virtual void UpdateGamePiece()
        {
            CheckActivationState(true);

            if (m_RunningAction != null && !m_IsPaused && !m_RunningAction.ActionUpdate())
            {
                m_RunningAction = null;
                OnActionDone();
            }
        }

        /// <summary>
        /// Activates the piece when it has come down onto the board, deactivates it when it went back
        /// above the top, and makes it fall once it passed the bottom. With modifyBehaviourState its
        /// behaviours are resumed or paused with it.
        /// </summary>
        public void CheckActivationState(bool modifyBehaviourState)
        {
            float y = transform.position.y;
            if (m_State == ePieceState.INACTIVE && y <= m_BoardInfo.TopTransfrom.position.y)
            {
                OnActivated(modifyBehaviourState);
            }
            else if (m_State == ePieceState.ACTIVE && y > m_BoardInfo.TopTransfrom.position.y)
            {
                OnDeactivated(modifyBehaviourState);
            }
            else if (m_State == ePieceState.ACTIVE && y < m_BoardInfo.BottomTransform.position.y)
            {
                StartFalling();
            }
        }

        public void UpdatePoolingTimer()
        {
            m_PoolingTime += Time.deltaTime;
        }

        /// <summary>
        /// Takes the piece off the board at once, to be returned to its pool by the caller.
        /// </summary>
        public void ForceRelease()
        {
            m_State = ePieceState.REMOVED;
            m_RunningAction = null;
            m_ParentTiles.Clear();
            HasBeenReleased = true;
        }

        public virtual void EnableComponents(bool enable)
        {
            foreach (Collider2D pieceCollider in GetComponentsInChildren<Collider2D>(true))
            {
                pieceCollider.enabled = enable;
            }
        }

        public virtual void PauseBehaviours(bool isPaused)
        {
            if (isPaused)
            {
                OnPause();
            }
            else
            {
                OnResume();
            }
        }

        public virtual void OnPause()
        {
            m_IsPaused = true;
        }

        public virtual void OnResume()
        {
            m_IsPaused = false;
        }

        /// <summary>
        /// A shot bounces off the piece.
        /// </summary>
        public virtual bool HandleCollision(IProjectile projectile, Vector2 hit)
        {
            projectile.Bounce();
            return true;
        }

        public bool HasParentTile(Func<BoardTile, bool> match)
        {
            return m_ParentTiles.Exists(tile => match(tile));
        }

        /// <summary>
        /// Whether it stands on a tile at one of the positions, which is then given.
        /// </summary>
        public bool HasParentTile(IList<Vector2Int> positions, ref Vector2Int position)
        {
            for (int i = 0; i < m_ParentTiles.Count; ++i)
            {
                if (positions.Contains(m_ParentTiles[i].BoardPosition))
                {
                    position = m_ParentTiles[i].BoardPosition;
                    return true;
                }
            }
            return false;
        }

        public void AddParentTile(BoardTile tile)
        {
            m_ParentTiles.Add(tile);
        }

        public void RemoveParentTile(BoardTile tile)
        {
            m_ParentTiles.Remove(tile);
        }

        public virtual void SaveCurrentState(ref SaveState.GamePieceInfo gamePieceInfo)
        {
            gamePieceInfo.Id = Id;
            gamePieceInfo.LevelInfo = m_LevelInfo;
            gamePieceInfo.Element = ElementId;
            gamePieceInfo.Position = transform.localPosition;
        }

        public virtual void LoadFromSave(SaveState.GamePieceInfo gamePieceInfo)
        {
            transform.localPosition = gamePieceInfo.Position;
        }
        #endregion

        #region Protected Methods
        protected virtual void OnFirstInitialization(GameBoardInfo gameBoardInfo)
        {
        }

        protected void InitializeAction(GamePieceActionBase action, GamePieceActionData actionData)
        {
            action.AssignData(this, actionData);
            action.Initialize(m_BoardInfo);
        }

        protected void RunAction(GamePieceActionBase action)
        {
            m_RunningAction = action;
            action.DoAction();
        }

        /// <summary>
        /// The running action finished: a falling piece is then removed.
        /// </summary>
        protected virtual void OnActionDone()
        {
            if (m_State == ePieceState.FALLING)
            {
                OnRemoved();
            }
        }

        protected virtual void OnActivated(bool modifyBehaviourState = true)
        {
            m_State = ePieceState.ACTIVE;
            EnableComponents(true);
            if (modifyBehaviourState)
            {
                PauseBehaviours(false);
            }
            GameEvents.Fire(GameEvent.OnGamePieceActivated, this);
        }

        protected virtual void OnDeactivated(bool modifyBehaviourState = true)
        {
            m_State = ePieceState.INACTIVE;
            EnableComponents(false);
            if (modifyBehaviourState)
            {
                PauseBehaviours(true);
            }
            GameEvents.Fire(GameEvent.OnGamePieceDeactivated, this);
        }

        /// <summary>
        /// The piece leaves the board: it waits its repool delay, then its pool takes it back.
        /// </summary>
        protected virtual void OnRemoved()
        {
            if (m_State == ePieceState.REMOVED)
            {
                return;
            }

            m_State = ePieceState.REMOVED;
            m_RunningAction = null;
            m_PoolingTime = 0.0f;
            m_ParentTiles.Clear();
            EnableComponents(false);
            GameEvents.Fire(GameEvent.OnGamePieceRemoved, this);
        }
        #endregion

        #region Private Methods
        private void StartFalling()
        {
            m_State = ePieceState.FALLING;
            GameEvents.Fire(GameEvent.OnGamePieceStartedFalling, this);

            if (m_HasFrontLineAction)
            {
                RunAction(m_FrontLineAction);
            }
            else
            {
                OnRemoved();
            }
        }
        #endregion
    }
}
