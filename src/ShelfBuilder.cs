/*
 * Abstract base that fills a ScrollData with item slots separated by shelf pieces, with the
 * shelves scaled so that a set number of items spans the camera width. Initialize creates the
 * shelf pool, lets the subclass prepare its own pool, builds the list, hands it to the controller,
 * resets it and snaps to the first item. Subclasses supply ItemWidth, ItemCount and GetItem.
 */
using TelraTia.Patterns.Pooling.Generic;
using UnityEngine;

public abstract class ShelfBuilder : MonoBehaviour
{
	private const float DEFAULT_ITEMS_ONSCREEN = 3f;

	[Header("Scroll item Controller")]
	[SerializeField] protected ScrollData m_ScrollData;
	protected ScrollItemController m_ItemController;

	[Header("Prefab Templates")]
	[SerializeField] private ScrollDataItem m_ShelfPrefab;

	[SerializeField] private ScaleByDeviceAspect.ScreenAspectData[] m_EdgeSeparatorScaleFactors;

	private Pool<ScrollDataItem> m_ShelfPool;

	#region Properties

	public ScrollData ScrollData
	{
		get { return m_ScrollData; }
	}

	/// <summary>
	/// The ItemId of the shelf prefab, which lets callers tell shelves apart from items in the
	/// component list.
	/// </summary>
	public string ShelfId
	{
		get { return m_ShelfPrefab.ItemId; }
	}

	protected virtual float ItemWidth
	{
		get { return 1f; }
	}

	protected virtual int ItemCount
	{
		get { return 0; }
	}

	#endregion

	/// <summary>
	/// Call once per controller. The scroll data is fully populated before it is assigned, so the
	/// reset sees every item.
	/// </summary>
	public void Initialize(ScrollItemController controller)
	{
		m_ItemController = controller;

		m_ShelfPool = new Pool<ScrollDataItem>(ShelfFactory, null, null, OnShelfReleased);

		InitializeItemPool();

		PopoluateScrollData();

		m_ItemController.ScrollData = m_ScrollData;
		m_ItemController.ResetScrollController();

		m_ItemController.SnapToItem(0);
	}

	protected virtual void InitializeItemPool() {  }

	/// <summary>
	/// Produces the layout half shelf, item, shelf, …, item, half shelf. An item that GetItem
	/// returns as null is skipped together with the shelf that would follow it.
	/// </summary>
	private void PopoluateScrollData()
	{
		// Screen width in world units is orthographic size times aspect times 2, and the item
		// widths are subtracted from it.
		float totalWidth = CameraManager.Instance.MainCamera.orthographicSize * CameraManager.Instance.MainCamera.aspect * 2f;

		float multiple = ScaleByDeviceAspect.GetScaleRatio(m_EdgeSeparatorScaleFactors);
		if (multiple <= 0)
		{
			multiple = DEFAULT_ITEMS_ONSCREEN;
		}
		totalWidth -= ItemWidth * multiple;

		// The leftover width is split over the gaps. For example, with size 5 and aspect 1.5 the
		// width is 15; with ItemWidth 2 and multiple 3 this leaves 9, which divided by 3 gives 3.
		// A multiple of 3.5 divides by 3.5 instead.
		float fractional = multiple % Mathf.FloorToInt(multiple);
		if (fractional > 0f)
		{
			totalWidth /= Mathf.FloorToInt(multiple) + .5f;
		}
		else
		{
			totalWidth /= Mathf.FloorToInt(multiple);
		}

		// This turns the gap width into an x scale; with the example gap of 3 and a collider width
		// of 1.5, the scale is 2.
		totalWidth /= m_ShelfPrefab.m_ItemCollider.bounds.size.x;

		Vector3 squashed = m_ShelfPrefab.m_ToBeDisplayed.transform.localScale;
		squashed.x = totalWidth;

		Vector3 halfSize = squashed;
		halfSize.x /= 2f;

		ScrollDataItem item = m_ShelfPool.Get();
		item.m_ToBeDisplayed.transform.localScale = halfSize;
		item.transform.parent = m_ScrollData.transform;
		m_ScrollData.ComponentList.Add(item);

		for (int i = 0; i < ItemCount; i++)
		{
			item = GetItem();
			if (item == null)
			{
				continue;
			}

			item.transform.parent = m_ScrollData.transform;
			m_ScrollData.ComponentList.Add(item);

			item = m_ShelfPool.Get();
			if (i == ItemCount - 1)
			{
				item.m_ToBeDisplayed.transform.localScale = halfSize;
			}
			else
			{
				item.m_ToBeDisplayed.transform.localScale = squashed;
			}
			item.transform.parent = m_ScrollData.transform;
			m_ScrollData.ComponentList.Add(item);
		}
	}

	private ScrollDataItem ShelfFactory()
	{
		return Instantiate(m_ShelfPrefab);
	}

	/// <summary>
	/// Returns a released shelf to the prefab's parent at the local origin.
	/// </summary>
	private void OnShelfReleased(ScrollDataItem shelf)
	{
		shelf.transform.parent = m_ShelfPrefab.transform.parent;
		shelf.transform.localPosition = Vector3.zero;
	}

	protected abstract ScrollDataItem GetItem();
}
