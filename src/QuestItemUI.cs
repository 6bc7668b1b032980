using UnityEngine;

public class QuestItemUI : MonoBehaviour
{
	private const float EMPTY_BAG_OPEN_WIDTH = 120f;
	private static readonly Vector3 POSITION_OFFSET = new Vector3( 0f, 0f, -0.01f );
	private static readonly Vector3 QUEST_ITEM_SCALE = new Vector3( 0.95f, 0.95f, 1f );

	[SerializeField, Header( "Prefabs" )] private QuestAsset m_QuestAssetBase = null; // Actual quest item new clones

	[SerializeField, Header( "Bag" )] private QuestItemUIPanel m_QuestItemUIPanel = null; // The panel that holds all the quest items
	[SerializeField] private QuestItemBagButton m_QuestItemBagButton = null; // Item to be clicked. Typically a TextMeshPro

	[SerializeField, Header( "Position" )] private Transform m_RightTransform = null; // Transform that the quest item panel is aligned with. Usually the right edge of the screen
	[SerializeField] private Transform m_QuestItemsAnchor = null; // Transform that the quest items are aligned in relation to
	[SerializeField] private float m_Spacing = 10f; // How much each quest item asset is evenly spaced out

	private System.Collections.Generic.List<QuestAsset> m_QuestAssets = new System.Collections.Generic.List<QuestAsset>(); // List of currently managed quest assets
	private Vector3 m_PanelOffsetPosition = Vector3.zero; // The cached offset position

	public QuestItemUIPanel QuestItemUIPanel { get { return m_QuestItemUIPanel; } }

	/// <summary>
	/// Prevent memory leaks
	/// </summary>
	public void OnDestroy()
	{
		// Clear up the button listeners
		m_QuestItemBagButton.ButtonFiredResponse -= QuestItemBagButtonFired;
	}

	/// <summary>
	/// Initializes this QuestItemUI
	/// </summary>
	public void Initialize()
	{
		// Wire up the button listeners
		m_QuestItemBagButton.ButtonFiredResponse += QuestItemBagButtonFired;

		// Clear the current quests
		for(int i = 0; i < m_QuestAssets.Count; i++)
		{
			Destroy(m_QuestAssets[i].gameObject);
		}
		m_QuestAssets.Clear();

		// Rebuilds the tray from the saved carried items, in saved order.
		for(int i = 0; i < Singleton<AvatarProgression>.Instance.CarriedQuestItems.Count; i++)
		{
			CreateNewQuestItem(Singleton<AvatarProgression>.Instance.CarriedQuestItems[i]);
		}

		CalculateTotalItemWidth();
		// Position is applied instantly on first build so no slide animation plays.
		RepositionAssets(true, true);

		// When starting the Grinding series, if there's no payoff OR the payoff corresponds to a mission that gives no quest items
		// Then make sure the item button is hidden until there's a new quest item
		if(!Singleton<AvatarProgression>.Instance.HasCollectedAQuestItem)
		{
			PocketPonies.Overworld.MissionData mission = null;
			if(Singleton<PocketPonies.Challenge.Payoff.PayoffWrapper>.Instance.HasPayoff)
			{
				mission = Singleton<PocketPonies.Overworld.MissionDataManager>.Instance.GetMissionData(Singleton<PocketPonies.Challenge.Payoff.PayoffWrapper>.Instance.MissionId);
			}

			if(mission != null)
			{
				if(mission.MissionReward == eQuestItem.NONE)
				{
					// The bag stays hidden until the player has an item, unless the pending payoff
					// will give one.
					gameObject.SetActive(false);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Puts a new quest item in the bag
	/// </summary>
	public void AddItem(eQuestItem questItem, System.Action onDone = null)
	{
		Singleton<PocketPonies.Challenge.Payoff.PayoffWrapper>.Instance.HasSeenDialog = true;
		// A tray asset is made only when progression accepts the item.
		if(Singleton<AvatarProgression>.Instance.AddQuestItem(questItem))
		{
			if(!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			CreateNewQuestItem(questItem);

			CalculateTotalItemWidth();
			RepositionAssets(false, true);
		}
	}

	/// <summary>
	/// Removes a quest item from the bag without the animation
	/// </summary>
	public void RemoveItem(eQuestItem questItem)
	{
		for( int i = 0; i < m_QuestAssets.Count; i++)
		{
			if(m_QuestAssets[i].QuestItem == questItem)
			{
				// Only the first matching asset is dropped from the list; its game object is not
				// destroyed here.
				m_QuestAssets.Remove(m_QuestAssets[i]);
				break;
			}
		}

		CalculateTotalItemWidth();
		RepositionAssets();
	}

	/// <summary>
	/// Shows the Item bag if it's hidden, typically after closing a dialog.
	/// </summary>
	public void Show()
	{
		m_QuestItemUIPanel.Show( true, true, false );
	}

	/// <summary>
	/// Hides the Item bag if it's visible, typically after closing a dialog.
	/// </summary>
	public void Hide()
	{
		m_QuestItemUIPanel.Hide( true, true, false );
	}

	/// <summary>
	/// Gets the quest asset with the given quest item
	/// </summary>
	public QuestAsset GetRevealItem(eQuestItem questItem)
	{
		QuestAsset item = null;
		for( int i = 0; i < m_QuestAssets.Count; i++)
		{
			if(m_QuestAssets[i].QuestItem == questItem)
			{
				item = m_QuestAssets[i];
				break;
			}
		}

		return item;
	}

	/// <summary>
	/// Checks if there have been any new quest items added, then creates and animates them in
	/// </summary>
	public void RefreshItems()
	{
		// Assumes new items are appended to the end of the carried list, so only the tail is
		// built.
		int newQuestItemCount = Singleton<AvatarProgression>.Instance.CarriedQuestItems.Count - m_QuestAssets.Count;
		if(newQuestItemCount > 0)
		{
			for(int i = (Singleton<AvatarProgression>.Instance.CarriedQuestItems.Count - newQuestItemCount); i < Singleton<AvatarProgression>.Instance.CarriedQuestItems.Count; i++)
			{
				CreateNewQuestItem(Singleton<AvatarProgression>.Instance.CarriedQuestItems[i]);
			}

			CalculateTotalItemWidth();
			RepositionAssets(true, true);
		}
	}

	/// <summary>
	/// Action on the button being fired.
	/// Determines open or close for the quest item panel.
	/// </summary>
	private void QuestItemBagButtonFired()
	{
		if(m_QuestItemBagButton.IsOpen)
		{
			// Open
			Show();
		}
		else
		{
			// Close
			Hide();
		}
	}

	/// <summary>
	/// Creates a QuestAsset off the given QuestItem
	/// </summary>
	private void CreateNewQuestItem(eQuestItem questItem)
	{
		// Create a new Quest Asset on the tray
		QuestAsset questAsset = Instantiate(m_QuestAssetBase, m_QuestItemsAnchor);
		questAsset.Initialize(questItem);
		questAsset.transform.localScale = QUEST_ITEM_SCALE;

		// Add the item to the list
		m_QuestAssets.Add(questAsset);
	}

	/// <summary>
	/// Determines how wide the entire tray is based on the quest item assets
	/// </summary>
	private void CalculateTotalItemWidth()
	{
		float totalWidth = 0;
		// Panel is first snapped to the right edge, then shifted left by the tray width.
		m_PanelOffsetPosition = m_QuestItemUIPanel.transform.position = m_RightTransform.position;
		if(m_QuestAssets.Count > 0)
		{
			for(int i = 0; i < m_QuestAssets.Count; i++)
			{
				totalWidth += m_Spacing + m_QuestAssets[i].Width;
			}
			// One spacing per item plus two more, the outer margins. Example: spacing 10, two
			// items of width 50 and 70 give 60 + 80 + 20 = 160.
			totalWidth += m_Spacing * 2;
		}
		else
		{
			// Do not go below minimum width
			totalWidth = EMPTY_BAG_OPEN_WIDTH;
		}
		m_PanelOffsetPosition.x -= totalWidth;
	
		m_QuestItemUIPanel.DisplayedPosition = m_PanelOffsetPosition;
		// Hidden position is exactly the tray width to the right, just off the edge.
		m_QuestItemUIPanel.m_HiddenPositionDiff.x = totalWidth;
	}

	/// <summary>
	/// Aligns all the created quest item assets in the right hand corner of the screen
	/// Forms a tray.
	/// </summary>
	private void RepositionAssets(bool immediately = false, bool firstImmediately = false)
	{
		Vector3 itemPosition = m_QuestItemsAnchor.position;
		// Starting margin, one of the two extra spacings counted in the width.
		itemPosition.x += m_Spacing;
		for(int i = 0; i < m_QuestAssets.Count; i++)
		{
			// Evenly space out the item widths
			itemPosition.x += m_Spacing;
			if(i == 0)
			{
				// First time, just position on the anchor
				itemPosition.x += m_QuestAssets[i].Width / 2f;
			}
			else
			{
				// Add the previous item x position + half its width + half this item's width
				itemPosition.x += m_QuestAssets[i - 1].Width / 2f + m_QuestAssets[i].Width / 2f;
			}
			// Earlier items sit further toward the camera, 0.01 per remaining item, so overlaps
			// draw consistently.
			itemPosition += (m_QuestAssets.Count - i) * POSITION_OFFSET; // Z-Order
			m_QuestAssets[i].Reposition(itemPosition, true);
		}
	}
}
