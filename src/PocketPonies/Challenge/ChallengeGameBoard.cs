namespace PocketPonies.Challenge
{
    /// <summary>
    /// The board of a mission's challenge: each pony gets its health bar as soon as it is set up, so the
    /// turns start with the ponies' health (a fatigued pony fainted) and the default pony selected.
    /// </summary>
    public class ChallengeGameBoard : GameBoard
    {
        protected override void InitializePonyControllers()
        {
            base.InitializePonyControllers();

            for (int i = 0; i < m_PonyControllers.Count; ++i)
            {
                if (m_PonyControllers[i].Exists)
                {
                    m_PonyControllers[i].AddHealthBar(m_TurnContext.HealthBarController.GetPonyHealthBar());
                }
            }
        }
    }
}
