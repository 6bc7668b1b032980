using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// The event quests screen's list: the sub-quests of one event quest, an EventQuestsPanel each, one
    /// under the other. A collect plays the panel's timeline, whose events tally the reward on the top
    /// bar and fill the progress bar; once the event quest is all collected, its pony is opened in the
    /// saddlebag.
    /// </summary>
    public class EventQuestsItemManager : MonoBehaviour
    {
        private const string OPEN_SADDLEBAG_PONIES = "OPEN_SADDLEBAG_PONIES";

        [SerializeField] private EventQuestsPanel m_PanelPrefab;
        [SerializeField] private Transform m_PanelAnchor;
        [SerializeField] private Vector3 m_PanelOffset = new Vector3(0f, -270f, -0.1f);
        [SerializeField] private Shader m_ColorRampShader;
        [SerializeField] private Texture m_ColorRampTexture;

        // scaled along x by the event quest's completion
        [SerializeField] private Transform m_ProgressBarFill;

        // shows the list of the event quest that just became active
        [SerializeField] private TimelineAnimationStarter m_UnlockTimeline;

        private List<EventQuestsPanel> m_Panels = new List<EventQuestsPanel>();
        private Material m_PanelMaterial;
        private EventQuest m_EventQuest;

        /// <summary>
        /// Lists the sub-quests of the event quest at that index (the first when there is none); a
        /// revealed list stays hidden until StartUnlockingSequence.
        /// </summary>
        public void Initialize(bool isRevealing, int eventQuestIndex)
        {
            List<EventQuest> eventQuests = EventQuestManager.Instance.EventQuests;
            if (eventQuests.Count == 0)
            {
                return;
            }

            m_EventQuest = eventQuests[Mathf.Clamp(eventQuestIndex, 0, eventQuests.Count - 1)];
            for (int i = 0; i < m_EventQuest.QuestRequirements.Count; i++)
            {
                EventQuestsPanel panel = Instantiate(m_PanelPrefab, m_PanelAnchor);
                panel.transform.localPosition = i * m_PanelOffset;
                panel.Initialize(m_EventQuest.QuestRequirements[i], m_ColorRampShader, m_ColorRampTexture, ref m_PanelMaterial,
                    OnCollectButtonFired, GiveCurrency, UpdateProgressBar);
                m_Panels.Add(panel);
            }

            UpdateProgressBar();
            m_PanelAnchor.gameObject.SetActive(!isRevealing);
        }

        public void StartUnlockingSequence(Action onDone)
        {
            m_PanelAnchor.gameObject.SetActive(true);
            m_UnlockTimeline.Play(onDone);
        }

        /// <summary>
        /// Destroys the panel material the panels share.
        /// </summary>
        public void ClearSharedMaterials()
        {
            if (m_PanelMaterial != null)
            {
                Destroy(m_PanelMaterial);
                m_PanelMaterial = null;
            }
        }

        private void OnCollectButtonFired(EventQuestsPanel panel)
        {
            panel.Director.Play(OnCollectDone);
        }

        // the reward is paid when collected; the top bar shows it coming in, and the panel's timeline
        // waits for the tally
        private void GiveCurrency(EventQuestsPanel panel)
        {
            CurrencyUIController currencyUI = null;
            if (panel.Quest.RewardType == typeof(BitCurrency))
            {
                currencyUI = SingletonComponent<TopHUDController>.Instance.BitUIController;
            }
            else if (panel.Quest.RewardType == typeof(GemCurrency))
            {
                currencyUI = SingletonComponent<TopHUDController>.Instance.GemUIController;
            }

            if (currencyUI == null)
            {
                return;
            }

            Action onTallyComplete = null;
            onTallyComplete = () =>
            {
                currencyUI.OnTallyComplete -= onTallyComplete;
                panel.Director.Resume();
            };
            currencyUI.OnTallyComplete += onTallyComplete;
            currencyUI.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.ThemedEventQuestReward, panel.Quest.RewardAmount, false, panel.CurrencyPosition, true);
        }

        private void UpdateProgressBar()
        {
            Vector3 scale = m_ProgressBarFill.localScale;
            scale.x = m_EventQuest.CompletionRatio;
            m_ProgressBarFill.localScale = scale;
        }

        private void OnCollectDone()
        {
            TouchManager.Instance.IsHandlingTouches = true;

            if (m_EventQuest.QuestRequirements.TrueForAll(quest => quest.IsCollected))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("OPEN_MYSTERY_BOX_POP_UP", null);
                parameters.Add("PonyId", m_EventQuest.PonyReward);
                FlowManager.Instance.TriggerAction(OPEN_SADDLEBAG_PONIES, parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            }
        }
    }
}
