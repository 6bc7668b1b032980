// Stand-in for UnityEngine.GUILayout (Unity engine), written from the game's calls: the immediate-mode layout draws
// nothing.
using System;

namespace UnityEngine
{
  public static class GUILayout
  {
    public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
    public static void FlexibleSpace() { }
    public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
    public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

    public class HorizontalScope : IDisposable
    {
      public HorizontalScope(GUIStyle style, params GUILayoutOption[] options) { }
      public void Dispose() { }
    }
  }
}
