/*
 * Builds and tears down the diorama scroll items and owns the material copies they share.
 * InitializeDiorama scales each new item, passes it the shared material map and, if it holds the
 * discounted upsell pony, starts the upsell effect with a pooled reveal object. RemoveDiorama
 * returns that object to the pool when the same diorama leaves the scroller.
 */
using PocketPonies;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaddlebagDioramaController : MonoBehaviour {
	[SerializeField] private DioramaPonyRevealPool m_DioramaPonyRevealPool;
	[SerializeField] private SaddlebagVFXController m_SaddlebagVFXController;
	[SerializeField] private PonyScrollItemController m_DioramaScroller;
    [SerializeField] private Transform m_DioramaScaler;

    /// <summary>
    /// Shared by every diorama; the values are destroyed with this controller, so items must not
    /// outlive it.
    /// </summary>
    private Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>();
	/// <summary>
	/// Position in DioramaOrderList of the diorama showing the upsell effect; -1 means none.
	/// </summary>
	private Int32 m_DioramaUpsellIndex = -1;

	public PonyScrollDataItem CurrentDiorama { get { return (PonyScrollDataItem)m_DioramaScroller.ScrollData.ComponentList[m_DioramaScroller.CurrentDataItemIndex]; } }

	public Dictionary<Material, Material> SharedMaterials { get { return this.m_SharedMaterials; } }

	#region Unity Methods
	private void OnDestroy() {
		// Keys are copied first because assigning dictionary entries while enumerating Keys would
		// invalidate the enumerator; only the values are destroyed, not the keys.
		List<Material> keyList = new List<Material>(this.m_SharedMaterials.Keys);
		Int32 count = keyList.Count;
		for (Int32 i = 0; i < count; ++i) {
			Destroy(this.m_SharedMaterials[keyList[i]]);
			this.m_SharedMaterials[keyList[i]] = null;
		}

		this.m_SharedMaterials.Clear();
	}
	#endregion

	#region Public Methods
	public void InitializeDiorama(PonyScrollDataItem item, bool isStorePackReveal) {
        item.transform.localScale = m_DioramaScaler.localScale;
        item.Initialize(m_SharedMaterials, isStorePackReveal);
		// Stops at the first matching pony, so each diorama starts at most one upsell effect and
		// takes at most one pooled object.
		foreach(var pony in item.Ponies) {
			if (pony.PonyId == Singleton<UpsellUtilities>.Instance.CurrentUpsellPony && Singleton<UpsellUtilities>.Instance.HasDiscount) {
				m_SaddlebagVFXController.PlayUpsellVFX(m_DioramaPonyRevealPool.Get(), pony);
				m_DioramaUpsellIndex = eSaddlebagDiorama.DioramaOrderList.IndexOf(item.ItemId);
				break;
			}
		}
    }

    public void UpdateTitle(Boolean forceRefresh = false, Boolean isPonyReveal = false) {
		m_SaddlebagVFXController.UpdateDioramaTitle(CurrentDiorama.ItemId, forceRefresh, isPonyReveal);
	}

	public void UpdateDioramaVisuals() {
		// This is a brute force method to get the empty state to properly show on all
		// dioramas, specifically pony ftux
		foreach(var i in m_DioramaScroller.ScrollData.ComponentList) {
			((PonyScrollDataItem)i).UpdatePonyVisuals(m_SharedMaterials);
		}
	}

	public void EnablePurchaseButtons() {
		foreach (var i in m_DioramaScroller.ScrollData.ComponentList) {
			((PonyScrollDataItem)i).EnablePurchaseButtons();
		}
	}
	#endregion

	#region Diorama Methods
	public void RemoveDiorama(Int32 dioramaIndex, Int32 itemIndex) {
		// Compares order-list positions, not scroller slots; resetting to -1 lets a later
		// InitializeDiorama record the upsell diorama again.
		if (dioramaIndex == m_DioramaUpsellIndex) {
			m_DioramaPonyRevealPool.Return(m_SaddlebagVFXController.UpsellPony);
			m_SaddlebagVFXController.ResetUpsellPony();
			m_DioramaUpsellIndex = -1;
		}

		PonyScrollDataItem dataItem = (PonyScrollDataItem)m_DioramaScroller.ScrollData.ComponentList[itemIndex];
	}
    #endregion

}
