using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// Fills a special button from the enemies its pony destroys: a spark of the enemy's element where it
    /// died, and the share of a fill of the pony's rarity ("SpecialFill_{rarity}" in the configuration).
    /// </summary>
    public class SpecialButtonFillEffect : MonoBehaviour
    {
        private const string CONFIG_KEY_FILL_FORMAT = "SpecialFill_{0}";

        [SerializeField]
        private ParticleSystem m_Sparks = null;
        [SerializeField]
        private float m_FillPerKill = 0.25f;

        private SpecialButton m_Button;
        private float m_Fill;

        public void Initialize(SpecialButton button, ePocketPonyRarity rarity)
        {
            m_Button = button;
            m_Fill = ConfigurationManager.Instance.GetFloatValue(string.Format(CONFIG_KEY_FILL_FORMAT, rarity), m_FillPerKill);
        }

        public void Trigger(Vector2 origin, eElementId elementId)
        {
            if (m_Sparks != null)
            {
                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                Color colour = Color.white;
                eElementId.SetMultiRampColor(elementId, ref colour);
                emitParams.startColor = colour;
                emitParams.position = origin;
                m_Sparks.Emit(emitParams, 1);
            }

            m_Button.SetFillRatio(m_Button.Ratio + m_Fill);
        }
    }
}
