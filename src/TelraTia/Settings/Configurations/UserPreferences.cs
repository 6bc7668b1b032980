/*
 * Stores four on/off settings as integers in PlayerPrefs, each under its own key, through one
 * shared getter and setter.
 */
using UnityEngine;

namespace TelraTia.Settings.Configurations
{
    /// <summary>
    /// The player's settings, kept in PlayerPrefs; each is on until the player turns it off.
    /// </summary>
    public static class UserPreferences
    {
        #region CONST

        /// <summary>
        /// These keys are what PlayerPrefs holds on the device. Renaming one makes the stored
        /// choice unreachable, and that setting reads as on again.
        /// </summary>
        private const string MOBILE_DATA_ENABLED_KEY = "UserPreferences_MobileDataEnabled";
        private const string MUSIC_ENABLED_KEY = "UserPreferences_MusicEnabled";
        private const string SOUND_EFFECTS_ENABLED_KEY = "UserPreferences_SoundEffectsEnabled";
        private const string VOICEOVERS_ENABLED_KEY = "UserPreferences_VoiceoversEnabled";

        #endregion

        #region PROPERTIES

        public static bool MobileDataEnabled
        {
            get { return Get(MOBILE_DATA_ENABLED_KEY); }
            set { Set(MOBILE_DATA_ENABLED_KEY, value); }
        }

        public static bool MusicEnabled
        {
            get { return Get(MUSIC_ENABLED_KEY); }
            set { Set(MUSIC_ENABLED_KEY, value); }
        }

        public static bool SoundEffectsEnabled
        {
            get { return Get(SOUND_EFFECTS_ENABLED_KEY); }
            set { Set(SOUND_EFFECTS_ENABLED_KEY, value); }
        }

        public static bool VoiceoversEnabled
        {
            get { return Get(VOICEOVERS_ENABLED_KEY); }
            set { Set(VOICEOVERS_ENABLED_KEY, value); }
        }

        #endregion

        #region FUNCTIONS

        private static bool Get(string key)
        {
            // A missing key defaults to 1, so a new install starts with every setting on. Any
            // stored value above zero counts as on; zero or a negative value counts as off.
            return PlayerPrefs.GetInt(key, 1) > 0;
        }

        private static void Set(string key, bool value)
        {
            // Writes 1 or 0. PlayerPrefs may not reach disk until it is saved.
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        #endregion
    }
}
