// Stand-in for UnityEngine.Mesh (Unity engine), written from the game's calls: holds vertices, colours and bounds;
// no pictures.
namespace UnityEngine
{
  public class Mesh : Object
  {
    Vector3[] m_Vertices = new Vector3[0];
    Color32[] m_Colors32 = new Color32[0];

    public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
    public int vertexCount { get { return m_Vertices.Length; } }
    public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = value == null ? new Color32[0] : (Color32[])value.Clone(); } }
    public Bounds bounds { get; set; }

    protected internal override Object CloneAsset()
    {
      Mesh copy = (Mesh)base.CloneAsset();
      copy.m_Vertices = (Vector3[])m_Vertices.Clone();
      copy.m_Colors32 = (Color32[])m_Colors32.Clone();
      return copy;
    }
  }
}
