/*
 * Runs the post-challenge payoff screen. It reads the payoff and challenge definitions, flags
 * fatigued ponies, prepares the cutscene timeline and its events, and initializes a pedestal per
 * pony slot. A fresh visit from the challenge view pauses the timeline at its start; any other
 * entry restores the saved payoff and jumps to the end with the buttons shown. UpdateMainTimeline
 * steps a manually driven timeline and forwards the time to every event. Pedestals report through
 * OnPedestalDone, and the Next button, sometimes after an interstitial ad, leads to a character
 * dialog or the overworld.
 */
using System;
using System.Collections.Generic;

using ZALVEVEL.Camera;
using PocketPonies.Anchors;
using PocketPonies.QuestSystem;
using PocketPonies.UI;
using PocketPonies.Upsell;
using PocketPonies.Utilities;

using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace PocketPonies.Challenge.Payoff.StateMachine
{
    public class PayoffContext : FlowContext
    {
        /// <summary>
        /// Lifecycle of the bonus ad; kept in a static field so it carries over between payoff
        /// screens, and reset to NONE on a fresh visit from the challenge view.
        /// </summary>
        public enum eBonusAdState
        {
            NONE,
            READY,
            SERVED,
            REWARDED
        }

        private const string NEXT_BTN_RIPPLE_HINT = "NextButtonRipple";

        //--------------------------------------------------------------------------

        public event Action OnAllPedestalsDoneCallback
        {
            // Forwards subscriptions to m_OnAllPedestalsDoneCallback, which OnAllPedestalsDone
            // invokes once the pedestal count is reached.
            add { m_OnAllPedestalsDoneCallback += value; }
            remove { m_OnAllPedestalsDoneCallback -= value; }
        }

        protected override string StartStateId { get { return ePayoffStateId.MAIN_TIMELINE_STATE; } }

        protected ChallengePayoffDefinition m_PayoffDefinition;
        public ChallengePayoffDefinition PayoffDefinition { get { return m_PayoffDefinition; } }

        protected ChallengeDefinition m_ChallengeDefinition;
        public ChallengeDefinition ChallengeDefinition { get { return m_ChallengeDefinition; } }

        protected bool m_IsSkipped;
        public bool IsSkipped { get { return m_IsSkipped; } }

        protected bool m_IsResumed;
        public bool IsResumed { get { return m_IsResumed; } }

        private Action m_OnAllPedestalsDoneCallback;

        [Header("Main Timeline")]
        [SerializeField]
        private PlayableDirector m_MainTimeline;
        public PlayableDirector MainTimeline { get { return m_MainTimeline; } }

        private bool m_IsPlaying;
        /// <summary>
        /// While false, UpdateMainTimeline does nothing.
        /// </summary>
        public bool IsPlaying { get { return m_IsPlaying; } set { m_IsPlaying = value; } }

        /// <summary>
        /// When true, UpdateMainTimeline also stops while the pause manager is paused.
        /// </summary>
        [SerializeField]
        private bool m_IsHandlingPauseManager = true;
        public bool IsHandlingPauseManager { get { return m_IsHandlingPauseManager; } }

        /// <summary>
        /// Multiplies the frame delta used to step a manually updated timeline.
        /// </summary>
        [SerializeField]
        private float m_TimelineUpdateSpeed = 1f;
        public float TimelineUpdateSpeed { get { return m_TimelineUpdateSpeed; } }

        private List<TimelineBaseEvent> m_TimelineEvents = new List<TimelineBaseEvent>();
        public List<TimelineBaseEvent> TimelineEvents { get { return m_TimelineEvents; } }

        [Header("UI Buttons")]
        [SerializeField]
        private UIButton m_NextButton;
        [SerializeField]
        private UIButton m_SkipTimelineButton;
        [SerializeField]
        private AudioClip m_NextButtonAppearSFX;

        [Header("Ordered Ponies")]
        [SerializeField]
        protected List<PayoffPedestal> m_Ponies;
        public List<PayoffPedestal> Ponies { get { return m_Ponies; } }

        /// <summary>
        /// Count of OnPedestalDone calls; reaching m_Ponies.Count fires the all-done callback.
        /// </summary>
        protected int m_CompletedPonies;
        public int CompletedPonies { get { return m_CompletedPonies; } set { m_CompletedPonies = value; } }

        [Header("Ads")]
        [SerializeField]
        private UpsellBadge m_BonusUpsell;
        public UpsellBadge BonusUpsell { get { return m_BonusUpsell; } }
        private static eBonusAdState m_BonusAdState = eBonusAdState.NONE;
        public static eBonusAdState BonusAdState { get { return m_BonusAdState; } set { m_BonusAdState = value; } }
        /// <summary>
        /// Static like the ad state; incremented on close while the bonus ad is SERVED and reset to
        /// 0 when the ad is rewarded.
        /// </summary>
        private static int m_BonusAdDismissedCounter = 0;
        public static int BonusAdDismissedCounter { get { return m_BonusAdDismissedCounter; } set { m_BonusAdDismissedCounter = value; } }
        protected UpsellView.eUpsellType m_UpsellPopupType = UpsellView.eUpsellType.NONE;
        public UpsellView.eUpsellType UpsellPopupType { get { return m_UpsellPopupType; } }

        /// <summary>
        /// Skipping is offered only after the first pocket pony level-up.
        /// </summary>
        protected virtual bool CanSkipTimeline
        {
            get
            {
                return !SaveManager.Instance.FirstTimePocketPonyLevelUp;
            }
        }

        protected virtual UpsellUtilities.eLocation PonyPackUpsellLocation { get { return UpsellUtilities.eLocation.None; } }

        //--------------------------------------------------------------------------
        // Set to prevent phantom color with fainted ponies
        protected Dictionary<Material, Material> m_DuplicateSharedMaterials = new Dictionary<Material, Material>();

        /// <summary>
        /// Filled from the Next button's children in InitializeButtons and bounced together when
        /// the button appears.
        /// </summary>
        protected List<BouncyScale> m_ButtonBounces = new List<BouncyScale>();

        private bool m_HasFaintedPonies;
        public bool HasFaintedPonies { get { return m_HasFaintedPonies; } }

        private bool m_IsInFocus;
        public bool IsInFocus { get { return m_IsInFocus; } }

        public bool DidFaintFtux { get; set; }
        protected virtual string NextButtonAdLocation { get { return string.Empty; } }

        //--------------------------------------------------------------------------

        private bool m_IsDebug;

        //--------------------------------------------------------------------------

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Keys are copied into a list so the loop can write to the dictionary without
            // enumerating it at the same time; every duplicate material held here is destroyed
            // with the view.
            List<Material> keys = new List<Material>(m_DuplicateSharedMaterials.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                Destroy(m_DuplicateSharedMaterials[keys[i]]);
                m_DuplicateSharedMaterials[keys[i]] = null;
            }

            m_DuplicateSharedMaterials.Clear();

            HintManager.Instance.StopHint(NEXT_BTN_RIPPLE_HINT);
        }

        public override void Initialize(Dictionary<string, object> parameters)
        {
            base.Initialize(parameters);

            // Both definitions are optional in the parameters; a missing key leaves the field
            // unchanged.
            if (parameters.ContainsKey("PayoffDefinition"))
            {
                m_PayoffDefinition = (ChallengePayoffDefinition)parameters["PayoffDefinition"];
            }

            if (parameters.ContainsKey("ChallengeDefinition"))
            {
                m_ChallengeDefinition = (ChallengeDefinition)parameters["ChallengeDefinition"];
            }

            if (m_PayoffDefinition != null)
            {
                PocketPonyProgression progression = null;
                // Sets m_HasFaintedPonies when any listed pony has fatigued progression; NONE ids
                // are skipped, and the break only leaves the current slot's loop.
                for (int i = 0; i < m_PayoffDefinition.PonySlots.Length; i++)
                {
                    for (int j = 0; j < m_PayoffDefinition.PonySlots[i].PonyIds.Count; j++)
                    {
                        if (m_PayoffDefinition.PonySlots[i].PonyIds[j] == ePocketPonyId.NONE)
                        {
                            continue;
                        }

                        progression = PocketPonyProgressionManager.Instance.GetPonyProgression((ePocketPonyId)m_PayoffDefinition.PonySlots[i].PonyIds[j]);

                        if (progression != null && progression.IsFatigued)
                        {
                            m_HasFaintedPonies = true;
                            break;
                        }
                    }
                }

                // The fainted check above reads progression before SetFatigue is called on the
                // definition.
                m_PayoffDefinition.SetFatigue();
            }

            // set up the cutscene...
            m_MainTimeline.GetComponentsInChildren<TimelineBaseEvent>(m_TimelineEvents);
            // Events are ordered with their default comparer, so every later update reaches them
            // in that order.
            m_TimelineEvents.Sort();
            for (int i = 0; i < m_TimelineEvents.Count; i++)
            {
                m_TimelineEvents[i].OnTimelineStarted();
            }

            // A fresh visit from the challenge view stores the payoff in the challenge save state,
            // resets the bonus ad state and holds the timeline paused at its initial time; any
            // other entry resumes from saved state.
            if (m_IsDebug || FlowManager.Instance.LastActiveViewKey == "CHALLENGE")
            {
                if (ChallengeBaseView.SaveState != null) { ChallengeBaseView.SaveState.Payoff = m_PayoffDefinition; }

                m_BonusAdState = eBonusAdState.NONE;
                Init();

                // Evaluate applies the pose at initialTime before pausing, so the first frame
                // shown matches the timeline start.
                m_MainTimeline.time = m_MainTimeline.initialTime;
                m_MainTimeline.Evaluate();
                m_MainTimeline.Pause();
            }
            else
            {
                ResumeInit();
            }
        }

        public override void StartFlow()
        {
            base.StartFlow();

            m_NextButton.ButtonFiredResponse += OnNextButtonFired;

            // Cleared first, so the back button does nothing unless skipping is allowed.
            FlowManager.Instance.OnBackButtonPressed = null;
            if (CanSkipTimeline)
            {
                m_SkipTimelineButton.ButtonFiredResponse += OnSkipTimelineFired;
                FlowManager.Instance.OnBackButtonPressed = OnSkipTimelineFired;
            }

            QuestManager.Instance.UpdateNotifications();

            m_IsInFocus = true;
        }

        //--------------------------------------------------------------------------

        public override void OnFocusLost()
        {
            base.OnFocusLost();

            m_IsInFocus = false;

            // Pause the timeline
            PauseMainTimeline();
        }

        public override void OnFocusGain()
        {
            base.OnFocusGain();

            m_IsInFocus = true;

            // Refresh ponies in pony department.
            for (int i = 0; i < m_Ponies.Count; i++)
            {
                m_Ponies[i].Pony.Refresh();
            }

            // Back is rerouted to Next only once the Next button is visible, matching what
            // ShowButtons sets.
            if (m_NextButton.gameObject.activeSelf)
            {
                FlowManager.Instance.OnBackButtonPressed = null;
                FlowManager.Instance.OnBackButtonPressed = OnNextButtonFired;
            }

            // Resume timeline.
            ResumeMainTimeline();
        }

        public override void CloseView(Dictionary<string, object> parameters)
        {
            m_NextButton.ButtonFiredResponse -= OnNextButtonFired;
            m_SkipTimelineButton.ButtonFiredResponse -= OnSkipTimelineFired;

            FlowManager.Instance.OnBackButtonPressed = null;

            // Closing while the bonus ad is SERVED counts as a dismissal.
            IncrementBonusAdCounter();

            base.CloseView(parameters);
        }

        //--------------------------------------------------------------------------

        public virtual void Init()
        {
            InitializeButtons();

            InitPedestals();
        }

        public virtual void ResumeInit()
        {
            m_IsResumed = true;
            // Resuming reads both definitions from the challenge save state, replacing any passed
            // in the parameters.
            m_ChallengeDefinition = ChallengeBaseView.SaveState.Challenge;
            m_PayoffDefinition = ChallengeBaseView.SaveState.Payoff;

            // Bit and gem entries are dropped from the collected currency before the pedestals are
            // initialized.
            m_PayoffDefinition.CollectedCurrency.Remove(typeof(BitCurrency));
            m_PayoffDefinition.CollectedCurrency.Remove(typeof(GemCurrency));

            Init();

            // Jumps to the end of the timeline asset and replays each event's start plus an update
            // at that time, so every event sees the end time without the cutscene playing.
            m_MainTimeline.time = m_MainTimeline.playableAsset.duration;
            m_MainTimeline.Evaluate();

            for (int i = 0; i < m_TimelineEvents.Count; i++)
            {
                m_TimelineEvents[i].OnTimelineStarted();
                m_TimelineEvents[i].OnTimelineUpdated((float)m_MainTimeline.time);
            }

            ShowButtons();
        }

        public virtual void InitPedestal(PayoffPedestal pedestal, ePocketPonyId ponyId, int previousXp)
        {
            // Earned XP comes from TotalEarnedXP, or 0 when the pony has no entry; OnPedestalDone
            // is passed as the pedestal's completion callback.
            pedestal.Initialize(ponyId, m_DuplicateSharedMaterials, m_PayoffDefinition.TotalEarnedXP.ContainsKey(ponyId) ? m_PayoffDefinition.TotalEarnedXP[ponyId] : 0, previousXp, OnPedestalDone);
        }

        public void UpdateMainTimeline()
        {
            // Nothing advances while IsPlaying is false, or while the pause manager is paused and
            // this context handles it.
            if ((PauseManager.Instance.IsPaused && m_IsHandlingPauseManager) || !m_IsPlaying) { return; }

            UpdateTimeline();

            // Events are notified only up to the timeline's duration.
            if (m_TimelineEvents != null && m_MainTimeline.time <= m_MainTimeline.duration)
            {
                for (int i = 0; i < m_TimelineEvents.Count; i++)
                {
                    m_TimelineEvents[i].OnTimelineUpdated((float)m_MainTimeline.time);
                }
            }
        }

        public void PauseMainTimeline()
        {
            // A finished timeline is left as it is; only a timeline still before its end is
            // paused, together with every pedestal.
            if (m_MainTimeline.time < m_MainTimeline.duration)
            {
                m_MainTimeline.Pause();
                for (int i = 0; i < m_Ponies.Count; i++)
                {
                    m_Ponies[i].Pause();
                }
            }
        }

        public void ResumeMainTimeline()
        {
            if (m_MainTimeline.time < m_MainTimeline.duration)
            {
                m_MainTimeline.Resume();
                for (int i = 0; i < m_Ponies.Count; i++)
                {
                    m_Ponies[i].Resume();
                }
            }
        }

        public void ResetTimeline(float startTime = 0)
        {
            MainTimeline.time = startTime;

            // Each event's frame counter is refreshed to the new start time before the main
            // timeline state is entered again.
            for (int i = 0; i < TimelineEvents.Count; i++)
            {
                TimelineEvents[i].RefreshFrameCounter(startTime);
            }
            SetCurrentState(ePayoffStateId.MAIN_TIMELINE_STATE);
        }

        public virtual void ShowButtons()
        {
            // Guarded by the Next button being inactive, so the body runs once; it also sets
            // m_IsSkipped, which makes later skip requests return early.
            if (!m_NextButton.gameObject.activeSelf)
            {
                m_IsSkipped = true;
                AudioManager.Instance.PlaySFX(m_NextButtonAppearSFX);

                m_NextButton.gameObject.SetActive(true);

                for (int i = 0; i < m_ButtonBounces.Count; i++)
                {
                    m_ButtonBounces[i].StartBounce(null);
                }

                PlayNextButtonHint(true, SaveManager.Instance.Hallway1FTUX);

                FlowManager.Instance.OnBackButtonPressed = OnNextButtonFired;
            }
        }

        //------------------------------------------------------------------
        // Protected methods.
        //------------------------------------------------------------------

        protected virtual void InitPedestals()
        {
            // Initializes only as many pedestals as there are both slots and pedestals; for
            // example 3 slots and 2 pedestals initialize 2. Each slot's first pony id is used,
            // with previous XP from PonyXP or 0.
            int previousXp = 0;
            ePocketPonyId openSlotPonyId = ePocketPonyId.NONE;
            for (int i = 0; i < m_PayoffDefinition.PonySlots.Length && i < m_Ponies.Count; i++)
            {
                openSlotPonyId = (ePocketPonyId)m_PayoffDefinition.PonySlots[i].PonyIds[0];
                if (m_PayoffDefinition.PonyXP.ContainsKey(openSlotPonyId))
                {
                    previousXp = m_PayoffDefinition.PonyXP[openSlotPonyId];
                }
                else
                {
                    previousXp = 0;
                }
                InitPedestal(m_Ponies[i], openSlotPonyId, previousXp);
            }
        }


        public void OnPedestalDone()
        {
            m_CompletedPonies++;
            // Uses >= so the callback fires on the call that reaches the pedestal count; for
            // example with 3 pedestals the third call fires it.
            if (m_CompletedPonies >= m_Ponies.Count)
            {
                OnAllPedestalsDone();
            }
        }

        protected virtual void InitializeButtons()
        {
            m_ButtonBounces.AddRange(m_NextButton.GetComponentsInChildren<BouncyScale>());
            for (int i = 0; i < m_ButtonBounces.Count; i++)
            {
                m_ButtonBounces[i].Initialize(true);
            }

            // The Next button stays hidden until ShowButtons activates it.
            m_NextButton.gameObject.SetActive(false);
        }

        protected virtual void PlayNextButtonHint(bool canStart, bool isFTUX)
        {
            if (canStart)
            {
                // The two numeric arguments take one pair of values during the Hallway1 tutorial
                // and another pair otherwise.
                HintManager.Instance.PlayRippleHint(NEXT_BTN_RIPPLE_HINT,
                        m_NextButton.transform.position,
                        RippleHintDefinition.eHintAnchor.MiddleCenter,
                        isFTUX ? 5f : 15f,
                        null,
                        "GUI",
                        isFTUX ? 0f : 15f);
            }
        }

        //--------------------------------------------------------------------------

        protected void OnSkipTimelineFired()
        {
            if (m_IsSkipped) { return; }
            // Skipping is blocked while there are fainted ponies and the faint tutorial is not yet
            // completed.
            if (!SaveManager.Instance.HasCompletedFaintFtux && m_HasFaintedPonies) { return; }

            // Unsubscribing here and setting m_IsSkipped make the skip happen at most once.
            m_SkipTimelineButton.ButtonFiredResponse -= OnSkipTimelineFired;

            m_IsSkipped = true;
            SetCurrentState(ePayoffStateId.SKIP_TO_STATE);
        }

        protected virtual void OnNextButtonFired()
        {
            // Next is ignored while the bonus upsell ad is being watched.
            if (m_BonusUpsell != null && m_BonusUpsell.IsWatchingAd) { return; }

            // An interstitial is shown only outside the Hallway1 tutorial, when the bonus ad was
            // not rewarded and the helper allows an ad at NextButtonAdLocation; the ad's result
            // then runs the Next action.
            if (!SaveManager.Instance.Hallway1FTUX
                && m_BonusAdState != eBonusAdState.REWARDED
                && Budge.Advertisements.AdvertisementHelper.CanShowAdvertisement(NextButtonAdLocation))
            {
                Budge.Advertisements.AdvertisementHelper.OnAdResult += TriggerNextButtonAction;
                Budge.Advertisements.AdvertisementHelper.ShowInterstitial(NextButtonAdLocation);
            }
            else
            {
                TriggerNextButtonAction();
            }
        }

        protected virtual void InitializeIncentivizedAd()
        {
            // The bonus ad becomes READY only from NONE, with internet reachable and an upsell
            // badge assigned, outside the Hallway1 tutorial, and when the upsell utilities push
            // this location.
            if (!SaveManager.Instance.Hallway1FTUX && BudgeInternetReachability.Instance.IsInternetReachable
                && m_BonusUpsell != null
                && m_BonusAdState == eBonusAdState.NONE
                && UpsellUtilities.IsPushingUpsell(UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp, true, 6))
            {
                m_BonusAdState = eBonusAdState.READY;
                Budge.Advertisements.AdvertisementHelper.PreLoadInterstitial("BitXPAD");
            }
        }

        protected virtual void OnBonusAdWatched()
        {
            // A rewarded ad also suppresses the interstitial on Next and restarts the dismissal
            // count.
            m_BonusAdState = eBonusAdState.REWARDED;
            m_BonusAdDismissedCounter = 0;
        }

        protected void IncrementBonusAdCounter()
        {
            if (m_BonusAdState == eBonusAdState.SERVED) { m_BonusAdDismissedCounter++; }
        }

        //------------------------------------------------------------------
        //  Private methods.
        //------------------------------------------------------------------
        private void OnAllPedestalsDone()
        {
            if (m_OnAllPedestalsDoneCallback != null) { m_OnAllPedestalsDoneCallback(); }
        }

        private void UpdateTimeline()
        {
            if (m_MainTimeline.timeUpdateMode == DirectorUpdateMode.Manual)
            {
                // Only a manually updated director is stepped here; for example, with speed 2 and
                // a 0.016 s frame, the graph advances 0.032 s.
                m_MainTimeline.playableGraph.Evaluate(Time.deltaTime * m_TimelineUpdateSpeed);
            }
        }

        private void TriggerNextButtonAction()
        {
            // Unsubscribes first, so an ad result runs this action only once.
            Budge.Advertisements.AdvertisementHelper.OnAdResult -= TriggerNextButtonAction;

            // A pending payoff or the Hallway1 tutorial leads to the challenge's character dialog;
            // otherwise the overworld is loaded additively.
            if (Singleton<PayoffWrapper>.Instance.HasPayoff || SaveManager.Instance.Hallway1FTUX)
            { FlowConstants.GoToCharacterDialog(m_ChallengeDefinition.LocationId, m_ChallengeDefinition.NPCId); }
            else { FlowManager.Instance.TriggerAction("GO_TO_OVERWORLD", null, null, LoadSceneMode.Additive); }
        }
    }
}
