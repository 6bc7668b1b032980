using System;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// The timed pony upsell's state, kept in the save data through SaveManager.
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

        #endregion

        #region FUNCTIONS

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

        #endregion
    }
}
