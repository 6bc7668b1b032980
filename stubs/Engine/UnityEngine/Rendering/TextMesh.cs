// Stand-in for UnityEngine.TextMesh (Unity engine), written from the game's calls: holds the text and its settings;
// its MeshRenderer's bounds are those of the text set in a fixed-pitch font; no pictures.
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

    /// <summary>
    /// The local box of the text: each character 0.5 × characterSize wide (the longest line counts), each line
    /// characterSize × lineSpacing high, placed about the origin by the anchor.
    /// </summary>
    internal Bounds LocalBounds()
    {
      string[] lines = (text ?? "").Split('\n');
      float width = 0f;
      foreach (string line in lines) width = Mathf.Max(width, line.Length * 0.5f * characterSize);
      float height = text == "" ? 0f : lines.Length * characterSize * lineSpacing;
      int column = (int)anchor % 3, row = (int)anchor / 3;
      return new Bounds(new Vector3((1 - column) * width * 0.5f, (row - 1) * height * 0.5f, 0f), new Vector3(width, height, 0f));
    }
  }
}
