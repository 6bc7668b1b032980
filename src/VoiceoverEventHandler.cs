using PocketPonies.Utilities;
using System;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

/// <summary>
/// The base of the voice-over event handlers: a subclass registers in Awake for the game events it
/// voices, and its handler of each event plays the line through the voice-over manager.
/// </summary>
public class VoiceoverEventHandler : MonoBehaviour
{
    #region Fields
    private VoiceoverManager m_VoiceoverManager;
    #endregion

    #region MonoBehavior
    protected virtual void Awake()
    {
        m_VoiceoverManager = SingletonComponent<VoiceoverManager>.Instance;
    }
    #endregion

    #region Methods
    protected VoiceoverResource GetVoiceoverResource(string voiceoverKey)
    {
        return VoiceoverUtilities.GetVoiceoverResource(voiceoverKey);
    }

    protected void PlayVO(VoiceoverResource voiceoverResource, Action<VoiceoverResource> onStarted = null, Action<VoiceoverResource> onComplete = null)
    {
        m_VoiceoverManager.PlayVO(voiceoverResource, onStarted, onComplete);
    }

    /// <summary>
    /// An event's callback argument as a voice-over callback: a plain Action is run when the line
    /// ends; anything else that is not a voice-over callback gives none.
    /// </summary>
    protected Action<VoiceoverResource> GetVOCallback(object callback)
    {
        Action action = callback as Action;
        if (action != null)
        {
            return voiceoverResource => action();
        }
        return callback as Action<VoiceoverResource>;
    }
    #endregion
}
