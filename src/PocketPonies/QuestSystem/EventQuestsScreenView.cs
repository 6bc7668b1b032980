/*
 * Screen view for the themed event's quest list. On load it hides the bottom HUD, shows the top
 * HUD back button, picks which pony's quest to focus, initializes the item manager and starts
 * tracking the event's remaining time, which Update redraws while the event is accessible. Opening
 * runs a screen transition, then, if requested, a reveal of the next quest and a bounce of the
 * time text before the normal opening finishes. A TimedEventComplete event or a reachability
 * change re-evaluates accessibility, and closing restores the progress banner and releases shared
 * panel materials.
 */
using System;
using System.Collections.Generic;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.QuestSystem
{
    public class EventQuestsScreenView : View
	{
		private const string TIME_LEFT_KEY = "INCENTIVIZED_ADS_TIME_LEFT";
		public const string BACK_ACTION_KEY = "BACK_ACTION_KEY";
		public const string PONY_ID_KEY = "PONY_ID_KEY";
		public const string REVEAL_NEXT_QUEST_KEY = "REVEAL_NEXT_QUEST";

		[SerializeField] private EventQuestsItemManager m_ItemManager;
		[SerializeField] private MultiShadowTextOutline m_TimeText;
		[SerializeField] private TransformBounce m_TimeBounce;

		private string m_TimeLeftString = string.Empty;
		private TimedEvent m_CurrentEvent;
		private TimeSpan m_PreviousTimespan;
		private EventQuest m_CurrentQuest;

		protected override void Start()
		{
			base.Start();

			// With no FlowManager, Start loads and opens the view itself: it initializes
			// localization, and also the data server and configuration when they are absent, then
			// calls OnViewLoaded and OpenView with empty parameters.
			if(FlowManager.IsInstanceNull)
			{
				LocalizationManager.Instance.InitWithSavedLanguage();

				if(DataServerClient.IsInstanceNull)
					DataServerClient.Instance.Initialize("YOUR_DATA_SERVER_APP_ID",
						LocalizationManager.Instance.Language, null, DataServerClient.eDataServerCallbackMode.Single);

				if(ConfigurationManager.IsInstanceNull)
				{
					ConfigurationManager.Instance.Initialize();
				}

				// The self-assignment only reads CameraManager.Instance, forcing that singleton to
				// exist.
				CameraManager.Instance.name = CameraManager.Instance.name;
				Singleton<EventQuestManager>.PrewarmInstance();

				OnViewLoaded(new Dictionary<string, object>());
				OpenView(new Dictionary<string, object>());
			}
		}
		
		private void Update()
		{
			UpdateTimeText();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			GameEvents.Unregister(GameEvent.TimedEventComplete, this);
			BudgeInternetReachability.Instance.UnRegisterCallback(OnEventAccessibilityChanged);
		}


		public override void OnViewLoaded(Dictionary<string, object> parameters)
		{
			base.OnViewLoaded(parameters);

			CameraUtilities.ResetCamera();
			// Localized and upper-cased once here, with a trailing space, and prefixed to every
			// timer string in UpdateTimeText.
			m_TimeLeftString = LocalizationManager.Instance.GetLocalizedString(TIME_LEFT_KEY).ToUpper() + " ";

			SingletonComponent<BottomHUDController>.Instance.Hide(true);

			if (parameters.ContainsKey(BACK_ACTION_KEY))
			{
				SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, parameters[BACK_ACTION_KEY].ToString());
			}
			else
			{
				SingletonComponent<TopHUDController>.Instance.Show(false, TopHUDBackButton.eState.Back, "GO_TO_MAP");
			}

			// Index of the quest to focus: the quest rewarding the pony named by PONY_ID_KEY, else
			// the active quest, else 0. A pony id that matches no quest also leaves 0.
			int ponyIndex = 0;
			if (parameters.ContainsKey(PONY_ID_KEY))
			{
				ePocketPonyId id = (ePocketPonyId)parameters[PONY_ID_KEY].ToString();
				for (int i = 0; i < EventQuestManager.Instance.EventQuests.Count; i++)
				{
					if (EventQuestManager.Instance.EventQuests[i].PonyReward == id)
					{
						ponyIndex = i;
						break;
					}
				}
			}
			else if (EventQuestManager.Instance.ActiveQuest != null) {
				ponyIndex = EventQuestManager.Instance.EventQuests.IndexOf(EventQuestManager.Instance.ActiveQuest);
			}
			
			if (parameters.ContainsKey(REVEAL_NEXT_QUEST_KEY))
			{
				m_ItemManager.Initialize(true, ponyIndex);
				// Puts the time text at its bounce start position before the screen shows, since
				// OnRevealDone later bounces it in.
				m_TimeBounce.Initialize();
			}
			else
			{
				m_ItemManager.Initialize(false, ponyIndex);
			}
			
			// The argument is ignored; OnEventAccessibilityChanged checks
			// ThemedEventManager.IsAccessible itself.
			OnEventAccessibilityChanged(true);
			// Snapshot of the active quest, compared in StartClosingSequence to tell whether it
			// changed while the screen was open.
			m_CurrentQuest = EventQuestManager.Instance.ActiveQuest;
			
			GameEvents.Register(GameEvent.TimedEventComplete, this);
			BudgeInternetReachability.Instance.RegisterCallback(OnEventAccessibilityChanged);

			QuestManager.Instance.ToggleProgressBanner(false);
		}
		
		public override void CloseView(Dictionary<string, object> parameters)
		{
			// Reads the stored opening parameters, not the closing ones, and forwards the pony id
			// under "LAST_VIEWED_PONY_ID_KEY".
			if (m_Parameters.ContainsKey(PONY_ID_KEY))
			{
				parameters.Add("LAST_VIEWED_PONY_ID_KEY",
					(ePocketPonyId)m_Parameters[PONY_ID_KEY].ToString());
			}
			
			base.CloseView(parameters);
		}

		protected override void StartOpeningSequence()
		{
			SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(CheckForReveal, false);
		}

		protected override void StartClosingSequence()
		{
			// Leaving for OPEN_SADDLEBAG_PONIES after the active quest changed closes without the
			// screen wipe; every other exit wipes first and closes when the wipe ends.
			if (string.Compare(FlowManager.Instance.LastUsedActionKey, "OPEN_SADDLEBAG_PONIES") == 0 && m_CurrentQuest != EventQuestManager.Instance.ActiveQuest)
			{
				base.StartClosingSequence();
			}
			else
			{
				SingletonComponent<SceneTransitionManager>.Instance.ScreenWipeHide(base.StartClosingSequence);
			}
		}

		protected override void OnViewClosed()
		{
			base.OnViewClosed();
			m_ItemManager.ClearSharedMaterials();
			QuestManager.Instance.ToggleProgressBanner(true);
		}

		protected override void OnViewOpened()
		{
			base.OnViewOpened();

			if (!ThemedEventProgression.HasSeenMapButtonFtux)
			{
				ThemedEventProgression.HasSeenMapButtonFtux = true;
				// Fired only the first time the screen finishes opening; EventQuestsVOEventHandler
				// listens for this event.
				GameEvents.Fire(GameEvent.FTUX_ThemedEventButtonFired, this);
			}
		}
		
		#region Events

		private void OnEventAccessibilityChanged(bool isReachable)
		{
			if(ThemedEventManager.IsAccessible)
			{
				m_CurrentEvent = TimedEventManager.Instance.GetActiveEventOfType(eTimedEvent.THEMED_EVENT);
				UpdateTimeText();
			}else{
				m_CurrentEvent = null;
				// An inaccessible event shows a zero timer, and m_CurrentEvent is nulled so
				// UpdateTimeText stops changing it.
				m_TimeText.UpdateText(LocalizationManager.Instance.GetLocalizedString(TIME_LEFT_KEY) + " 00:00");
			}
		}

		private void UpdateTimeText()
		{
			if (m_CurrentEvent != null && m_TimeText != null)
			{
				TimeSpan timeSpan = m_CurrentEvent.EndDate - TimeUtilities.CurrentTime;

				// The text is rebuilt only when ShouldUpdateTime reports a change from the last
				// shown span, not on every frame.
				if (TimeUtilities.ShouldUpdateTime(m_PreviousTimespan, timeSpan))
				{
					m_PreviousTimespan = timeSpan;
					m_TimeText.UpdateText(m_TimeLeftString + TimeUtilities.GetTimerString(m_PreviousTimespan));
				}
			}
		}

		private void TimedEventComplete(object sender, params object[] args)
		{
			// Only the themed event's completion matters. Accessibility is then re-evaluated
			// through OnEventAccessibilityChanged, which still checks IsAccessible.
			if (args.Length > 0 && args[0] as eTimedEvent == eTimedEvent.THEMED_EVENT)
			{
				OnEventAccessibilityChanged(false);
			}
		}

		/// <summary>
		/// Runs when ShowScreen completes. With REVEAL_NEXT_QUEST_KEY the base opening waits until
		/// both the unlock sequence and the time bounce have finished.
		/// </summary>
		private void CheckForReveal()
		{
			if (m_Parameters.ContainsKey(REVEAL_NEXT_QUEST_KEY))
			{
				m_ItemManager.StartUnlockingSequence(OnRevealDone);
			}
			else
			{
				base.StartOpeningSequence();
			}
		}

		private void OnRevealDone()
		{
			m_TimeBounce.StartBounce(base.StartOpeningSequence);
		}
		
		#endregion
	}
}
