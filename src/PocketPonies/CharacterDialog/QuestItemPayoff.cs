using System;
using UnityEngine;
using PocketPonies.Utilities;
using TelraTia.Extensions;

namespace PocketPonies.CharacterDialog
{
	/// <summary>
	/// Additional Context object for payoff missions who reward quest items to the player
	/// </summary>
	public class QuestItemPayoff : Context
	{
		private Action m_OnRevealDone = null; // On reveal done callback
		[SerializeField] private QuestItemUI m_QuestUI = null; // All the Quest Item UI

		[SerializeField, Header("Renderers")] private Renderer m_Overlay = null; // Background darkening
		private StoppableCoroutine m_OverlayCoroutine = null; // Stop a coroutine if it's running while trying to start a new one

		[SerializeField] private Renderer m_GodRays = null; // God rays show up behind the quest item panel (if applicable)
		private StoppableCoroutine m_GodRaysCoroutine = null; // Stop a coroutine if it's running while trying to start a new one

		private MissionPanelBase m_MissionPanel = null;	// Cached Mission panel when revealing
		private QuestAsset m_QuestAsset = null; // Cached Quest Asset when revealing

		public QuestAsset QuestAsset { get { return m_QuestAsset; } }
		public MissionPanelBase MissionPanel { get { return m_MissionPanel; } }
		public QuestItemUI QuestUI { get { return m_QuestUI; } }

		/// <summary>
		/// Called when created
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// Disable all the assets
			Color color = m_Overlay.material.color;
			color.a = 0;
			m_Overlay.material.color = color;
			m_Overlay.gameObject.SetActive(false);

			color = m_GodRays.material.color;
			color.a = 0;
			m_GodRays.material.color = color;
			m_GodRays.gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			// Unsubscribes in case the panel never finished animating after OnDone subscribed.
			m_QuestUI.QuestItemUIPanel.PanelAnimationComplete -= RemoveQuestAssetFromTray;

			base.OnDestroy();
		}

		/// <summary>
		/// Begin the quest item reveal sequence
		/// </summary>
		public void StartReveal( QuestAsset questAsset, MissionPanelBase missionPanel, Action onRevealDone )
		{
			if(questAsset != null)
			{
				m_QuestAsset = questAsset;
				m_MissionPanel = missionPanel;
				m_OnRevealDone = onRevealDone;

				// A missing state makes SetCurrentState call OnDone.
				SetCurrentState( eQuestItemPayoffStateId.GO_TO_CENTER_STATE );
			}
			else
			{
				// With no asset the sequence ends at once, still hiding the bag and invoking the
				// callback.
				m_OnRevealDone = onRevealDone;
				OnDone();
			}
		}

		/// <summary>
		/// Prevent a dialog context's state being null
		/// </summary>
		/// <param name="stateId"></param>
		public override void SetCurrentState( string stateId )
		{
			base.SetCurrentState( stateId );
			// A null state would leave the reveal stuck, so it ends instead.
			if( m_CurrentState == null )
			{
				OnDone();
			}
		}

		/// <summary>
		/// Starts the fade coroutine
		/// </summary>
		public void FadeOverlay(float alpha, float time)
		{
			if(m_OverlayCoroutine != null)
			{
				// The previous fade is stopped so two coroutines never fight over the same alpha.
				m_OverlayCoroutine.Stop();
				m_OverlayCoroutine = null;
			}

			m_Overlay.gameObject.SetActive(true);
			m_OverlayCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_Overlay, alpha, time, OnOverlayFadeDone), true);
		}

		/// <summary>
		/// Starts the fade coroutine
		/// </summary>
		public void FadeGodRays(float alpha, float time)
		{
			if(m_GodRaysCoroutine != null)
			{
				m_GodRaysCoroutine.Stop();
				m_GodRaysCoroutine = null;
			}
	
			m_GodRays.gameObject.SetActive(true);
			m_GodRaysCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_GodRays, alpha, time, OnGodRayFadeDone), true);
		}

		/// <summary>
		/// Check if the overlay is hidden
		/// </summary>
		private void OnOverlayFadeDone()
		{
			// Only a fade to zero alpha deactivates the object; partial fades leave it shown.
			if(m_Overlay.material.color.a <= 0)
			{
				m_Overlay.gameObject.SetActive(false);
			}
			m_OverlayCoroutine = null;
		}

		/// <summary>
		/// Check if the god ray is hidden
		/// </summary>
		private void OnGodRayFadeDone()
		{
			if(m_GodRays.material.color.a <= 0)
			{
				m_GodRays.gameObject.SetActive(false);
			}
			m_GodRaysCoroutine = null;
		}

		/// <summary>
		/// Reset the original Quest Item UI
		/// </summary>
		private void OnDone()
		{
			// If we are successful, observe the tray coming back in
			// Once in, destroy the quest asset we just animated across
			m_QuestUI.QuestItemUIPanel.PanelAnimationComplete += RemoveQuestAssetFromTray;

			// Hide the carried items in the bag early.
			m_QuestUI.Hide();

			if(m_OnRevealDone != null)
			{
				// Cleared after invoking so the callback runs once per reveal.
				m_OnRevealDone();
				m_OnRevealDone = null;
			}
		}

		/// <summary>
		/// Once the bag tray has animated back into view, then remove the quest asset that was just shown
		/// We do this because currently the panel doesn't resize unless it animates
		/// </summary>
		private void RemoveQuestAssetFromTray(bool isHidden)
		{
			// One-shot handler: it detaches itself on first call regardless of isHidden.
			m_QuestUI.QuestItemUIPanel.PanelAnimationComplete -= RemoveQuestAssetFromTray;

			if(m_QuestAsset != null)
			{
				m_QuestUI.RemoveItem(m_QuestAsset.QuestItem);
			}
		}
	}
}
