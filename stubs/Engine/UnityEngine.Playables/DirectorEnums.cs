// Stand-in for UnityEngine.Playables.DirectorUpdateMode, DirectorWrapMode and PlayState (Unity engine).
namespace UnityEngine.Playables
{
  public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }
  public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
  public enum PlayState { Paused = 0, Playing = 1 }
}
