using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects on its own audio sources: the music, one-shot effects,
/// and looping effects by tag (a begin clip, the loop, and an end clip when the loop stops).
/// </summary>
public class AudioManager : SingletonComponent<AudioManager>
{
  private class LoopingSFX
  {
    public AudioSource m_Source;
    public AudioClip m_EndClip;
  }

  private AudioSource m_MusicSource;
  private AudioSource m_SFXSource;
  private AudioSource m_UISource;
  private readonly Dictionary<string, LoopingSFX> m_LoopingSFX = new Dictionary<string, LoopingSFX>();

  protected override void Initialize()
  {
    base.Initialize();
    DontDestroyOnLoad(gameObject);
    m_MusicSource = gameObject.AddComponent<AudioSource>();
    m_SFXSource = gameObject.AddComponent<AudioSource>();
    m_UISource = gameObject.AddComponent<AudioSource>();
  }

  public bool IsPlayingMusic { get { return m_MusicSource.isPlaying; } }

  /// <summary>
  /// Plays the clip as the music, in place of the music playing.
  /// </summary>
  public void PlayMusic(AudioClip clip, bool isLooping = false)
  {
    m_MusicSource.Stop();
    m_MusicSource.loop = isLooping;
    m_MusicSource.clip = clip;
    m_MusicSource.Play();
  }

  public void SetMusicAsLooping(bool isLooping)
  {
    m_MusicSource.loop = isLooping;
  }

  public void PlaySFX(AudioClip clip)
  {
    if (clip != null)
    {
      m_SFXSource.PlayOneShot(clip);
    }
  }

  /// <summary>
  /// A sound effect by its clip name (loaded from Resources); with stopPrevious it cuts the one playing.
  /// </summary>
  public void PlaySFX(string clipName, bool stopPrevious = false)
  {
    if (stopPrevious)
    {
      m_SFXSource.Stop();
    }
    PlaySFX(Resources.Load<AudioClip>(clipName));
  }

  /// <summary>
  /// A sound of the interface; with stopPrevious it cuts the one playing.
  /// </summary>
  public void PlayUISFX(AudioClip clip, bool stopPrevious)
  {
    if (clip == null)
    {
      return;
    }

    if (stopPrevious)
    {
      m_UISource.Stop();
    }
    m_UISource.PlayOneShot(clip);
  }

  /// <summary>
  /// Plays the begin clip, then loops the loop clip under the tag until StopLoopingSFX.
  /// </summary>
  public void PlayLoopingSFX(string tag, AudioClip beginClip, AudioClip loopClip, AudioClip endClip, float volume = 1f, bool fadeInOut = false)
  {
    StopLoopingSFX(tag, false);
    PlaySFX(beginClip);

    AudioSource source = gameObject.AddComponent<AudioSource>();
    source.clip = loopClip;
    source.loop = true;
    source.volume = volume;
    source.PlayDelayed(beginClip != null ? beginClip.length : 0f);
    m_LoopingSFX[tag] = new LoopingSFX { m_Source = source, m_EndClip = endClip };
  }

  /// <summary>
  /// Stops the loop of the tag and plays its end clip.
  /// </summary>
  public void StopLoopingSFX(string tag, bool fadeOut)
  {
    LoopingSFX looping;
    if (m_LoopingSFX.TryGetValue(tag, out looping))
    {
      m_LoopingSFX.Remove(tag);
      looping.m_Source.Stop();
      Destroy(looping.m_Source);
      PlaySFX(looping.m_EndClip);
    }
  }
}
