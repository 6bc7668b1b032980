// Stand-in for UnityEngine.AudioClip (Unity engine), written from the game's calls: a named length of samples, no sound.
namespace UnityEngine
{
  public sealed class AudioClip : Object
  {
    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
    {
      return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }
  }
}
