/*
 * Tracks which pony fills each of the three team slots and mirrors that choice onto the shelf
 * visuals' selected state. Callers pass display slot indices, which MapToSelected turns into
 * storage indices through INDEX_MAPPING, and IndexOf maps back the other way. Initialize must run
 * after the pony shelf is built, because it collects the visuals from the controller's children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
	public class ChallengePrepSelectedPonies : MonoBehaviour
	{
		/// <summary>
		/// Maps a display slot to a storage index: display 0 goes to 1, display 1 to 0, and display
		/// 2 to 2.
		/// </summary>
		private static readonly List<int> INDEX_MAPPING = new List<int>() { 1, 0, 2 };
		public static readonly int MAX_EQUIPPABLE_PONIES = 3;

		private string[] m_SelectedPonies = new string[MAX_EQUIPPABLE_PONIES];

		private List<PonyShelfVisualsController> m_PocketPonies = new List<PonyShelfVisualsController>();

		public List<string> SelectedPonies
		{
			// Returns a copy, so changes to the returned list do not affect the selection.
			get { return new List<string>(m_SelectedPonies); }
		}

		public int SelectedPonyCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < m_SelectedPonies.Length; ++i)
				{
					if (m_SelectedPonies[i] != ePocketPonyId.NONE)
					{
						count++;
					}
				}

				return count;
			}
		}

		public void Initialize(ScrollItemController scrollItemController)
		{
			// Includes inactive visuals, and then drops NONE placeholders, so the selected state
			// is never set on empty items.
			scrollItemController.GetComponentsInChildren(true, m_PocketPonies);
			m_PocketPonies.RemoveAll(x => x.PonyId == ePocketPonyId.NONE);

			for (int i = 0; i < m_SelectedPonies.Length; ++i)
			{
				m_SelectedPonies[i] = ePocketPonyId.NONE;
			}
		}

		/// <summary>
		/// A slotIndex outside 0 to 2 maps to -1 and is ignored.
		/// </summary>
		public void AddPony(ePocketPonyId ponyId, int slotIndex, bool isSwap)
		{
			// slot mapped - between 0 to 2
			slotIndex = MapToSelected(slotIndex);

			if (slotIndex >= 0 && slotIndex < MAX_EQUIPPABLE_PONIES)
			{
				m_SelectedPonies[slotIndex] = ponyId;
				SetPonySelected(ponyId, true, false);
			}
		}

		public void RemovePony(ePocketPonyId ponyId, bool fade)
		{
			int selectedSlotId = IndexOf_Internal(ponyId);
			if (selectedSlotId != -1)
			{
				m_SelectedPonies[selectedSlotId] = ePocketPonyId.NONE;
				SetPonySelected(ponyId, false, fade);
			}
		}

		/// <summary>
		/// Clearing NONE entries is harmless because m_PocketPonies holds no NONE visuals.
		/// </summary>
		public void RemoveAllPonies()
		{
			for (int i = 0; i != MAX_EQUIPPABLE_PONIES; ++i)
			{
				SetPonySelected((ePocketPonyId)m_SelectedPonies[i], false, true);
				m_SelectedPonies[i] = ePocketPonyId.NONE;
			}
		}

		// slot mapped - 0 (left) to 2 (right)
		public ePocketPonyId GetPonyAtSlot(int slotIndex)
		{
			// slotIndex must be 0 to 2, since any other value maps to -1, which is not a valid
			// array index.
			slotIndex = MapToSelected(slotIndex);
			return (ePocketPonyId)m_SelectedPonies[slotIndex];
		}

		public bool Contains(ePocketPonyId ponyId)
		{
			return IndexOf_Internal(ponyId) != -1;
		}
		
		/// <summary>
		/// A pony that is not selected gives -1, because ReverseMapIndex(-1) finds no entry.
		/// </summary>
		public int IndexOf(ePocketPonyId ponyId)
		{
			return ReverseMapIndex(IndexOf_Internal(ponyId));
		}


		public void DisableScrollItemPoniesTouches(bool isHidden)
		{
			for (int i = 0; i < m_PocketPonies.Count; ++i)
			{
				m_PocketPonies[i].IsHidden = isHidden;
			}
		}

		/// <summary>
		/// Updates every visual with a matching id. The fade plays only when a pony is deselected.
		/// </summary>
		public void SetPonySelected(ePocketPonyId ponyId, bool isSelected, bool fade)
		{
			for (int i = 0; i < m_PocketPonies.Count; ++i)
			{
				if (ponyId == m_PocketPonies[i].PonyId)
				{
					m_PocketPonies[i].IsSelected = isSelected;
					if (!isSelected && fade)
					{
						m_PocketPonies[i].FadeIn(false);
					}
				}
			}
		}

		#region Helpers

		private int IndexOf_Internal(ePocketPonyId ponyId)
		{
			for (int i = 0; i < m_SelectedPonies.Length; ++i)
			{
				if (ponyId == m_SelectedPonies[i])
				{
					return i;
				}
			}

			return -1;
		}

		public static int MapToSelected(int index)
		{
			if (index < 0 || index >= INDEX_MAPPING.Count)
			{
				return -1;
			}
			else
			{
				return INDEX_MAPPING[index];
			}
		}

		public static int ReverseMapIndex(int selectedIndex)
		{
			return INDEX_MAPPING.IndexOf(selectedIndex);
		}

		#endregion
	}
}
