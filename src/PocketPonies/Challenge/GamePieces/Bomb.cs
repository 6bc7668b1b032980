namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A bomb: when it dies it blows up across the board (its data's blast radius) and is removed.
    /// </summary>
    public class Bomb : Damageable<BombData>
    {
        protected override void OnHealthUpdateDone()
        {
            base.OnHealthUpdateDone();
            if (IsDead && IsActive)
            {
                GameEvents.Fire(GameEvent.TriggerBombOnGameBoard, this, m_Data);
                OnRemoved();
            }
        }
    }
}
