/*
 * Keeps one pooled StatPage visual under this object while it is enabled. The visual is released
 * back to the pool on disable and fetched again on enable. Initialize stores the pony id, the pool
 * and the shared resources. LoadVisual, called from OnEnable or Refresh, takes a visual from the
 * pool if none is held, then initialises it again with the stored data.
 */
using TelraTia.Patterns.Pooling.Generic;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.PonyStatsPage
{
	public class PonyStatVisualsController : MonoBehaviour
	{
		private StatPage m_Visual;

		private Pool<StatPage> m_VisualPool;

		private Dictionary<Material, Material> m_SharedMaterials;

		private Dictionary<string, TorriDex> m_LoadedResources;

		private ePocketPonyId m_PonyId = ePocketPonyId.NONE;

		private void OnEnable()
		{
			// Until Initialize has been given a real pony, m_PonyId stays NONE, so enabling loads
			// nothing.
			if (m_PonyId != ePocketPonyId.NONE)
			{
				LoadVisual();
			}
		}

		private void OnDisable()
		{
			if (m_Visual != null)
			{
				m_VisualPool.Release(m_Visual);
				m_Visual = null;
			}
		}

		public void Initialize(ePocketPonyId ponyId, Pool<StatPage> pool, Dictionary<Material, Material> sharedMaterials, Dictionary<string, TorriDex> loadedResources)
		{
			// A NONE id is ignored and leaves any earlier pool and resources in place.
			if (ponyId != ePocketPonyId.NONE)
			{
				m_PonyId = ponyId;
				m_VisualPool = pool;
				m_SharedMaterials = sharedMaterials;
				m_LoadedResources = loadedResources;
			}
		}

		public void Refresh(ePocketPonyId ponyId, bool isAvailable)
		{
			// Reloads with the stored pony id, not the arguments passed in. When the object is
			// inactive the load is left to OnEnable.
			if (base.gameObject.activeInHierarchy)
			{
				LoadVisual();
			}
		}

		private void LoadVisual()
		{
			// Without a pool, that is before a valid Initialize call, there is nothing to load.
			if (m_VisualPool == null)
			{
				return;
			}
			if (m_Visual == null)
			{
				m_Visual = m_VisualPool.Get();
				// A pooled visual may come from anywhere, so it is parented here with a reset
				// local position and scale.
				m_Visual.transform.parent = base.transform;
				m_Visual.transform.localPosition = Vector3.zero;
				m_Visual.transform.localScale = Vector3.one;
			}
			m_Visual.LoadedResources = m_LoadedResources;
			m_Visual.Initialize(m_PonyId, m_SharedMaterials);
		}
	}
}
