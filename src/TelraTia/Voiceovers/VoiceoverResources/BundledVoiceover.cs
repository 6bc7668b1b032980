/*
 * A voiceover that can take its settings from any VoiceoverResource and can load its audio clip
 * from an asset bundle when no clip is already set.
 */
using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
    public class BundledVoiceover : Voiceover
    {
        #region Methods
        public void Copy(VoiceoverResource voiceoverResource)
        {
            name = voiceoverResource.name;
            m_ResourceName = voiceoverResource.Name;
            m_DelayDuration = voiceoverResource.DelayDuration;
            m_DisableDuration = voiceoverResource.DisableDuration;
            m_PostPlaybackDelayDuration = voiceoverResource.PostPlaybackDelayDuration;
            m_IsForced = voiceoverResource.IsForced;
            m_IsQueueable = voiceoverResource.IsQueueable;
            m_Priority = voiceoverResource.Priority;

            // IsLocalized is defined on Voiceover, so it is copied only when the source is one.
            // Otherwise m_IsLocalized keeps its current value.
            if (voiceoverResource is Voiceover)
            {
                m_IsLocalized = ((Voiceover)voiceoverResource).IsLocalized;
            }
        }
        #endregion

        #region MonoBehavior Core Functions
        protected override AudioClip GetAudioClip()
        {
            base.GetAudioClip();

            // The clip is chosen in order: the localized clip if set, else the m_AudioClip already
            // held, else an asset-bundle load by m_AudioClipName. The result stays in m_AudioClip
            // and is reused by later calls.
            if (m_LocalizedAudioClip != null)
            {
                m_AudioClip = m_LocalizedAudioClip;
            }
            
            if (m_AudioClip == null)
            {
                m_AudioClip = SingletonComponent<AssetBundleManager>.Instance.GetAssetFromBundle<AudioClip>(m_AudioClipName);
            }

            return m_AudioClip;
        }
        #endregion
    }
}
