// Stand-in for UnityEngine.GUI (Unity engine), written from the game's calls: the immediate-mode GUI draws nothing.
namespace UnityEngine
{
  public static class GUI
  {
    static GUISkin s_Skin;
    public static GUISkin skin { get { return s_Skin != null ? s_Skin : (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); } set { s_Skin = value; } }
    public static void Label(Rect position, string text, GUIStyle style) { }
  }
}
