/*
 * Creates diorama scroll items on demand for the dynamic scroller, using
 * eSaddlebagDiorama.DioramaOrderList as the full list. Each item is loaded from Resources by its
 * diorama id, set up by SaddlebagDioramaController and inserted into the scroll data. Removal
 * notifies the controller before the base class destroys the object.
 */
using PocketPonies;
using System;
using System.Collections;
using UnityEngine;

public class SaddlebagPonyItemManager : DynamicItemManager {
	private const string DIORAMA_PATH = "Prefabs/Scenes/SaddleBag/SaddlebagPonies/{0}_ScrollDataItem";

	protected PonyScrollItemController m_ScrollItemController;
	[SerializeField] private SaddlebagDioramaController m_SaddlebagDioramaController;

	private Boolean m_IsPonyReveal;

	protected override int ListCount { get { return eSaddlebagDiorama.DioramaOrderList.Count; } }

	public int CurrentDioramaIndex { get { return m_CurrentItemIndex; } }

	#region Public Methods
	public void Initialize(Int32 startIndex, Boolean initializeTitle, Boolean isPonyReveal = false) {
		// The flag is set only for the duration of the base Initialize, so the AddItem calls made
		// during it see it; it is cleared afterwards.
		m_IsPonyReveal = isPonyReveal;
		Initialize( startIndex );
		if (initializeTitle) {
			UpdateTitle(false, m_IsPonyReveal);
		}
		m_IsPonyReveal = false;
	}

	public void Initialize(ePocketPonyId ponyId) {
		var wrapper = Singleton<PocketPonyDataManager>.Instance.GetDioramaForPony(ponyId);
		Initialize(eSaddlebagDiorama.DioramaOrderList.IndexOf((string)wrapper.DioramaId), true);
	}

	public void UpdateTitle(Boolean forceRefresh = false, Boolean isPonyReveal = false) {
		m_SaddlebagDioramaController.UpdateTitle(forceRefresh, isPonyReveal);
	}
	#endregion

	#region Dynamic Item Manager Methods
	protected override void AddItem(int index, int listIndex) {
		// For an id "Foo" this loads
		// "Prefabs/Scenes/SaddleBag/SaddlebagPonies/Foo_ScrollDataItem"; if no prefab exists,
		// nothing is inserted.
		var original = Resources.Load<PonyScrollDataItem>(string.Format(DIORAMA_PATH, eSaddlebagDiorama.DioramaOrderList[listIndex]));
		if (original != null) {
			var diorama = Instantiate<PonyScrollDataItem>(original, m_ScrollData.transform);
			if (diorama != null) {
				m_SaddlebagDioramaController.InitializeDiorama(diorama, m_IsPonyReveal);
				m_ScrollData.ComponentList.Insert(index, diorama);
			}
		}
	}

	/// <summary>
	/// The controller is called first, while the item is still in ComponentList at this index.
	/// </summary>
	protected override void RemoveItem(int index) {
		// Process the diorama for removal
		m_SaddlebagDioramaController.RemoveDiorama(eSaddlebagDiorama.DioramaOrderList.IndexOf(m_ScrollData.ComponentList[index].ItemId), index);

		// Call for the Dynamic Item Manager to get rid of the actual object in the UI
		base.RemoveItem(index);
	}

	protected override Int32 GetItemIndex(string itemId) {
		return eSaddlebagDiorama.DioramaOrderList.IndexOf( itemId );
	}

	protected override IEnumerator LoadItems() {
		// This method has no yield, so the title updates as soon as LoadItems is called, before
		// the base enumerator runs.
		UpdateTitle();
		return base.LoadItems();
	}
	#endregion
}
