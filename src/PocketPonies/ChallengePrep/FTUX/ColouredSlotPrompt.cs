using System;
using System.Collections.Generic;
using PocketPonies.Overworld;
using PocketPonies.Overworld.Requirement;

namespace PocketPonies.ChallengePrep.FTUX
{
    /// <summary>
    /// The coloured slots' tutorial, once (kept in the save data), in the first prep whose mission asks
    /// a slot for an element: two lines tell that a coloured slot takes only ponies of its colour, and
    /// a drag hint then shows a pony that fits going onto it.
    /// </summary>
    public class ColouredSlotPrompt
    {
        private const string SAVE_KEY = "ColouredSlotFTUX";
        private const string DRAG_HINT_ID = "ColouredSlotPromptHint";

        private ChallengePrepView m_View;
        private MissionData m_Mission;

        public ColouredSlotPrompt(ChallengePrepView view, string missionId)
        {
            m_View = view;
            m_Mission = Singleton<MissionDataManager>.Instance.GetMissionData(missionId);
        }

        /// <summary>
        /// The index of the first slot asking for an element; -1 if none does.
        /// </summary>
        private int ColouredSlot
        {
            get { return m_Mission == null ? -1 : m_Mission.SlotRequirements.FindIndex(slot => slot.GetRequirementsOfType<PonyElementRequirement>().Count > 0); }
        }

        public bool WillStart
        {
            get { return !SaveManager.Instance.Load(SAVE_KEY, false) && ColouredSlot >= 0; }
        }

        public bool TryStart(List<PonyShelfVisualsController>[] availableDisplayPonies, PocketPoniesSlotObserver slotObserver)
        {
            if (!WillStart)
            {
                return false;
            }

            SaveManager.Instance.Save(SAVE_KEY, true);
            int slot = ColouredSlot;
            Action onFirstLineDone = () =>
            {
                GameEvents.Fire(GameEvent.FTUX_SlotColor2, m_View);
                if (availableDisplayPonies[slot].Count > 0 && availableDisplayPonies[slot][0].Visual != null)
                {
                    SingletonComponent<HintManager>.Instance.PlayDragHint(DRAG_HINT_ID, availableDisplayPonies[slot][0].Visual.PonyVisualPosition,
                        slotObserver.GetSlot(slot).ItemTransform.position);
                }
            };
            GameEvents.Fire(GameEvent.FTUX_SlotColor1, m_View, onFirstLineDone);
            return true;
        }
    }
}
