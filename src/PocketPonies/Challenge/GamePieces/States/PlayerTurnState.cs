using UnityEngine;

namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// The player's turn: the board's clock runs the time until the next wave while the player aims and
    /// shoots (with a disabled clock the turn ends once a volley is done). The game ends as soon as it is
    /// won or every pony fainted; else, when the clock is out and no wave is being rewound, the next wave
    /// comes.
    /// </summary>
    public class PlayerTurnState : TurnState
    {
        [SerializeField]
        private PocketPonyProjectileController m_ProjectileController = null;

        private bool m_IsTurnOver;

        protected override eTurnStateId Id { get { return eTurnStateId.PLAYER_TURN_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            m_IsTurnOver = false;

            BoardTimer timer = m_TurnContext.GameBoard.BoardTimer;
            if (timer.IsDisabled)
            {
                m_ProjectileController.OnShotsDone += OnTurnOver;
            }
            else
            {
                timer.StartTimer(m_TurnContext.TimeUntilNextWave, OnTurnOver);
            }

            if (m_TurnContext.m_OnPlayerStateBegun != null)
            {
                m_TurnContext.m_OnPlayerStateBegun();
            }
        }

        public override void UpdateState()
        {
            if (!m_TurnContext.GameBoard.HasAlivePonies)
            {
                m_TurnContext.TryEndGame();
                GoTo(eTurnStateId.END_STATE);
                return;
            }

            m_TurnContext.TryEndGame();

            if (m_IsTurnOver && !m_TurnContext.IsResetting)
            {
                GoTo(eTurnStateId.SPAWN_STATE);
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            m_ProjectileController.OnShotsDone -= OnTurnOver;
            m_TurnContext.GameBoard.BoardTimer.StopTimer();

            if (m_TurnContext.m_OnPlayerStateEnd != null)
            {
                m_TurnContext.m_OnPlayerStateEnd();
            }
        }

        private void OnTurnOver()
        {
            m_IsTurnOver = true;
        }
    }
}
