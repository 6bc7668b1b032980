using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
    /// <summary>
    /// A voice-over resource with its clip: its own clip, a localised one, and the name of the clip
    /// for finding it elsewhere.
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
        /// The voice-over's own clip. The clip name, by which subclasses look the clip up elsewhere,
        /// is the object's name unless one was set.
        /// </summary>
        protected virtual AudioClip GetAudioClip()
        {
            if (string.IsNullOrEmpty(m_AudioClipName))
            {
                m_AudioClipName = name;
            }
            return m_AudioClip;
        }
        #endregion
    }
}
