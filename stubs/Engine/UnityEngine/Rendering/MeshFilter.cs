// Stand-in for UnityEngine.MeshFilter (Unity engine), written from the game's calls: holds the mesh.
namespace UnityEngine
{
  public class MeshFilter : Component
  {
    public Mesh sharedMesh { get; set; }
  }
}
