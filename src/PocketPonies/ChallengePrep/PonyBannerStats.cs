using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The banner under a pony on the prep shelf: its level. It shows only for an unlocked pony, hides
    /// while the pony is chosen, and greys out for a pony that fits no slot or must be revived.
    /// </summary>
    public class PonyBannerStats : MonoBehaviour
    {
        private const string LEVEL_TEXT_KEY = "LEVEL_TEXT";

        [SerializeField] private GameObject m_Banner = null;
        [SerializeField] private LocalizedText m_LevelText = null;
        [SerializeField] private GameObject m_DisabledOverlay = null;
        [SerializeField] private List<AlriLix> m_BannerSprites = new List<AlriLix>();

        /// <summary>
        /// The caller colour-ramps the banner's sprites itself (GetBannerSprites).
        /// </summary>
        public void Initialize(DisplayPonyPrep pony, Dictionary<Material, Material> sharedMaterials)
        {
            m_LevelText.UpdateText(string.Format(LocalizationManager.Instance.GetLocalizedString(LEVEL_TEXT_KEY), pony.Level));
        }

        public List<AlriLix> GetBannerSprites()
        {
            return new List<AlriLix>(m_BannerSprites);
        }

        public void UpdateLockState(bool isUnlocked, bool isAvailable)
        {
            m_Banner.SetActive(isUnlocked);
            DisabledBanner(isUnlocked && !isAvailable);
        }

        /// <summary>
        /// There is no banner animation here, so immediate changes nothing.
        /// </summary>
        public void HideBanner(bool isHidden, bool immediate)
        {
            m_Banner.SetActive(!isHidden);
        }

        public void DisabledBanner(bool isDisabled)
        {
            m_DisabledOverlay.SetActive(isDisabled);
        }
    }
}
