using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The button that switches the pony shelf between the classic and the rainbow ponies (kept as
    /// the prep's rainbow mode); the shelf is reordered in the new form.
    /// </summary>
    public class PonySortButton : MonoBehaviour
    {
        [SerializeField] private UIButton m_Button = null;

        private ChallengePrepPonies m_Ponies;

        public void Initialize(ChallengePrepPonies ponies)
        {
            m_Ponies = ponies;
            m_Button.ButtonFiredResponse -= OnButtonFired;
            m_Button.ButtonFiredResponse += OnButtonFired;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnButtonFired()
        {
            bool isRainbow = !RainbowMode.IsEnabled(RainbowMode.eLocation.CHALLENGE_PREP);
            RainbowMode.ToggleMode(RainbowMode.eLocation.CHALLENGE_PREP, isRainbow);
            Singleton<PocketPonyProgressionManager>.Instance.UpdatePonyOrderList(isRainbow);
            m_Ponies.Refresh();
        }
    }
}
