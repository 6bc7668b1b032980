/*
 * Keeps the boost types chosen for the Challenge Prep slots as strings in a fixed array of
 * MAX_EQUIPPABLE_BOOSTS entries, plus the shelf boost touchables found under the scroll
 * controller. Initialize must run first to fill that list and set every slot to NONE. Placing or
 * clearing a boost updates its slot and calls OnSelection on the matching shelf item, and that
 * call changes the boost's count. A swap moves a type between slots without selecting or
 * deselecting anything. CPSaddlebagBoost.GetAmount reads SelectedBoosts to subtract boosts that
 * are already placed.
 */
using PocketPonies.Challenge;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Component that handles the Boost part of the selection
    /// </summary>
    public class ChallengePrepSelectedBoosts : MonoBehaviour
    {
        public static readonly int MAX_EQUIPPABLE_BOOSTS = ChallengeDefinition.MAX_EQUIPPABLE_BOOSTS;

        /// <summary>
        /// Holds the currently selected boost types
        /// </summary>
        private string[] m_SelectedBoosts = new string[MAX_EQUIPPABLE_BOOSTS];

        /// <summary>
        /// <see cref="BoostCPTouchableComponent"/> that are being tracked by this component
        /// </summary>
        private List<BoostCPTouchableComponent> m_Boosts = new List<BoostCPTouchableComponent>();

        #region Getters

        /// <summary>
        /// The Selected Boosts
        /// </summary>
        public List<string> SelectedBoosts
        {
            // Returns a new list built from the array, so callers can filter it without changing
            // the slots.
            get { return new List<string>(m_SelectedBoosts); }
        }

        /// <summary>
        /// The <see cref="BoostCPTouchableComponent"/> that are being tracked by this component
        /// </summary>
        public List<BoostCPTouchableComponent> BoostsTouchableComponents
        {
            // Returns the live list, not a copy.
            get { return m_Boosts; }
        }

        #endregion

        /// <summary>
        /// Initializes this component.
        /// </summary>
        /// <param name="scrollItemController"></param>
        public void Initialize(ScrollItemController scrollItemController)
        {
            // Inactive boost objects are collected too.
            scrollItemController.GetComponentsInChildren<BoostCPTouchableComponent>(true, m_Boosts);

            //Reset selected boosts
            for (int i = 0; i < m_SelectedBoosts.Length; i++)
            {
                m_SelectedBoosts[i] = (string)eBoostType.NONE;
            }
        }

        /// <summary>
        /// Refreshes the boost boxes
        /// </summary>
        public void OnPurchaseRefresh()
        {
            for (int i = 0; i < m_Boosts.Count; i++)
            {
                m_Boosts[i].OnPurchaseRefresh();
            }
        }

        /// <summary>
        /// Sets the given type of boost in the given position, deselecting the previous one if swap is false
        /// </summary>
        /// <param name="boostType"></param>
        /// <param name="position"></param>
        /// <param name="isSwap"></param>
        public void SetBoostAtPosition(eBoostType boostType, int position, bool isSwap = false)
        {
            // The position is mapped by ChallengePrepSelectedPonies.MapToSelected first; a mapped
            // value outside 0 to MAX_EQUIPPABLE_BOOSTS - 1 is ignored.
            position = ChallengePrepSelectedPonies.MapToSelected(position);

            if (position >= 0 && position < MAX_EQUIPPABLE_BOOSTS)
            {
                eBoostType currentBoost = (eBoostType)m_SelectedBoosts[position];

                //If we already had a boost in that position
                if (currentBoost != eBoostType.NONE)
                {
                    //Deselect it if it's not a swap
                    if (!isSwap)
                    {
                        // Outside a swap the boost being replaced is deselected, which gives its
                        // count back through OnSelection(false).
                        SetBoostSelected((eBoostType)m_SelectedBoosts[position], false);
                    }

                    //Reset selected type
                    m_SelectedBoosts[position] = (string)eBoostType.NONE;
                }

                //Set new selected boost
                m_SelectedBoosts[position] = (string)boostType;

                //Select it if it's not a swap
                if (!isSwap)
                {
                    // Outside a swap the new boost is selected; during a swap only the slot
                    // contents change and no shelf item's selection is touched.
                    SetBoostSelected(boostType, true);
                }
            }
        }

        /// <summary>
        /// Disable boost touches when a boost is beging dragged to speed up hit detection
        /// </summary>
        /// <param name="isHidden"></param>
        public void DisableShelfItemBoostTouches(bool isHidden)
        {
            for (int i = 0; i < m_Boosts.Count; i++)
            {
                m_Boosts[i].IsHidden = isHidden;
            }
        }

        /// <summary>
        /// Removes all selected boosts
        /// </summary>
        public void RemoveAllBoosts()
        {
            for (int i = 0; i < m_SelectedBoosts.Length; i++)
            {
                // Each slot's boost is deselected before the slot is cleared, so its count is
                // returned.
                SetBoostSelected((eBoostType)m_SelectedBoosts[i], false);
                m_SelectedBoosts[i] = (string)eBoostType.NONE;
            }
        }

        /// <summary>
        /// Sets the given boost as selected it it's found in this list
        /// </summary>
        /// <param name="boostType"></param>
        /// <param name="isSelected"></param>
        private void SetBoostSelected(eBoostType boostType, bool isSelected)
        {
            for (int i = 0; i < m_Boosts.Count; i++)
            {
                // The string form of the type is compared with ItemId, and the loop stops at the
                // first match, so only one shelf item per type is updated.
                if ((string)boostType == m_Boosts[i].ItemId)
                {
                    m_Boosts[i].OnSelection(isSelected);
                    break;
                }
            }
        }
    }
}
