using System;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// The game's clock and the countdown text its timers show.
    /// </summary>
    public static class TimeUtilities
    {
        #region FIELDS

        private static DateTime? m_CurrentTime;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The local time now; a time set here (tests) stands until it is set back to null.
        /// </summary>
        public static DateTime CurrentTime
        {
            get { return m_CurrentTime ?? DateTime.Now; }
            set { m_CurrentTime = value; }
        }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// "hh:mm:ss", with hours past a day counted on; a negative span shows as zero.
        /// </summary>
        public static string GetTimerString(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// True when the shown text would change: the whole seconds differ.
        /// </summary>
        public static bool ShouldUpdateTime(this TimeSpan previous, TimeSpan current)
        {
            return (long)previous.TotalSeconds != (long)current.TotalSeconds;
        }

        #endregion
    }
}
