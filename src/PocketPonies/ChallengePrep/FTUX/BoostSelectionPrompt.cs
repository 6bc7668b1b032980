using System;
using System.Linq;
using UnityEngine;

namespace PocketPonies.ChallengePrep.FTUX
{
    /// <summary>
    /// The boost tutorial, while the save data says it is to come: when the boost panel shows, Twilight
    /// tells how to equip a boost and a drag hint shows the health boost (the only one the shelf gives
    /// during the tutorial, see CPSaddlebagBoost) going onto a chosen pony. The boost given during the
    /// tutorial is not spent; once the prep closes after it, the tutorial is done.
    /// </summary>
    public class BoostSelectionPrompt : MonoBehaviour
    {
        public const string FTUX_BOOST_TYPE = "HP";

        private const string TEXT_KEY = "FTUX_BOOST_EQUIP";
        private const string DRAG_HINT_ID = "BoostSelectionPromptHint";

        private ChallengePrepView m_View;

        public bool IsStarted { get; private set; }

        public bool TryStart(ChallengePrepView view)
        {
            if (!SaveManager.Instance.ChallengePrepBoostFTUX)
            {
                return false;
            }

            m_View = view;
            IsStarted = true;
            SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, TEXT_KEY, VisualFtuxManager.ePanelPosition.TOP,
                null, null, null, GameEvent.FTUX_BoostEquip, this, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
            SingletonComponent<VisualFtuxManager>.Instance.DisableSwallowTouches();
            PlayHint();
            return true;
        }

        /// <summary>
        /// The boost info popup opens during the tutorial: its hint and panel go first.
        /// </summary>
        public void OnBoostInfoTriggered(Action onDone)
        {
            SingletonComponent<HintManager>.Instance.StopHint(DRAG_HINT_ID);
            SingletonComponent<VisualFtuxManager>.Instance.Hide();
            onDone();
        }

        public void OnBoostInfoClosed()
        {
            if (IsStarted)
            {
                PlayHint();
            }
        }

        public void TryStop()
        {
            if (IsStarted)
            {
                IsStarted = false;
                SaveManager.Instance.ChallengePrepBoostFTUX = false;
                SingletonComponent<HintManager>.Instance.StopHint(DRAG_HINT_ID);
                SingletonComponent<VisualFtuxManager>.Instance.Hide();
            }
        }

        /// <summary>
        /// From the health boost on the shelf to the first pony in a slot (none without either).
        /// </summary>
        private void PlayHint()
        {
            BoostCPTouchableComponent boost = m_View.ItemControllers.AvailableBoosts.Find(item => item.ItemId == FTUX_BOOST_TYPE);
            PocketPonyCPTouchableComponent pony = m_View.GetComponentsInChildren<PocketPonyCPTouchableComponent>().FirstOrDefault(item => item.IsEquipped);
            if (boost != null && pony != null)
            {
                SingletonComponent<HintManager>.Instance.PlayDragHint(DRAG_HINT_ID, boost.HintPosition, pony.transform.position, -1, 1f, null, HintManager.GUI_LAYER);
            }
        }
    }
}
