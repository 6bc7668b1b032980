using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects on its own audio sources: the music, one-shot effects,
/// and looping effects by tag (a begin clip, the loop, and an end clip when the loop stops). Each
/// effect clip plays on its own source, so it can be stopped or retuned alone.
/// </summary>
public class AudioManager : SingletonComponent<AudioManager>
{
  private class LoopingSFX
  {
    public AudioSource m_Source;
    public AudioClip m_EndClip;
  }

  private const string UI_MUSIC_PATH = "Audio/Music/UIMusic";
  private const string OVERWORLD_MUSIC_PATH_FORMAT = "Audio/Music/{0}";

  private AudioSource m_MusicSource;
  private readonly Dictionary<AudioClip, AudioSource> m_SFXSources = new Dictionary<AudioClip, AudioSource>();
  private readonly Dictionary<AudioClip, int> m_SFXFrames = new Dictionary<AudioClip, int>();
  private AudioSource m_UISource;
  private readonly Dictionary<string, LoopingSFX> m_LoopingSFX = new Dictionary<string, LoopingSFX>();

  protected override void Initialize()
  {
    base.Initialize();
    DontDestroyOnLoad(gameObject);
    m_MusicSource = gameObject.AddComponent<AudioSource>();
    m_UISource = gameObject.AddComponent<AudioSource>();
  }

  public bool IsPlayingMusic { get { return m_MusicSource.isPlaying; } }

  /// <summary>
  /// The music's clip while music plays, else null.
  /// </summary>
  public AudioClip PlayingMusicClip { get { return m_MusicSource.isPlaying ? m_MusicSource.clip : null; } }

  /// <summary>
  /// Plays the clip as the music at the volume, in place of the music playing. There is one music source
  /// here and the clip replaces the music at once, so interrupt and fadeTime change nothing.
  /// </summary>
  public void PlayMusic(AudioClip clip, bool isLooping = false, float volume = 1f, bool interrupt = true, float fadeTime = 0f)
  {
    m_MusicSource.Stop();
    m_MusicSource.volume = volume;
    m_MusicSource.loop = isLooping;
    m_MusicSource.clip = clip;
    m_MusicSource.Play();
  }

  /// <summary>
  /// Stops the music (a fade out would lower it first; here it stops at once).
  /// </summary>
  public void StopMusic(bool fadeOut = false)
  {
    m_MusicSource.Stop();
  }

  /// <summary>
  /// Loops the location's music (Audio/Music/&lt;location&gt;).
  /// </summary>
  public void PlayOverworldMusic(eLocationId locationId)
  {
    PlayMusic(Resources.Load<AudioClip>(string.Format(OVERWORLD_MUSIC_PATH_FORMAT, locationId)), true);
  }

  /// <summary>
  /// The screens' music plays on the one music source here, so it stops with the music.
  /// </summary>
  public void StopUIMusic()
  {
    m_MusicSource.Stop();
  }

  /// <summary>
  /// The clip becomes the music again, going on from the music's present time (the screens' music
  /// tracks keep in step); play starts it when it is not playing.
  /// </summary>
  public void SyncMusicTrackToUIMusic(AudioClip clip, bool play)
  {
    if (m_MusicSource.clip != clip)
    {
      float time = m_MusicSource.time;
      m_MusicSource.clip = clip;
      m_MusicSource.time = time;
    }

    if (play && !m_MusicSource.isPlaying)
    {
      m_MusicSource.Play();
    }
  }

  /// <summary>
  /// The screens' music (Resources/Audio/Music/UIMusic) becomes the music, looping.
  /// </summary>
  public void PlayUIMusic()
  {
    PlayMusic(Resources.Load<AudioClip>(UI_MUSIC_PATH), true);
  }

  public void SetMusicAsLooping(bool isLooping)
  {
    m_MusicSource.loop = isLooping;
  }

  public void PlaySFX(AudioClip clip)
  {
    if (clip != null)
    {
      AudioSource source;
      if (!m_SFXSources.TryGetValue(clip, out source))
      {
        source = gameObject.AddComponent<AudioSource>();
        m_SFXSources.Add(clip, source);
      }
      source.PlayOneShot(clip);
    }
  }

  /// <summary>
  /// Plays the effect unless it already started in the last frameCount frames (many hits at once sound
  /// as one).
  /// </summary>
  public void PlaySFXEachXFrames(AudioClip clip, int frameCount)
  {
    int lastFrame;
    if (clip == null || (m_SFXFrames.TryGetValue(clip, out lastFrame) && Time.frameCount - lastFrame < frameCount))
    {
      return;
    }

    m_SFXFrames[clip] = Time.frameCount;
    PlaySFX(clip);
  }

  public void StopSFX(AudioClip clip)
  {
    AudioSource source = GetAudioSourceForClip(clip);
    if (source != null)
    {
      source.Stop();
    }
  }

  /// <summary>
  /// The source the effect plays on; null before it first played.
  /// </summary>
  public AudioSource GetAudioSourceForClip(AudioClip clip)
  {
    AudioSource source = null;
    if (clip != null)
    {
      m_SFXSources.TryGetValue(clip, out source);
    }
    return source;
  }

  /// <summary>
  /// How much the pitch rises over that many semitones (2: about 0.12).
  /// </summary>
  public float GetRaisedPitch(int semitones)
  {
    return Mathf.Pow(2.0f, semitones / 12.0f) - 1.0f;
  }

  /// <summary>
  /// A sound effect by its clip name (loaded from Resources); with stopPrevious it cuts the one playing.
  /// </summary>
  public void PlaySFX(string clipName, bool stopPrevious = false)
  {
    if (stopPrevious)
    {
      foreach (AudioSource source in m_SFXSources.Values)
      {
        source.Stop();
      }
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
  /// Loops the clip under the tag until StopLoopingSFX (no begin or end clip). There is one sound
  /// category here, so defaultToNonLoopCategory changes nothing.
  /// </summary>
  public void PlayLoopingSFX(string tag, AudioClip loopClip, float volume = 1f, bool defaultToNonLoopCategory = false)
  {
    PlayLoopingSFX(tag, null, loopClip, null, volume);
  }

  /// <summary>
  /// Stops the loop of the tag and plays its end clip.
  /// </summary>
  public void StopLoopingSFX(string tag, bool fadeOut = false)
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

  public bool IsLoopingSFXPlaying(string tag)
  {
    return m_LoopingSFX.ContainsKey(tag);
  }

  public void PauseLoopingSFX(string tag)
  {
    m_LoopingSFX[tag].m_Source.Pause();
  }

  public void ResumeLoopingSFX(string tag)
  {
    m_LoopingSFX[tag].m_Source.UnPause();
  }

  /// <summary>
  /// Stops the loop of the tag without its end clip.
  /// </summary>
  public void RemoveLoopingSFX(string tag)
  {
    m_LoopingSFX[tag].m_EndClip = null;
    StopLoopingSFX(tag, false);
  }
}
