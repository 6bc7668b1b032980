// Stand-in for UnityEngine.RaycastHit2D (Unity engine), written from the game's calls.
namespace UnityEngine
{
    // Values of one 2D cast hit; filled in by whoever performs the cast.
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
    }
}
