using UnityEngine;

namespace PocketPonies.Challenge.GamePieces.States
{
    /// <summary>
    /// The player's turn: the board's clock runs the time until the next wave while the player aims and
    /// shoots (with a disabled clock the turn ends once a volley is done). The game ends as soon as it is
    /// won or every pony fainted. Else, when the clock is out and no wave is being rewound, the shots still
    /// flying speed up and the next wave comes once they are done.
    /// </summary>
    public class PlayerTurnState : TurnState
    {
        [SerializeField]
        private PocketPonyProjectileController m_ProjectileController = null;

        private bool m_IsTurnOver;
        private bool m_AreShotsFlying;
        private bool m_HaveShotsSpedUp;

        protected override eTurnStateId Id { get { return eTurnStateId.PLAYER_TURN_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();
            m_IsTurnOver = false;
            m_AreShotsFlying = false;
            m_HaveShotsSpedUp = false;
            m_ProjectileController.OnShoot += OnShoot;
            m_ProjectileController.OnShotsDone += OnShotsDone;

            BoardTimer timer = m_TurnContext.GameBoard.BoardTimer;
            if (!timer.IsDisabled)
            {
                timer.StartTimer(m_TurnContext.TimeUntilNextWave, OnTimerDone);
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

            if (!m_IsTurnOver || m_TurnContext.IsResetting)
            {
                return;
            }

            if (m_AreShotsFlying || m_TurnContext.GameBoard.PonyControllers.Exists(pony => pony.IsShooting))
            {
                if (!m_HaveShotsSpedUp)
                {
                    m_HaveShotsSpedUp = true;
                    m_TurnContext.GameBoard.SpeedUpProjectiles();
                }
                return;
            }

            GoTo(eTurnStateId.SPAWN_STATE);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            m_ProjectileController.OnShoot -= OnShoot;
            m_ProjectileController.OnShotsDone -= OnShotsDone;
            m_TurnContext.GameBoard.BoardTimer.StopTimer();

            if (m_TurnContext.m_OnPlayerStateEnd != null)
            {
                m_TurnContext.m_OnPlayerStateEnd();
            }
        }

        private void OnShoot()
        {
            m_AreShotsFlying = true;
        }

        private void OnShotsDone()
        {
            m_AreShotsFlying = false;
            if (m_TurnContext.GameBoard.BoardTimer.IsDisabled)
            {
                m_IsTurnOver = true;
            }
        }

        private void OnTimerDone()
        {
            m_IsTurnOver = true;
        }
    }
}
