using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Watches the three team slots (left, middle, right) of challenge prep: a dragged pony lands in
    /// the nearest slot in range that takes it (unlocked, and the pony meets the slot's
    /// requirements), taking the place of the pony there (which moves to the dragged pony's old slot
    /// when it can, else goes back to the shelf); dropped elsewhere, it goes back to the shelf. Each
    /// landing is written to the selection, and once no open slot can take another pony the view
    /// is told the pony selection is finished.
    /// </summary>
    public class PocketPoniesSlotObserver : MonoBehaviour
    {
        [SerializeField] private List<PocketPonySlot> m_Slots = new List<PocketPonySlot>();
        [SerializeField] private ChallengePrepSelectedPonies m_SelectedPonies = null;

        private ChallengePrepView m_View;
        private Action m_OnSlotChanged;
        private int m_UnlockedSlotCount = ChallengePrepView.NUMBER_OF_SLOTS;
        private ChallengePrepItemSlot.eLockState m_LockState = ChallengePrepItemSlot.eLockState.LOCKED;

        #region Properties

        /// <summary>
        /// True when every open slot holds a pony, or no pony left on the shelf fits an empty one.
        /// </summary>
        public bool AllSlotsFilled
        {
            get
            {
                List<string> selected = m_SelectedPonies.SelectedPonies;
                for (int i = 0; i < m_Slots.Count; i++)
                {
                    if (m_Slots[i].ItemInSlot != null || !IsOpen(m_Slots[i]))
                    {
                        continue;
                    }

                    HashSet<ePocketPonyId> available = GetAvailablePonies(i);
                    if (available != null && available.Any(pony => !selected.Contains(pony)))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public int NumberOfEquippableSlots
        {
            get { return m_Slots.FindAll(IsOpen).Count; }
        }

        #endregion Properties

        private void OnDestroy()
        {
            BaseCPTouchableComponent.Dragged -= OnItemDragged;
            BaseCPTouchableComponent.Dropped -= OnItemDropped;
        }

        public void Initialize(Action onSlotChanged)
        {
            m_View = GetComponentInParent<ChallengePrepView>();
            m_OnSlotChanged = onSlotChanged;

            BaseCPTouchableComponent.Dragged -= OnItemDragged;
            BaseCPTouchableComponent.Dropped -= OnItemDropped;
            BaseCPTouchableComponent.Dragged += OnItemDragged;
            BaseCPTouchableComponent.Dropped += OnItemDropped;
        }

        /// <summary>
        /// Opens the slots of the first `count` requirements (middle, left, right) and locks the
        /// others with the given lock.
        /// </summary>
        public void LockSlots(int count, ChallengePrepItemSlot.eLockState lockState = ChallengePrepItemSlot.eLockState.LOCKED)
        {
            m_UnlockedSlotCount = count;
            m_LockState = lockState;
            RefreshLockStates();
        }

        public void RefreshLockStates()
        {
            for (int i = 0; i < m_Slots.Count; i++)
            {
                bool isLocked = ChallengePrepSelectedPonies.MapToSelected(i) >= m_UnlockedSlotCount;
                m_Slots[i].LockState = isLocked ? m_LockState : ChallengePrepItemSlot.eLockState.UNLOCKED;
                m_Slots[i].IsEquippable = !isLocked;
            }
        }

        /// <summary>
        /// The slot of the requirement at that index (0 middle, 1 left, 2 right); null past the
        /// slots.
        /// </summary>
        public ChallengePrepItemSlot GetSlot(int index)
        {
            int slotIndex = ChallengePrepSelectedPonies.ReverseMapIndex(index);
            return slotIndex >= 0 && slotIndex < m_Slots.Count ? m_Slots[slotIndex] : null;
        }

        /// <summary>
        /// The pony in a slot with that id; null when no slot holds it.
        /// </summary>
        public PocketPonyCPTouchableComponent GetPonyAtSlot(ePocketPonyId ponyId)
        {
            for (int i = 0; i < m_Slots.Count; i++)
            {
                PocketPonyCPTouchableComponent pony = m_Slots[i].ItemInSlot as PocketPonyCPTouchableComponent;
                if (pony != null && pony.PonyId == ponyId)
                {
                    return pony;
                }
            }
            return null;
        }

        /// <summary>
        /// Empties the slots: their ponies are back on the shelf and none is selected.
        /// </summary>
        public void DestroyAllPonies()
        {
            for (int i = 0; i < m_Slots.Count; i++)
            {
                PocketPonyCPTouchableComponent pony = m_Slots[i].Unassign() as PocketPonyCPTouchableComponent;
                if (pony != null)
                {
                    ReturnToShelf(pony);
                }
            }
            m_SelectedPonies.RemoveAllPonies();
        }

        #region Drag handlers

        private void OnItemDragged(BaseCPTouchableComponent item)
        {
            PocketPonyCPTouchableComponent pony = item as PocketPonyCPTouchableComponent;
            if (pony == null)
            {
                return;
            }

            Vector3 position = pony.transform.position;
            for (int i = 0; i < m_Slots.Count; i++)
            {
                if (CanTake(i, pony.PonyId))
                {
                    m_Slots[i].OnHovering(m_Slots[i].IsInDropRange(position), m_Slots[i].GetProximityRatio(position));
                }
            }
        }

        private void OnItemDropped(BaseCPTouchableComponent item)
        {
            PocketPonyCPTouchableComponent pony = item as PocketPonyCPTouchableComponent;
            if (pony == null)
            {
                return;
            }

            for (int i = 0; i < m_Slots.Count; i++)
            {
                m_Slots[i].OnHovering(false, 1f);
            }

            int fromIndex = m_Slots.IndexOf(pony.Slot as PocketPonySlot);
            int target = GetDropSlot(pony);
            if (fromIndex >= 0)
            {
                m_Slots[fromIndex].Unassign();
            }

            if (target < 0)
            {
                ReturnToShelf(pony);
            }
            else
            {
                m_SelectedPonies.RemovePony(pony.PonyId, false);
                PocketPonyCPTouchableComponent occupant = m_Slots[target].Unassign() as PocketPonyCPTouchableComponent;
                if (occupant != null)
                {
                    m_SelectedPonies.RemovePony(occupant.PonyId, false);
                    if (fromIndex >= 0 && CanTake(fromIndex, occupant.PonyId))
                    {
                        m_Slots[fromIndex].Assign(occupant);
                        m_SelectedPonies.AddPony(occupant.PonyId, fromIndex, true);
                    }
                    else
                    {
                        ReturnToShelf(occupant);
                    }
                }

                m_Slots[target].Assign(pony);
                m_SelectedPonies.AddPony(pony.PonyId, target, fromIndex >= 0);
            }

            if (m_OnSlotChanged != null)
            {
                m_OnSlotChanged();
            }

            if (target >= 0 && AllSlotsFilled)
            {
                m_View.OnFinishedPonySelection();
            }
        }

        #endregion Drag handlers

        /// <summary>
        /// The nearest slot in drop range that takes the pony; -1 when none does.
        /// </summary>
        private int GetDropSlot(PocketPonyCPTouchableComponent pony)
        {
            int target = -1;
            for (int i = 0; i < m_Slots.Count; i++)
            {
                if (CanTake(i, pony.PonyId) && m_Slots[i].IsInDropRange(pony.transform.position) &&
                    (target < 0 || m_Slots[i].GetProximityRatio(pony.transform.position) < m_Slots[target].GetProximityRatio(pony.transform.position)))
                {
                    target = i;
                }
            }
            return target;
        }

        private bool CanTake(int slotIndex, ePocketPonyId ponyId)
        {
            HashSet<ePocketPonyId> available = GetAvailablePonies(slotIndex);
            return IsOpen(m_Slots[slotIndex]) && available != null && available.Contains(ponyId);
        }

        private static bool IsOpen(ChallengePrepItemSlot slot)
        {
            return slot.IsEquippable && !slot.IsLocked;
        }

        /// <summary>
        /// The ponies that meet the requirements of the slot at that place (left, middle, right).
        /// </summary>
        private HashSet<ePocketPonyId> GetAvailablePonies(int slotIndex)
        {
            int requirement = ChallengePrepSelectedPonies.MapToSelected(slotIndex);
            return requirement < m_View.AvailablePoniesPerSlot.Count ? m_View.AvailablePoniesPerSlot[requirement] : null;
        }

        /// <summary>
        /// The clone goes and the pony shows on the shelf again, unselected.
        /// </summary>
        private void ReturnToShelf(PocketPonyCPTouchableComponent pony)
        {
            pony.PonyVisualController.OnCloned(false);
            m_SelectedPonies.RemovePony(pony.PonyId, true);
            Destroy(pony.gameObject);
        }
    }
}
