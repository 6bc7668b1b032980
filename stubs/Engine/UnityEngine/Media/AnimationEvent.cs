// Stand-in for UnityEngine.AnimationEvent (Unity engine), written from the game's calls: a message an AnimationClip
// sends to the animated object when its time is reached.
namespace UnityEngine
{
  public sealed class AnimationEvent
  {
    public float time { get; set; }
    public string functionName { get; set; } = "";
    public string stringParameter { get; set; } = "";
    public float floatParameter { get; set; }
    public int intParameter { get; set; }
    public Object objectReferenceParameter { get; set; }
  }
}
