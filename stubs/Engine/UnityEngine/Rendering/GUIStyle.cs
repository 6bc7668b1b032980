// Stand-in for UnityEngine.GUIStyle (Unity engine), written from the game's calls: holds the style settings; the
// immediate-mode GUI draws nothing here.
namespace UnityEngine
{
  public class GUIStyle
  {
    public GUIStyle() { }
    public GUIStyle(GUIStyle other) { normal = new GUIStyleState { background = other.normal.background }; alignment = other.alignment; fontSize = other.fontSize; }

    public GUIStyleState normal { get; set; } = new GUIStyleState();
    public TextAnchor alignment { get; set; }
    public int fontSize { get; set; }
  }
}
