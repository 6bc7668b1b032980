// Stand-in for UnityEngine.TextMesh (Unity engine), written from the game's calls: holds the text and its settings;
// its MeshRenderer holds the bounds; no pictures.
namespace UnityEngine
{
  [RequireComponent(typeof(MeshRenderer))]
  public class TextMesh : Component
  {
    public string text { get; set; } = "";
    public Color color { get; set; } = Color.white;
    public int fontSize { get; set; }
    public FontStyle fontStyle { get; set; }
    public float characterSize { get; set; } = 1f;
    public float lineSpacing { get; set; } = 1f;
    public TextAnchor anchor { get; set; }
    public TextAlignment alignment { get; set; }
  }
}
