using System.Collections.Generic;
using PocketPonies.Challenge;
using PocketPonies.Overworld;
using TMPro;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
	/// <summary>
	/// Overriding version of <see cref="ScrollData"/>, specific for the <see cref="MissionPanelManager"/>.
	/// </summary>
	public class MissionPanelScrollData : ScrollData
	{
		[SerializeField, Header( "Template" )] private MissionPanelScrollDataItem m_MissionItem = null; // Regular mission panel
		[SerializeField] private MissionPanelScrollDataItem m_MasterItem = null; // Master panel
		[SerializeField] private MissionPanelScrollDataItem m_DiscordItem = null; // Discord panel

		[SerializeField, Header( "Empty Buffers" )] private ScrollDataItem m_StartBuffer = null; // Empty scrolling start buffer
		[SerializeField] private ScrollDataItem m_EndBuffer = null; // Empty scrolling end buffer
		[SerializeField, Space] private ScrollDataItem m_ShortStartBuffer = null; // Emtpy scrolling start buffer for short challenges
		[SerializeField] private ScrollDataItem m_ShortEndBuffer = null; // Empty scrolling end buffer for short challenges

		[SerializeField, Header( "Screenshots" )] private List<MissionPanelTitleScreenshot> m_TitleScreenshots = new List<MissionPanelTitleScreenshot>(); // Complete mission panel titles for screenshots

		private Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>(); // A mapping of original to created materials during screenshot time

		/// <summary>
		/// List of the mission items in this data. Cached so we can update their panels later.
		/// </summary>
		public List<MissionPanelScrollDataItem> MissionItems { get; private set; }

		/// <summary>
		/// Clears up created materials
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Keys are copied first because assigning into the dictionary while enumerating its
			// keys would invalidate the enumeration.
			List<Material> keys = new List<Material>( m_SharedMaterials.Keys );
			for( int i = 0; i < keys.Count; i++ )
			{
				Destroy( m_SharedMaterials[keys[i]] );
				m_SharedMaterials[keys[i]] = null;
			}

			m_SharedMaterials.Clear();
		}

		/// <summary>
		/// Generates all the mission panels for the given MissionDataManager.
		/// </summary>
		public void InstantiatePanels(ChallengeEntityData challengeEntityData)
		{
			// Reset on every call so an early return still leaves an empty, non-null list for the
			// other methods.
			MissionItems = new List<MissionPanelScrollDataItem>();

			if(challengeEntityData == null || challengeEntityData.MissionDatas.Count == 0)
			{
				return;
			}

			// Initialize the screenshot stuff
			for( int i = 0; i < m_TitleScreenshots.Count; i++ )
			{
				m_TitleScreenshots[i].Initialize();
			}

			// Generate buffer at the start of the scroll view
			if(challengeEntityData.MissionDatas[0].IsMaster)
			{
				// When the first mission is a master mission the shorter start buffer is used.
				m_ComponentList.Add(m_ShortStartBuffer);
			}
			else
			{
				m_ComponentList.Add(m_StartBuffer);
			}

			MissionPanelScrollDataItem mission = null;
			for(int i = 0; i < challengeEntityData.MissionDatas.Count; i++)
			{
				if(challengeEntityData.MissionDatas[i].IsMaster)
				{
					// Master mission item (should always be the last one)
					mission = Instantiate(m_MasterItem, m_MissionItem.transform.parent);
				}
				else if(challengeEntityData.NPCId == eOverworldNPCId.DISCORD)
				{
					mission = Instantiate(m_DiscordItem, m_MissionItem.transform.parent);
				}
				else
				{
					// Mission item is a clone of the regular mission template
					mission = Instantiate(m_MissionItem, m_MissionItem.transform.parent);
				}

				// Assign panel data
				mission.Initialize(i, challengeEntityData.MissionDatas[i], challengeEntityData.MissionIdToGroup[challengeEntityData.MissionDatas[i].MissionId], m_SharedMaterials);
				m_ComponentList.Add(mission);
				MissionItems.Add(mission);
			}

			// Templates are hidden only after cloning so the clones start active.
			m_MissionItem.gameObject.SetActive(false);
			m_MasterItem.gameObject.SetActive(false);
			m_DiscordItem.gameObject.SetActive(false);

			// End buffer size mirrors the start check, but uses the last mission.
			if(challengeEntityData.MissionDatas[challengeEntityData.MissionDatas.Count - 1].IsMaster)
			{
				// Generate a small buffer at the end of the scroll view
				m_ComponentList.Add(m_ShortEndBuffer);
			}
			else
			{
				// Generate a large buffer at the end of the scroll view
				m_ComponentList.Add(m_EndBuffer);
			}
		}

		/// <summary>
		/// Calls the MissionPanel's ToggleRevealPanel functions
		/// </summary>
		public void ToggleRevealPanels(ChallengeEntityData challengeEntityData, bool toggle)
		{
			if(MissionItems != null)
			{
				for(int i = 0; i < MissionItems.Count; i++)
				{
					MissionItems[i].ToggleRevealPanel(challengeEntityData, toggle);
				}
			}
		}

		/// <summary>
		/// Gets the index of the last available mission panel
		/// </summary>
		public int GetLastAvailableMission()
		{
			if(MissionItems != null)
			{
				for(int i = MissionItems.Count - 1; i >= 0; i--)
				{
					if(!MissionItems[i].Panel.IsLocked)
					{
						return i;
					}
				}
			}
			// -1 when there are no items or every panel is locked.
			return -1;
		}
	}
}
