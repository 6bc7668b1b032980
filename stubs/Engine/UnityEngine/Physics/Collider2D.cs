// Stand-in for UnityEngine.Collider2D (Unity engine), written from the game's calls: offset and world bounds (empty
// when disabled or inactive); Physics2D answers its casts from the colliders held.
namespace UnityEngine
{
  public class Collider2D : Behaviour
  {
    public Vector2 offset { get; set; } = Vector2.zero;
    public Bounds bounds
    {
      get { return isActiveAndEnabled ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
    }
    internal virtual Bounds WorldBounds() { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
  }
}
