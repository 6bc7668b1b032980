// Stand-in for UnityEngine.BoxCollider (Unity engine), written from the game's calls: a box (centre and size in
// local space) whose world bounds follow the transform.
namespace UnityEngine
{
  public class BoxCollider : Collider
  {
    public Vector3 center { get; set; } = Vector3.zero;
    public Vector3 size { get; set; } = Vector3.one;
    internal override Bounds WorldBounds() { return BoundsUtility.ToWorld(transform, center, size); }
  }
}
