using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The name tag shown over a dragged boost.
    /// </summary>
    public class BoostInfo : MonoBehaviour
    {
        private const string BOOST_NAME_FORMAT = "BOOST_{0}";

        [SerializeField] private LocalizedText m_Text = null;

        public void Initialize(eBoostType boostType)
        {
            gameObject.SetActive(true);
            m_Text.SetKey(string.Format(BOOST_NAME_FORMAT, (string)boostType));
        }
    }
}
