// Stand-in for UnityEngine.GUILayoutUtility (Unity engine), written from the game's calls: nothing is laid out, so
// the last rectangle is the 1x1 one Unity gives before layout.
namespace UnityEngine
{
  public static class GUILayoutUtility
  {
    public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
  }
}
