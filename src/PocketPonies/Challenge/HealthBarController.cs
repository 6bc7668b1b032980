using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// Makes the health bars of the board: a piece's, in its element's colours, and a pony's.
    /// </summary>
    public class HealthBarController : MonoBehaviour
    {
        [SerializeField]
        private HealthBar m_GamePieceHealthBar = null;
        [SerializeField]
        private PonyHealthBar m_PonyHealthBar = null;

        public HealthBar GetGamePieceHealthBar(eElementId elementId)
        {
            HealthBar healthBar = Instantiate(m_GamePieceHealthBar, transform);
            if (healthBar.FillSprite != null)
            {
                eElementId.SetMultiRampColor(elementId, healthBar.FillSprite);
            }
            return healthBar;
        }

        public PonyHealthBar GetPonyHealthBar()
        {
            return Instantiate(m_PonyHealthBar, transform);
        }
    }
}
