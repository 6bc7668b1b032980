using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
    /// <summary>
    /// A voice-over resource with its clip: its own clip, a localised one, and the clip name that
    /// subclasses use to find it elsewhere.
    /// </summary>
    public class Voiceover : VoiceoverResource
    {
        #region Fields
        [SerializeField]
        protected AudioClip m_AudioClip;

        [SerializeField]
        protected string m_AudioClipName;

        [SerializeField]
        protected bool m_IsLocalized;

        [SerializeField]
        protected AudioClip m_LocalizedAudioClip;
        #endregion

        #region Properties
        public bool IsLocalized { get { return m_IsLocalized; } }

        /// <summary>
        /// The clip to play, as GetAudioClip finds it.
        /// </summary>
        public AudioClip AudioClip { get { return GetAudioClip(); } }
        #endregion

        #region Methods
        /// <summary>
        /// A localised voice-over plays its localised clip when it has one; otherwise its own clip.
        /// </summary>
        protected virtual AudioClip GetAudioClip()
        {
            return m_IsLocalized && m_LocalizedAudioClip != null ? m_LocalizedAudioClip : m_AudioClip;
        }
        #endregion
    }
}
