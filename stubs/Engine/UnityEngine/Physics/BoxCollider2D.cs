// Stand-in for UnityEngine.BoxCollider2D (Unity engine), written from the game's calls: a rectangle (offset and
// size in local space) carried by the transform, turned about z and scaled.
namespace UnityEngine
{
  public class BoxCollider2D : Collider2D
  {
    Vector2 m_Size = Vector2.one;
    public Vector2 size { get { return m_Size; } set { m_Size = value; } }

    /// <summary>The world rectangle: centre, unit axes and half sizes along them.</summary>
    internal void WorldBox(out Vector2 center, out Vector2 axisX, out Vector2 axisY, out Vector2 half)
    {
      center = transform.TransformPoint(offset);
      axisX = ((Vector2)(transform.rotation * Vector3.right)).normalized;
      axisY = new Vector2(-axisX.y, axisX.x);
      Vector3 scale = transform.lossyScale;
      half = new Vector2(Mathf.Abs(size.x * scale.x) * 0.5f, Mathf.Abs(size.y * scale.y) * 0.5f);
    }

    internal override Bounds WorldBounds()
    {
      WorldBox(out Vector2 c, out Vector2 ax, out Vector2 ay, out Vector2 h);
      Vector2 extents = new Vector2(Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y, Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y);
      return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(extents.x * 2f, extents.y * 2f, 0f));
    }
  }
}
