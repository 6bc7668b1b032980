using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
    /// <summary>
    /// The settings of one voice-over, loaded from Resources "Voiceovers/&lt;key&gt;": how long to wait
    /// before and after it plays, and how it competes with others in the voice-over queue.
    /// </summary>
    public class VoiceoverResource : ScriptableObject
    {
        #region Fields
        [SerializeField]
        protected string m_ResourceName;

        [SerializeField]
        protected float m_DelayDuration;

        [SerializeField]
        protected float m_DisableDuration;

        [SerializeField]
        protected float m_PostPlaybackDelayDuration;

        [SerializeField]
        protected bool m_IsForced;

        [SerializeField]
        protected bool m_IsQueueable;

        [SerializeField]
        protected int m_Priority;
        #endregion

        #region Properties
        public string Name { get { return m_ResourceName; } }
        public float DelayDuration { get { return m_DelayDuration; } }
        public float DisableDuration { get { return m_DisableDuration; } }
        public float PostPlaybackDelayDuration { get { return m_PostPlaybackDelayDuration; } }
        public bool IsForced { get { return m_IsForced; } }
        public bool IsQueueable { get { return m_IsQueueable; } }
        public int Priority { get { return m_Priority; } }
        #endregion
    }
}
