using System;
using System.Collections.Generic;
using Budge.Advertisements;
using PocketPonies.ChallengePrep;
using PocketPonies.Overworld;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// The timed pony upsell's state, kept in the save data through SaveManager: the pony offered and when
    /// its offer ends. Also the offer banner's countdown: the current limited-time offer's end.
    /// </summary>
    public class UpsellUtilities : Singleton<UpsellUtilities>
    {
        #region ENUMS

        /// <summary>
        /// Where a discounted upsell was offered; saved as its int.
        /// </summary>
        public enum eLocation
        {
            None = 0,
            SuccessPayoff_BitsAndXp
        }

        #endregion

        #region FIELDS

        private ePocketPonyId m_CurrentUpsellPony = ePocketPonyId.NONE;
        private ePocketPonyId m_LastUpsellPony = ePocketPonyId.NONE;
        private int m_GrindCount;
        private DateTime m_EndTime;
        private int m_BannerGrindCount;
        private eLocation m_CurrentDiscountLocation = eLocation.None;
        private static readonly Dictionary<eLocation, int> s_PushChances = new Dictionary<eLocation, int>();

        private bool m_IsBannerTimerStarted;
        private DateTime m_BannerEndTime;
        private TimeSpan m_PreviousBannerTimeLeft;

        #endregion

        #region CONSTANTS

        private const string UPSELL_TEXT_KEY = "UPSELL_DISCOUNT_BADGE";

        #endregion

        #region PROPERTIES

        public ePocketPonyId CurrentUpsellPony { get { return m_CurrentUpsellPony; } }

        /// <summary>
        /// Whether the saddlebag's upsell voice-over has played on this visit; the overworld clears it.
        /// </summary>
        public static bool HasPlayedVoInSaddlebag { get; set; }

        /// <summary>
        /// The kind of the pony upsell last shown (an eUpsellType name); null before any.
        /// </summary>
        public static string UpsellType { get; set; }

        /// <summary>
        /// The challenge prep's slot upsell shows the pony's timed discount while it runs.
        /// </summary>
        public bool CanShowSlotUpsell { get { return CanShowGrindDiscount; } }

        /// <summary>
        /// The pony offered has a timed discount (an end time is saved); it stands until CheckForEndOfTime
        /// finds its time over or the pony is bought.
        /// </summary>
        public bool HasDiscount { get { return m_CurrentUpsellPony != ePocketPonyId.NONE && m_EndTime != default(DateTime); } }

        /// <summary>
        /// The popup shows the timed discount, with its countdown, while its time runs.
        /// </summary>
        public bool CanShowGrindDiscount { get { return HasDiscount && PonyUpsellRemainingTime > TimeSpan.Zero; } }

        /// <summary>
        /// The pony offered is shown as a locked silhouette while the player does not own it.
        /// </summary>
        public bool DisplayLockedVisual { get { return !StoreUtilities.IsPonyUnlocked(m_CurrentUpsellPony); } }

        /// <summary>
        /// The time left on the pony's offer; zero once it ended.
        /// </summary>
        public TimeSpan PonyUpsellRemainingTime
        {
            get
            {
                TimeSpan remaining = m_EndTime - TimeUtilities.CurrentTime;
                return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// The time left on the limited-time offer the banner counts down (UTC, as the offers are kept).
        /// </summary>
        public TimeSpan BannerTimeLeft { get { return m_BannerEndTime - TimeUtilities.CurrentTime.ToUniversalTime(); } }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Whether an upsell is pushed at the location now: one time in every `frequency` that it could
        /// be, and an advertisement's only while an ad can be shown there.
        /// </summary>
        public static bool IsPushingUpsell(eLocation location, bool isAdvertisement, int frequency)
        {
            if (isAdvertisement && !AdvertisementHelper.CanShowAdvertisement(location.ToString()))
            {
                return false;
            }

            int chances;
            s_PushChances.TryGetValue(location, out chances);
            s_PushChances[location] = ++chances;
            return chances % frequency == 1 % frequency;
        }

        protected override void Initialize()
        {
            ReloadUpsell();
        }

        /// <summary>
        /// Reads the upsell state back from the save data; without a saved upsell the state is kept.
        /// </summary>
        public void ReloadUpsell()
        {
            SaveManager.Instance.LoadPonyUpsell(ref m_CurrentUpsellPony, ref m_LastUpsellPony, ref m_GrindCount, ref m_EndTime, ref m_BannerGrindCount, ref m_CurrentDiscountLocation);
        }

        /// <summary>
        /// True once the discount's time is over: the upsell then ends, as when its pony is bought.
        /// </summary>
        public bool CheckForEndOfTime()
        {
            if (!HasDiscount || PonyUpsellRemainingTime > TimeSpan.Zero)
            {
                return false;
            }

            ResetPonyUpsell();
            return true;
        }

        /// <summary>
        /// Ends the upsell (its pony bought or its time over): no pony is offered, the last one is kept so
        /// the next upsell can tell, and the state is saved.
        /// </summary>
        public void ResetPonyUpsell()
        {
            m_LastUpsellPony = m_CurrentUpsellPony;
            m_CurrentUpsellPony = ePocketPonyId.NONE;
            m_GrindCount = 0;
            m_EndTime = default(DateTime);
            m_CurrentDiscountLocation = eLocation.None;
            SaveManager.Instance.SavePonyUpsell((string)m_CurrentUpsellPony, (string)m_LastUpsellPony, m_GrindCount, m_EndTime, m_BannerGrindCount, m_CurrentDiscountLocation);
        }

        /// <summary>
        /// The badge's text on the pony offered (a localized "SAVE ... NOW").
        /// </summary>
        public string GetUpsellText()
        {
            return LocalizationManager.Instance.GetLocalizedString(UPSELL_TEXT_KEY);
        }

        /// <summary>
        /// The challenge prep offers the pony on offer for a slot left empty: a pony is on offer that the
        /// player lacks, and an empty slot of the mission takes any pony.
        /// </summary>
        public bool HasPonySlotUpsell(string missionId, PocketPoniesSlotObserver slotObserver)
        {
            if (m_CurrentUpsellPony == ePocketPonyId.NONE || StoreUtilities.IsPonyUnlocked(m_CurrentUpsellPony))
            {
                return false;
            }

            MissionData mission = Singleton<MissionDataManager>.Instance.GetMissionData(missionId);
            for (int i = 0; i < mission.SlotRequirements.Count; i++)
            {
                ChallengePrepItemSlot slot = slotObserver.GetSlot(i);
                if (slot != null && slot.ItemInSlot == null && !slot.IsLocked && !mission.SlotRequirements[i].HasRequirement)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A banner opens: it shows no countdown until StartBannerTimer.
        /// </summary>
        public void RestartBannerTimer()
        {
            m_IsBannerTimerStarted = false;
        }

        /// <summary>
        /// The banner counts down to the end of the current limited-time offer.
        /// </summary>
        public void StartBannerTimer()
        {
            LimitedTimeOfferData offer = Singleton<LimitedTimeOfferManager>.Instance.GetCurrentLimitedTimeOffer();
            m_BannerEndTime = Singleton<LimitedTimeOfferManager>.Instance.GetCurrentOfferStartTime() + TimeSpan.FromMinutes(offer != null ? offer.Duration : 0);
            m_PreviousBannerTimeLeft = TimeSpan.MaxValue;
            m_IsBannerTimerStarted = true;
        }

        /// <summary>
        /// True once a second while the banner counts down: when the countdown's text would change.
        /// </summary>
        public bool ShouldUpdateBannerCooldown()
        {
            if (!m_IsBannerTimerStarted || !TimeUtilities.ShouldUpdateTime(m_PreviousBannerTimeLeft, BannerTimeLeft))
            {
                return false;
            }

            m_PreviousBannerTimeLeft = BannerTimeLeft;
            return true;
        }

        #endregion
    }
}
