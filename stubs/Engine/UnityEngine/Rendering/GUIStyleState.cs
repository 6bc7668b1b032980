// Stand-in for UnityEngine.GUIStyleState (Unity engine), written from the game's calls: a style's background.
namespace UnityEngine
{
  public class GUIStyleState
  {
    public Texture2D background { get; set; }
  }
}
