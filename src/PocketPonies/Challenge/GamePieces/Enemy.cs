using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// An enemy: a damageable piece removed when it dies, whose actions (its data's Actions, run by the
    /// action components listed in the same order) it carries out one after the other each turn.
    /// </summary>
    public class Enemy : Damageable<EnemyData>
    {
        [Header("Enemy")]
        [SerializeField]
        private List<GamePieceActionBase> m_Actions = new List<GamePieceActionBase>();

        private int m_ActionCount;
        private int m_NextAction = -1;

        /// <summary>
        /// Whether it is still carrying out its turn's actions.
        /// </summary>
        public bool IsRunningActions { get { return m_NextAction >= 0; } }

        public override void Initialize(GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo)
        {
            base.Initialize(gameBoardInfo, gamePieceLevelInfo);

            m_NextAction = -1;
            m_ActionCount = m_Data != null ? Mathf.Min(m_Actions.Count, m_Data.Actions.Count) : 0;
            for (int i = 0; i < m_ActionCount; ++i)
            {
                InitializeAction(m_Actions[i], m_Data.Actions[i]);
            }
        }

        public void DoActions()
        {
            if (IsActive && m_ActionCount > 0)
            {
                m_NextAction = 0;
                RunAction(m_Actions[0]);
            }
        }

        protected override void OnActionDone()
        {
            base.OnActionDone();

            if (m_NextAction >= 0)
            {
                ++m_NextAction;
                if (IsActive && m_NextAction < m_ActionCount)
                {
                    RunAction(m_Actions[m_NextAction]);
                }
                else
                {
                    m_NextAction = -1;
                }
            }
        }

        protected override void OnHealthUpdateDone()
        {
            base.OnHealthUpdateDone();
            if (IsDead)
            {
                OnRemoved();
            }
        }

        protected override void OnRemoved()
        {
            m_NextAction = -1;
            base.OnRemoved();
        }
    }
}
