using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Watches the boost slots over the three team slots (left, middle, right): a slot takes a boost
    /// only over a chosen pony. A dragged boost lands in the nearest such slot in range, swapping
    /// with the boost there when it came from another slot, else replacing it; dropped elsewhere it
    /// goes back to the shelf. Each landing is written to the boost selection.
    /// </summary>
    public class BoostSlotObserver : MonoBehaviour
    {
        [SerializeField] private List<ChallengePrepBoostSlot> m_Slots = new List<ChallengePrepBoostSlot>();
        [SerializeField] private ChallengePrepSelectedBoosts m_SelectedBoosts = null;
        [SerializeField] private PocketPoniesSlotObserver m_PoniesSlotObserver = null;

        private Action m_OnSlotChanged;

        private void OnDestroy()
        {
            BaseCPTouchableComponent.Dragged -= OnItemDragged;
            BaseCPTouchableComponent.Dropped -= OnItemDropped;
        }

        public void Initialize(Action onSlotChanged)
        {
            m_OnSlotChanged = onSlotChanged;

            BaseCPTouchableComponent.Dragged -= OnItemDragged;
            BaseCPTouchableComponent.Dropped -= OnItemDropped;
            BaseCPTouchableComponent.Dragged += OnItemDragged;
            BaseCPTouchableComponent.Dropped += OnItemDropped;
        }

        /// <summary>
        /// Each boost slot takes boosts only if its team slot holds a pony.
        /// </summary>
        public void InitializeBoostSlots()
        {
            for (int i = 0; i < m_Slots.Count; i++)
            {
                ChallengePrepItemSlot ponySlot = m_PoniesSlotObserver.GetSlot(ChallengePrepSelectedPonies.MapToSelected(i));
                m_Slots[i].IsEquippable = ponySlot != null && ponySlot.ItemInSlot != null;
            }
        }

        /// <summary>
        /// The boosts leave their slots (back to the shelf counts), fading out one after another;
        /// onComplete is called once the last is gone.
        /// </summary>
        public void DestroyAllBoostsInSlot(Action onComplete)
        {
            m_SelectedBoosts.RemoveAllBoosts();

            int pending = 1;
            Action onBoostGone = () =>
            {
                if (--pending == 0 && onComplete != null)
                {
                    onComplete();
                }
            };

            for (int i = 0; i < m_Slots.Count; i++)
            {
                m_Slots[i].IsEquippable = false;
                BoostCPTouchableComponent boost = m_Slots[i].Unassign() as BoostCPTouchableComponent;
                if (boost != null)
                {
                    pending++;
                    DelayCall.BySeconds(ChallengePrepView.UNEQUIP_WAIT_TIMES[i], () => boost.FadeOut(() =>
                    {
                        Destroy(boost.gameObject);
                        onBoostGone();
                    }));
                }
            }
            onBoostGone();
        }

        #region Drag handlers

        private void OnItemDragged(BaseCPTouchableComponent item)
        {
            if (!(item is BoostCPTouchableComponent))
            {
                return;
            }

            Vector3 position = item.transform.position;
            for (int i = 0; i < m_Slots.Count; i++)
            {
                if (m_Slots[i].IsEquippable)
                {
                    m_Slots[i].OnHovering(m_Slots[i].IsInDropRange(position), m_Slots[i].GetProximityRatio(position));
                }
            }
        }

        private void OnItemDropped(BaseCPTouchableComponent item)
        {
            BoostCPTouchableComponent boost = item as BoostCPTouchableComponent;
            if (boost == null)
            {
                return;
            }

            int target = -1;
            for (int i = 0; i < m_Slots.Count; i++)
            {
                if (m_Slots[i].IsEquippable)
                {
                    m_Slots[i].OnHovering(false, 1f);
                    if (m_Slots[i].IsInDropRange(boost.transform.position) &&
                        (target < 0 || m_Slots[i].GetProximityRatio(boost.transform.position) < m_Slots[target].GetProximityRatio(boost.transform.position)))
                    {
                        target = i;
                    }
                }
            }

            int fromIndex = m_Slots.IndexOf(boost.Slot as ChallengePrepBoostSlot);
            bool isMove = fromIndex >= 0;
            if (isMove)
            {
                m_Slots[fromIndex].Unassign();
                // A boost dropped off the slots goes back to its shelf count.
                m_SelectedBoosts.SetBoostAtPosition(eBoostType.NONE, fromIndex, target >= 0);
            }

            if (target < 0)
            {
                if (!isMove)
                {
                    boost.Original.OnSelection(false);
                }
                Destroy(boost.gameObject);
            }
            else
            {
                BoostCPTouchableComponent occupant = m_Slots[target].Unassign() as BoostCPTouchableComponent;
                if (occupant != null)
                {
                    if (isMove)
                    {
                        Land(occupant, fromIndex, true);
                    }
                    else
                    {
                        Destroy(occupant.gameObject);
                    }
                }
                Land(boost, target, isMove);
            }

            if (m_OnSlotChanged != null)
            {
                m_OnSlotChanged();
            }
        }

        #endregion Drag handlers

        private void Land(BoostCPTouchableComponent boost, int slotIndex, bool isSwap)
        {
            m_SelectedBoosts.SetBoostAtPosition((eBoostType)boost.ItemId, slotIndex, isSwap);
            m_Slots[slotIndex].Assign(boost);
            boost.SetBoostEquipVisualActive(true);
        }
    }
}
