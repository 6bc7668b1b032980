/*
 * Serves shelf items from an inspector-ordered list, handing out each item once, front first, and
 * removing it from the list. Once the list is empty, GetItem returns null and ItemWidth falls back
 * to the base value.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostShelfBuilder : ShelfBuilder {

	protected override float ItemWidth {
		get {
			if (m_OrderedBoostsShelves.Count > 0) {
				return m_OrderedBoostsShelves[0].m_ItemCollider.bounds.size.x;
			}
			return base.ItemWidth;
		}
	}

	protected override int ItemCount {
		get {
			return m_ItemCount;
		}
	}

	private int m_ItemCount;

	[SerializeField]
	private List<ScrollDataItem> m_OrderedBoostsShelves = new List<ScrollDataItem>();

	protected override void InitializeItemPool() {
		base.InitializeItemPool();
		// The count is captured here because GetNextBoost shrinks the list as items are handed
		// out.
		m_ItemCount = m_OrderedBoostsShelves.Count;
	}

	protected override ScrollDataItem GetItem() {
		return GetNextBoost();
	}

	private ScrollDataItem GetNextBoost() {
		if (m_OrderedBoostsShelves.Count > 0) {
			ScrollDataItem boost = m_OrderedBoostsShelves[0];
			m_OrderedBoostsShelves.RemoveAt(0);
			return boost;
		}
		return null;
	}
}
