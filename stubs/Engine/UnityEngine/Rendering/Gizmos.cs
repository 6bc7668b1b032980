// Stand-in for UnityEngine.Gizmos (Unity engine): the editor's scene-view drawing. Nothing is drawn here.
namespace UnityEngine
{
  public static class Gizmos
  {
    public static Color color { get; set; }

    public static void DrawWireCube(Vector3 center, Vector3 size)
    {
    }
  }
}
