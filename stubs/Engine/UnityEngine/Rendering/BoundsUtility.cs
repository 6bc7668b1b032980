// Helper of the engine stand-in: the world box around a local box carried by a transform (renderers, colliders).
namespace UnityEngine
{
  internal static class BoundsUtility
  {
    internal static Bounds ToWorld(Transform t, Vector3 center, Vector3 size)
    {
      Vector3 e = size * 0.5f;
      Vector3 first = t.TransformPoint(center - e);
      Bounds b = new Bounds(first, Vector3.zero);
      for (int i = 1; i < 8; i++)
        b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
      return b;
    }
  }
}
