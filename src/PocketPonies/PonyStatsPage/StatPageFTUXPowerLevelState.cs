/*
 * Guides the player to the centred stat page's power level button. OnBegin disables the button,
 * lets its touches through, forces the button onto the LevelUp path with triggering blocked, and
 * plays a circle hint. When the hint hides, the button is enabled and a ripple hint and a narrated
 * panel appear. A tap hides the panel and stops both hints. GoToPowerLevel then allows triggering
 * and fires the button from code. The step finishes when focus returns, and OnEnd records that the
 * post-grind FTUX has been seen.
 */
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.PonyStatsPage
{

    public class StatPageFTUXPowerLevelState : StatPageFTUXState
    {
        private const string CIRCLE_HINT_ID = "STATS_CIRCLE_HINT";
        private const string RIPPLE_HINT_ID = "STATS_RIPPLE_HINT";

        private const float HINT_RADIUS = 90.0f;

        [SerializeField]
        private StatPageScrollItemController m_ScrollItemController;

        private StatPage m_StatPage;

        public override void OnBegin()
        {
            base.OnBegin();
            List<StatPage> statPages = new List<StatPage>();
            m_ScrollItemController.ItemContainersParent.GetComponentsInChildren(true, statPages);
            m_StatPage = m_ScrollItemController.CentredStatPage;
            m_StatPage.PowerLevelController.PowerLevelButton.SetEnabled(false);
            SingletonComponent<TouchManager>.Instance.AddToAllowableTouches(m_StatPage.PowerLevelController.PowerLevelButton.TouchHandler);
            m_StatPage.PowerLevelController.ForcePowerLevelPopup();
            m_StatPage.PowerLevelController.CanTriggerPowerLevel = false;
            SingletonComponent<HintManager>.Instance.PlayCircleHint(CIRCLE_HINT_ID, m_StatPage.PowerLevelController.PowerLevelButton.transform.position, HINT_RADIUS, 0, null, "GUI", OnScreenHidden);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            SaveManager.Instance.HasSeenPostGrindFTUX = true;
        }

        public override string GetNextStateId()
        {
            return eStatPageFTUXStateId.END_STATE;
        }

        public override void GainFocus(Dictionary<string, object> parameters)
        {
            base.GainFocus(parameters);
            // Focus comes back after the popup flow returns here, and only then is the step done.
            m_IsDone = true;
        }

        private void OnScreenHidden()
        {
            m_StatPage.PowerLevelController.PowerLevelButton.ButtonFiredResponse += OnPowerLevelButtonFired;
            m_StatPage.PowerLevelController.PowerLevelButton.SetEnabled(true);
            SingletonComponent<HintManager>.Instance.PlayRippleHint(RIPPLE_HINT_ID, m_StatPage.PowerLevelController.PowerLevelButton.transform.position, 1, 5f, null, "GUI", 0f, float.MinValue);
            SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, "FTUX_COLLECTION_STATS_POWER_LEVELING", VisualFtuxManager.ePanelPosition.TOP,
                null, null, null, GameEvent.FTUX_StatPagePowerLevelling, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
            // Called right after Show so the panel does not take the tap meant for the highlighted
            // button.
            SingletonComponent<VisualFtuxManager>.Instance.DisableSwallowTouches();
        }

        private void OnPowerLevelButtonFired()
        {
            m_StatPage.PowerLevelController.PowerLevelButton.ButtonFiredResponse -= OnPowerLevelButtonFired;
            SingletonComponent<VisualFtuxManager>.Instance.Hide(null, GoToPowerLevel);
            SingletonComponent<HintManager>.Instance.StopHint(CIRCLE_HINT_ID);
            SingletonComponent<HintManager>.Instance.StopHint(RIPPLE_HINT_ID);
        }

        private void GoToPowerLevel()
        {
            // Triggering must be allowed again before the button fires, or LevelUp would skip the
            // confirmation flow.
            m_StatPage.PowerLevelController.CanTriggerPowerLevel = true;
            m_StatPage.PowerLevelController.PowerLevelButton.OnButtonFire();
            SingletonComponent<TouchManager>.Instance.RemoveFromAllowableTouches(m_StatPage.PowerLevelController.PowerLevelButton.TouchHandler);
        }
    }
}
