using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The name banner under a boost on the prep shelf, in the boost's colour; it greys out while the
    /// player has none of that boost.
    /// </summary>
    public class BoostBanner : MonoBehaviour
    {
        private const string BOOST_NAME_FORMAT = "BOOST_{0}";

        [SerializeField] private LocalizedText m_Name = null;
        [SerializeField] private GameObject m_DisabledOverlay = null;

        /// <summary>
        /// The banner's sprites keep their own materials, so sharedMaterials is not needed here.
        /// </summary>
        public void Initialize(eBoostType boostType, Dictionary<Material, Material> sharedMaterials)
        {
            m_Name.SetKey(string.Format(BOOST_NAME_FORMAT, (string)boostType));
            if (eBoostType.BOOST_TEXT_COLOURS.ContainsKey(boostType))
            {
                m_Name.SetTextColor(eBoostType.BOOST_TEXT_COLOURS[boostType], true);
            }
        }

        public void DisabledBanner(bool isDisabled)
        {
            m_DisabledOverlay.SetActive(isDisabled);
        }
    }
}
