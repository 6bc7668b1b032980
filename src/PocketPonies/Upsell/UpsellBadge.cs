using UnityEngine;

namespace PocketPonies.Upsell
{
    /// <summary>
    /// A badge offering a bonus for watching a rewarded ad: it is watching from the press of its ad button
    /// until the ad is watched or fails.
    /// </summary>
    public class UpsellBadge : MonoBehaviour
    {
        [SerializeField]
        private IncentivizedAdButton m_AdButton;

        private bool m_IsWatchingAd;

        public bool IsWatchingAd { get { return m_IsWatchingAd; } }

        private void Awake()
        {
            m_AdButton.ButtonFiredResponse += OnAdStarted;
            m_AdButton.OnSuccessCallback += OnAdEnded;
            m_AdButton.OnFailCallback += OnAdEnded;
        }

        private void OnDestroy()
        {
            m_AdButton.ButtonFiredResponse -= OnAdStarted;
            m_AdButton.OnSuccessCallback -= OnAdEnded;
            m_AdButton.OnFailCallback -= OnAdEnded;
        }

        private void OnAdStarted()
        {
            m_IsWatchingAd = true;
        }

        private void OnAdEnded()
        {
            m_IsWatchingAd = false;
        }
    }
}
