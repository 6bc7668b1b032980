// Stand-in for UnityEngine.MeshRenderer (Unity engine), written from the game's calls: a Renderer whose own bounds
// are those of its TextMesh's text, else of its MeshFilter's mesh, and whose material, unset, is a text's font's; no pictures.
namespace UnityEngine
{
  public class MeshRenderer : Renderer
  {
    /// <summary>A text's renderer draws with its font's material, as Unity gives it.</summary>
    internal override Material DefaultMaterial()
    {
      return gameObject != null && GetComponent<TextMesh>() != null ? new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" } : null;
    }

    internal override bool ShapeBounds(out Bounds local)
    {
      TextMesh text = gameObject == null ? null : GetComponent<TextMesh>();
      if (text != null) { local = text.LocalBounds(); return true; }
      Mesh mesh = gameObject == null ? null : GetComponent<MeshFilter>()?.sharedMesh;
      local = mesh != null ? mesh.bounds : default(Bounds);
      return mesh != null;
    }
  }
}
