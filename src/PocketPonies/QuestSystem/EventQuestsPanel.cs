/*
 * Fills in one quest row of the event quests screen from a Quest and drives its collect
 * interaction. Initialize stores the quest and two caller callbacks, wires four timeline callback
 * events, then sets up the tinted background, goal text and ratio, reward icon and amount, and
 * text and line colors. Each of these depends on the quest's three states: not earned, earned but
 * uncollected, or collected. The collect button is wired only in the earned state. Pressing it
 * collects the quest, grants the currency and hands the panel back to the caller, after which the
 * timeline callbacks give currency, pause, recolor and update the progress bar.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.QuestSystem 
{
	public class EventQuestsPanel : MonoBehaviour 
	{
		const string REWARD_NUMBER_FORMAT = "x   {0}"; //Purposeful spaces.
		const string RATIO_NUMBER_FORMAT = "{0}/{1}";
		/// <summary>
		/// Row indices into the color ramp texture, out of PANEL_TOTAL_COLOR_RAMPS rows;
		/// GetMultiColorRampColor turns the chosen index into the sprite color's green channel.
		/// </summary>
		const float PANEL_EARNED_COLOR_RAMP_INDEX = 1f;
		const float PANEL_NOT_EARNED_COLOR_RAMP_INDEX = 0f;
		const float PANEL_TOTAL_COLOR_RAMPS = 3f;
		/// <summary>
		/// Alphas applied to the earned color for a collected quest: the texts fade to 0.3, the
		/// line only to 0.7451.
		/// </summary>
		const float COLLECTED_TEXT_ALPHA = .3f;
		const float COLLECTED_LINE_RENDERER_ALPHA = .7451f;

		#region Exposed

		[Header("Background")]
		[SerializeField] private AlriLix m_PanelSprite;
		[SerializeField] private GameObject m_ToggleRoot;
		[SerializeField] private Color m_EarnedColor;
		[SerializeField] private Color m_NotEarnedColor;
		
		[Header("Goal")]
		[SerializeField] private BoundedText m_Description;
		[SerializeField] private AlriLix m_QuestSprite;
		[SerializeField] private TextMesh m_RatioText;

		[Header("Reward")]
		[SerializeField] private AlriLix m_CompletedStamp;
		[SerializeField] private BoundedText m_RewardText;
		[SerializeField] private AlriLix m_RewardSprite;
		[SerializeField] private TMPro.TextMeshPro m_RewardNumber;
		[SerializeField] private UIButton m_CollectButton;
		[SerializeField] private AlignToRenderer m_RewardSpriteAlign;
		
		[SerializeField] private LineRenderer m_Line;
		
		/// <summary>
		/// Inspector table mapping a reward currency name to its icon sprite name and number
		/// colors; SetupReward picks the first entry whose name matches the quest's reward type.
		/// </summary>
		[SerializeField] private List<RewardLink> m_RewardLinks;

		[Header("VFX")]
		[SerializeField] private TimelineAnimationStarter m_Director;
		[SerializeField] private Transform m_CurrencyAnchor;
		[SerializeField] private CallbackEvent m_GiveCurrencyCallback;
		[SerializeField] private CallbackEvent m_PauseTimelineCallback;
		[SerializeField] private CallbackEvent m_SetColorCallback;
		[SerializeField] private CallbackEvent m_ProgressBarCallback;

		#endregion

		#region Privates

		private Quest m_Quest;
		private System.Action<EventQuestsPanel> m_OnCollectButtonFired;
		private System.Action<EventQuestsPanel> m_GiveCurrencyAction;

		#endregion

		#region Properties
		
		public Quest Quest { get { return m_Quest; } }
		public UIButton CollectButton { get { return m_CollectButton; } }
		public Vector3 CurrencyPosition { get { return m_CurrencyAnchor.position; } }
		public TimelineAnimationStarter Director { get { return m_Director; } }

		#endregion
		
		/// <summary>
		/// panelMaterial is passed by ref so the first panel creates the shared ramp material and
		/// later panels reuse it. Each call adds handlers to the four callback events without
		/// removing earlier ones.
		/// </summary>
		public void Initialize(Quest quest, Shader colorRampShader, Texture colorRampTexture,
			ref Material panelMaterial, System.Action<EventQuestsPanel> onCollectButtonFired, System.Action<EventQuestsPanel> giveCurrencyAction ,
			System.Action updateProgressBar)
		{
			m_Quest = quest;
			m_OnCollectButtonFired = onCollectButtonFired;
			m_GiveCurrencyAction = giveCurrencyAction;

			m_GiveCurrencyCallback.OnEventTriggered += GiveCurrency;
			m_PauseTimelineCallback.OnEventTriggered += PauseTimeline;
			m_SetColorCallback.OnEventTriggered += SetColors;
			m_ProgressBarCallback.OnEventTriggered += updateProgressBar;

			SetupPanelSprite(colorRampShader, colorRampTexture, ref panelMaterial);
			SetupGoal();
			SetupReward();
			SetColors();
		}

		private void SetupPanelSprite(Shader colorRampShader, Texture colorRampTexture, ref Material panelMaterial)
		{	
			// Only a caller that finds the reference null builds the material, as a copy of this
			// sprite's material with the ramp shader and texture; every later panel just assigns
			// it.
			if (panelMaterial == null)
			{
				panelMaterial = new Material(m_PanelSprite.MeshRenderer.material);
				panelMaterial.shader = colorRampShader;
				panelMaterial.SetTexture("_RampTex", colorRampTexture);
			}

			m_PanelSprite.MeshRenderer.material = panelMaterial;
			m_PanelSprite.color = GetMultiColorRampColor(m_PanelSprite.color);
		}

		/// <summary>
		/// Encodes the state in the green channel and keeps the other channels. Earned or collected
		/// gives 1/3 + 1/6 = 0.5, so g = 0.5; not earned gives 0 + 1/6 ≈ 0.167, so g ≈ 0.833.
		/// </summary>
		private Color GetMultiColorRampColor(Color startColor)
		{
			//We want to start with the unearned color. Add variation for each state to the g float.
			startColor.g = 1f - Mathf.Clamp01((m_Quest.IsCollected || m_Quest.IsEarned ? PANEL_EARNED_COLOR_RAMP_INDEX : PANEL_NOT_EARNED_COLOR_RAMP_INDEX) / PANEL_TOTAL_COLOR_RAMPS +(1f / 6f));
			return startColor;
		}

		/// <summary>
		/// Earned and collected quests show the full requirement over itself, e.g. "10/10",
		/// whatever CurrentTotal holds; otherwise progress such as "3/10".
		/// </summary>
		private void SetupGoal()
		{
			if (m_Quest.IsCollected || m_Quest.IsEarned)
			{
				m_RatioText.text = string.Format(RATIO_NUMBER_FORMAT, m_Quest.TotalRequirement, m_Quest.TotalRequirement);
			}
			else
			{
				m_RatioText.text = string.Format(RATIO_NUMBER_FORMAT, m_Quest.CurrentTotal, m_Quest.TotalRequirement);
			}

			if (m_Quest.IsCollected)
			{
				m_CollectButton.gameObject.SetActive(false);
			}
			else if (m_Quest.IsEarned)
			{
				// Only the earned state wires the button, and the ratio text is hidden so the
				// button takes its place; OnCollectButtonFired removes this handler again.
				m_CollectButton.ButtonFiredResponse += OnCollectButtonFired;
				m_CollectButton.gameObject.SetActive(true);
				m_RatioText.gameObject.SetActive(false);
			}
			else
			{
				m_CollectButton.gameObject.SetActive(false);
			}

			m_Description.UpdateText(QuestManager.Instance.GetTitleText(m_Quest));
			m_QuestSprite.SwitchSprite(m_Quest.GoalIconName);
		}

		private void SetupReward()
		{
			m_RewardNumber.SetText(string.Format(REWARD_NUMBER_FORMAT, Quest.RewardAmount));

			// If no link matches, or the quest has no reward type, this default struct is used: a
			// null sprite name and all-zero, fully transparent colors.
			RewardLink rewardLink = new RewardLink();
			
			// get the right link from our list
			for (int i = 0; i < m_RewardLinks.Count; i++) {
				RewardLink candidateLink = m_RewardLinks[i];
				
				if (m_Quest.RewardType != null && candidateLink.RewardCurrencyName == m_Quest.RewardType.Name) {
					rewardLink = m_RewardLinks[i];
					break;
				}
			}

			m_RewardNumber.color = rewardLink.TextColor;
			m_RewardNumber.outlineColor = rewardLink.OutlineColor;

			m_RewardSprite.SwitchSprite(rewardLink.RewardSpriteName);

			// if we're collected we have a check

			if (m_Quest.IsCollected) {
				// A collected quest shows the completed stamp in place of the icon and amount;
				// otherwise the stamp is hidden.
				m_RewardSprite.gameObject.SetActive(false);
				m_RewardNumber.gameObject.SetActive(false);
			} else {
				m_CompletedStamp.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Also run from the timeline's set-color callback, so after collection it re-applies the
		/// translucent collected colors. m_EarnedColor's alpha is overwritten in place, so it is
		/// reset to 1 at the end, and any alpha set in the inspector is replaced after the first
		/// call.
		/// </summary>
		private void SetColors()
		{
			//We could use a coroutine but what's the point if it's all set to the same frame.
			m_Description.SetTextColor(m_Quest.IsCollected || m_Quest.IsEarned ? m_EarnedColor : m_NotEarnedColor);
			
			if (m_Quest.IsCollected)
			{
				//Reward, Collected and RatioText all set to translucent versions of Earned.
				m_EarnedColor.a = COLLECTED_TEXT_ALPHA;
				m_RatioText.color = m_EarnedColor;
				m_RewardText.SetTextColor(m_EarnedColor);

				// Safe to change after the text assignments above, because Color is a value type
				// and those copies keep the 0.3 alpha.
				m_EarnedColor.a = COLLECTED_LINE_RENDERER_ALPHA;
				SetLineRendererColor(m_EarnedColor);
			}
			else
			{
				SetLineRendererColor(m_Quest.IsEarned ? m_EarnedColor : m_NotEarnedColor);
				m_RatioText.color = m_Quest.IsEarned ? m_EarnedColor : m_NotEarnedColor;
				m_RewardText.SetTextColor(m_Quest.IsEarned ? m_EarnedColor : m_NotEarnedColor);
			}
			
			m_EarnedColor.a = 1f;
		}

		private void SetLineRendererColor(Color color)
		{
			m_Line.startColor = color;
			m_Line.endColor = color;
		}

		/// <summary>
		/// Removes itself first so a second press cannot collect again. Touch handling is switched
		/// off here and is not switched back on anywhere in this class. Stamp and ratio text are
		/// shown to match the collected state, and then the caller receives the panel.
		/// </summary>
		private void OnCollectButtonFired()
		{
			m_CollectButton.ButtonFiredResponse -= OnCollectButtonFired;
			TouchManager.Instance.IsHandlingTouches = false;
			
			QuestManager.Instance.CollectQuest(m_Quest);
			
			GiveRewards();
			
			m_CompletedStamp.gameObject.SetActive(true);
			m_RatioText.gameObject.SetActive(true);

			if (m_OnCollectButtonFired != null) 
				m_OnCollectButtonFired(this);
		}

		private void GiveRewards()
		{
			// A quest without a reward type grants nothing, although it has already been marked
			// collected.
			if(m_Quest.RewardType != null)
				PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.ThemedEventQuestReward, m_Quest.RewardAmount, m_Quest.RewardType);
		}

		/// <summary>
		/// Timeline callback that defers to the caller's giveCurrencyAction, passing this panel.
		/// </summary>
		private void GiveCurrency()
		{
			if (m_GiveCurrencyAction != null)
				m_GiveCurrencyAction(this);
		}

		private void PauseTimeline()
		{
			m_Director.Pause();
		}

		private void RefreshOnNextFrame()
		{
			if (!gameObject.activeInHierarchy)
				return;

			m_RewardSpriteAlign.Realign();
		}

		/// <summary>
		/// Realignment waits one frame after enabling, and is skipped if the panel was deactivated
		/// again during that frame.
		/// </summary>
		private void OnEnable()
		{
			DelayCall.ByOneFrame(RefreshOnNextFrame);
		}

		#region Internal Classes

		[System.Serializable]
		private struct RewardLink
		{
			public string RewardCurrencyName;
			public string RewardSpriteName;
			public Color TextColor;
			public Color OutlineColor;
		}

		#endregion
	}
}
