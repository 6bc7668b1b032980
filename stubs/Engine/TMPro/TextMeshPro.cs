// Stand-in for TMPro.TextMeshPro (TextMesh Pro), written from the game's calls: 3D text whose font material lives on
// its MeshRenderer, which also holds its bounds; no pictures.
using UnityEngine;

namespace TMPro
{
  [RequireComponent(typeof(MeshRenderer))]
  public class TextMeshPro : TMP_Text
  {
    MeshRenderer FontRenderer
    {
      get
      {
        MeshRenderer r = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
        if (r.sharedMaterial == null) r.sharedMaterial = DefaultFontMaterial();
        return r;
      }
    }
    public override Material fontSharedMaterial { get { return FontRenderer.sharedMaterial; } set { FontRenderer.sharedMaterial = value; } }
    public override Material fontMaterial { get { return FontRenderer.material; } set { FontRenderer.material = value; } }
  }
}
