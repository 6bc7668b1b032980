// Stand-in for UnityEngine.Collider (Unity engine), written from the game's calls: enabled and world bounds (empty
// when disabled or inactive, as Unity gives).
namespace UnityEngine
{
  public class Collider : Component
  {
    public bool enabled { get; set; } = true;
    public Bounds bounds
    {
      get { return enabled && gameObject != null && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
    }
    internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
  }
}
