using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Settings.Configurations;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

namespace TelraTia.Voiceovers
{
    /// <summary>
    /// Plays the game's voice-overs one at a time on its own audio source: each waits its delay, plays
    /// its clip (muted while voice-overs are off, so the timing stays), waits its post-playback delay
    /// and calls back. A line asked for while another plays cuts it when it is forced or of a higher
    /// priority; else a queueable line waits its turn (higher priority first) and any other is dropped.
    /// A cut, dropped or missing line calls back at once, so the flow waiting on it goes on.
    /// </summary>
    public class VoiceoverManager : SingletonComponent<VoiceoverManager>
    {
        #region Classes
        private class VoiceoverRequest
        {
            public VoiceoverResource m_Resource;
            public Action<VoiceoverResource> m_OnStarted;
            public Action<VoiceoverResource> m_OnComplete;
        }
        #endregion

        #region Fields
        private AudioSource m_AudioSource;
        private VoiceoverRequest m_Current;
        private Coroutine m_PlayCoroutine;
        private readonly List<VoiceoverRequest> m_Queue = new List<VoiceoverRequest>();
        #endregion

        #region Properties
        /// <summary>
        /// Whether a line is playing or waiting out its delays.
        /// </summary>
        public bool IsPlaying { get { return m_Current != null; } }
        #endregion

        #region SingletonComponent
        protected override void Initialize()
        {
            base.Initialize();
            DontDestroyOnLoad(gameObject);
            m_AudioSource = gameObject.AddComponent<AudioSource>();
            m_AudioSource.playOnAwake = false;
        }
        #endregion

        #region Methods
        public void PlayVO(VoiceoverResource voiceoverResource, Action<VoiceoverResource> onStarted, Action<VoiceoverResource> onComplete)
        {
            VoiceoverRequest request = new VoiceoverRequest { m_Resource = voiceoverResource, m_OnStarted = onStarted, m_OnComplete = onComplete };

            if (voiceoverResource == null)
            {
                Complete(request);
            }
            else if (m_Current == null)
            {
                Play(request);
            }
            else if (voiceoverResource.IsForced || voiceoverResource.Priority > m_Current.m_Resource.Priority)
            {
                VoiceoverRequest cut = StopPlaying();
                Play(request);
                Complete(cut);
            }
            else if (voiceoverResource.IsQueueable)
            {
                int index = m_Queue.FindIndex(queued => queued.m_Resource.Priority < voiceoverResource.Priority);
                m_Queue.Insert(index < 0 ? m_Queue.Count : index, request);
            }
            else
            {
                Complete(request);
            }
        }

        /// <summary>
        /// Cuts the line playing; the next queued one follows.
        /// </summary>
        public void StopCurrent()
        {
            if (m_Current != null)
            {
                VoiceoverRequest cut = StopPlaying();
                PlayNext();
                Complete(cut);
            }
        }

        private void Play(VoiceoverRequest request)
        {
            m_Current = request;
            m_PlayCoroutine = StartCoroutine(PlayCoroutine(request));
        }

        private void PlayNext()
        {
            if (m_Queue.Count > 0)
            {
                VoiceoverRequest next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Play(next);
            }
        }

        private VoiceoverRequest StopPlaying()
        {
            VoiceoverRequest stopped = m_Current;
            StopCoroutine(m_PlayCoroutine);
            m_AudioSource.Stop();
            m_Current = null;
            return stopped;
        }

        private IEnumerator PlayCoroutine(VoiceoverRequest request)
        {
            yield return new WaitForSeconds(request.m_Resource.DelayDuration);

            if (request.m_OnStarted != null)
            {
                request.m_OnStarted(request.m_Resource);
            }

            m_AudioSource.clip = GetAudioClip(request.m_Resource);
            m_AudioSource.mute = !UserPreferences.VoiceoversEnabled;
            m_AudioSource.Play();
            while (m_AudioSource.isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(request.m_Resource.PostPlaybackDelayDuration);

            m_Current = null;
            PlayNext();
            Complete(request);
        }

        /// <summary>
        /// A resource without its own clip takes it as a bundled voice-over finds it.
        /// </summary>
        private static AudioClip GetAudioClip(VoiceoverResource voiceoverResource)
        {
            Voiceover voiceover = voiceoverResource as Voiceover;
            if (voiceover == null)
            {
                BundledVoiceover bundled = ScriptableObject.CreateInstance<BundledVoiceover>();
                bundled.Copy(voiceoverResource);
                voiceover = bundled;
            }
            return voiceover.AudioClip;
        }

        private static void Complete(VoiceoverRequest request)
        {
            if (request.m_OnComplete != null)
            {
                request.m_OnComplete(request.m_Resource);
            }
        }
        #endregion
    }
}
