// Stand-in for UnityEngine.GUISkin (Unity engine), written from the game's calls: the label style.
namespace UnityEngine
{
  public class GUISkin : ScriptableObject
  {
    public GUIStyle label { get; set; } = new GUIStyle();
  }
}
