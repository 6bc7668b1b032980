using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Info box for a boost: its name and what it does. Boosts have no element.
    /// </summary>
    public class BoostInfoBox : BaseInfoBox
    {
        private const string BOOST_NAME_FORMAT = "BOOST_{0}";
        private const string BOOST_DESC_FORMAT = "BOOST_DESC_{0}";

        protected override eElementId ColourRampElementId
        {
            get { return eElementId.NONE; }
        }

        public void Initialize(string boostType, Dictionary<Material, Material> sharedMaterials)
        {
            m_SpecialTitle.SetKey(string.Format(BOOST_NAME_FORMAT, boostType));
            m_SpecialDesc.SetKey(string.Format(BOOST_DESC_FORMAT, boostType));
            ColourRampSprites(sharedMaterials);
        }
    }
}
