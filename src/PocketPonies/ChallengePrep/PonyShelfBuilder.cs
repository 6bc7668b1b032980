using UnityEngine;
using TelraTia.Patterns.Pooling.Generic;

namespace PocketPonies.ChallengePrep {
	/// <summary>
	/// Builds the pony shelf from two pools: scroll items and display ponies, created on demand
	/// from prefabs.
	/// </summary>
	public class PonyShelfBuilder : ShelfBuilder {

#pragma warning disable 649 // Suppress "field never assigned" warning here
		[SerializeField]
		private ScrollDataItem m_PonyScrollItemPrefab;
		private Pool<ScrollDataItem> m_PonyScrollItemPool;
		private ScrollDataItem m_PonyScrollItem;

		// Item pool
		[Header("Pony Item Pool")]
		[SerializeField]
		private DisplayPonyPrep m_DisplayPonyPrefab;
		private Pool<DisplayPonyPrep> m_DisplayPonyPool;
#pragma warning restore 649

		protected override float ItemWidth {
			get {
				// Uses the prefab's collider, so the prefab must have one even before any item
				// exists.
				return m_PonyScrollItemPrefab.m_ItemCollider.bounds.size.x;
			}
		}

		protected override int ItemCount {
			get {
				// One shelf slot for each sorted pony in progression.
				return Singleton<PocketPonyProgressionManager>.Instance.SortedPonyCount;
			}
		}

		public Pool<DisplayPonyPrep> PonyPool {
			get {
				return m_DisplayPonyPool;
			}
		}

		protected override void InitializeItemPool() {
			base.InitializeItemPool();
			m_PonyScrollItemPool = new Pool<ScrollDataItem>(CollectibleFactory, null, null, OnCollectibleReleased);
			m_DisplayPonyPool = new Pool<DisplayPonyPrep>(DisplayPonyFactory, null, null, OnDisplayPonyReleased);
		}

		protected override ScrollDataItem GetItem() {
			m_PonyScrollItem = m_PonyScrollItemPool.Get();
			return m_PonyScrollItem;
		}

		// Used to initialize items in pool on startup
		private ScrollDataItem CollectibleFactory() {
			return Instantiate(m_PonyScrollItemPrefab);
		}

		// Used to return items to original state when returned to pool
		private void OnCollectibleReleased(ScrollDataItem pony) {
			// Released items go back under the prefab's parent at the origin, so reuse starts from
			// the same place.
			pony.transform.parent = m_PonyScrollItemPrefab.transform.parent;
			pony.transform.localPosition = Vector3.zero;
		}

		// Used to initialize items in pool on startup
		private DisplayPonyPrep DisplayPonyFactory() {
			return Instantiate(m_DisplayPonyPrefab);
		}

		// Used to return items to original state when returned to pool
		private void OnDisplayPonyReleased(DisplayPonyPrep pony) {
		}
	}
}
