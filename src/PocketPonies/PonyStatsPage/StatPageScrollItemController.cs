/*
 * Builds a scroller with one item per pony and connects each item to pooled stat pages. Initialize
 * fills the scroll data from the ordered pony ids, hands each item's visuals controller the pony
 * id, the stat page pool and two dictionaries that every page shares, then snaps to the chosen
 * pony. OnDestroy destroys the shared material instances, so those materials are owned here.
 */
using System;
using System.Collections.Generic;
using TelraTia.Patterns.Pooling.Generic;
using UnityEngine;



namespace PocketPonies.PonyStatsPage
{
   public class StatPageScrollItemController : ScrollItemController
	{
		public StatPage CentredStatPage
		{
			get
			{
				// Unity's GetComponentInChildren without arguments skips inactive objects, so this
				// can return null while the selected item's content is hidden.
				return GetSelectedComponent().m_ToBeDisplayed.GetComponentInChildren<StatPage>();
			}
		}

		public ePocketPonyId CentredPonyId
		{
			get
			{
				// Reverses the string cast applied to ItemId in Initialize.
				return (ePocketPonyId)GetSelectedComponent().ItemId;
			}
		}

		#region Pool and Dictionary Declarations
		[Header( "Templates" )]
		[SerializeField]
		private ScrollDataItem m_ScrollDataItemPrefab;
		private Pool<ScrollDataItem> m_ScrollDataItemPool;

		[SerializeField]
		private StatPage m_StatPagePrefab;
		private Pool<StatPage> m_StatPagePool;

		/// <summary>
		/// Every page receives this same dictionary; OnDestroy destroys its values but never its
		/// keys.
		/// </summary>
		private Dictionary<UnityEngine.Material, UnityEngine.Material> m_SharedMaterials = new Dictionary<UnityEngine.Material, UnityEngine.Material>();

		private Dictionary<String, TorriDex> m_LoadedResources = new Dictionary<string, TorriDex>();
		#endregion

		#region Initialization
		protected override void OnDestroy()
		{
			base.OnDestroy();

			//clear the dic
			List<Material> keys = new List<Material>( m_SharedMaterials.Keys );
			for ( int i = 0; i < keys.Count; ++i )
			{
				Material.Destroy( m_SharedMaterials[keys[i]] );
				m_SharedMaterials[keys[i]] = null;
			}
			m_SharedMaterials.Clear();
			m_LoadedResources.Clear();
		}

		public void Initialize(IList<ePocketPonyId> orderedPonies, ePocketPonyId selectedPony)
		{
			//create pools
			m_ScrollDataItemPool = new Pool<ScrollDataItem>( ScrollDataItemFactory, null, null, OnScrollDataItemReleased );
			m_StatPagePool = new Pool<StatPage>( StatPageFactory, null, null, OnStatPageReleased );

			for ( int i = 0; i < orderedPonies.Count; ++i )
			{
				ScrollDataItem scrollDataItem = m_ScrollDataItemPool.Get();
				// A null item is skipped, so the scroll data can end up with fewer entries than
				// orderedPonies.
				if ( scrollDataItem == null )
				{
					continue;
				}
				scrollDataItem.ItemId = ( string )orderedPonies[i];

				//parent it to the right transform
				scrollDataItem.transform.parent = m_ScrollData.transform;
				scrollDataItem.transform.localScale = Vector3.one;
				//insert it into the scrolldata
				m_ScrollData.ComponentList.Add( scrollDataItem );
			}
			// Runs only after every item has been added, and the loop below reads the finished
			// ComponentList.
			m_ScrollData.Initialization( true );

			for ( int i = 0; i < m_ScrollData.ComponentList.Count; ++i )
			{
				PonyStatVisualsController psvc = m_ScrollData.ComponentList[i].GetComponentInChildren<PonyStatVisualsController>( true );

				psvc.Initialize( ( ePocketPonyId )m_ScrollData.ComponentList[i].ItemId, m_StatPagePool, m_SharedMaterials, m_LoadedResources );
			}

			ResetScrollController();

			// Snapping happens last, after the scroller has been reset.
			SnapToItem( selectedPony.Value );
		}
		#endregion


		public void Refresh()
		{
			List<StatPage> statPages = new List<StatPage>();
			// Passing true includes inactive pages, so hidden pooled pages are refreshed too.
			m_ItemContainersParent.GetComponentsInChildren<StatPage>( true, statPages );
			for ( int i = 0; i < statPages.Count; ++i )
			{
				statPages[i].Refresh();
			}
		}


		#region Pool Functions

		private ScrollDataItem ScrollDataItemFactory()
		{
			return Instantiate<ScrollDataItem>( m_ScrollDataItemPrefab );
		}
		private void OnScrollDataItemReleased( ScrollDataItem scrollDataItem )
		{
			scrollDataItem.transform.parent = m_ScrollDataItemPrefab.transform.parent;
			scrollDataItem.transform.localPosition = Vector3.zero;
		}

		private StatPage StatPageFactory()
		{
			return Instantiate<StatPage>( m_StatPagePrefab );
		}
		private void OnStatPageReleased( StatPage statPage )
		{
			//no need to clear data children as any children will be the contents that need to come home
		}
		#endregion


	}
}
