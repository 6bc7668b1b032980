// Stand-in for UnityEngine.LineRenderer (Unity engine), written from the game's calls: holds the points, widths and
// colours the game sets; no pictures.
namespace UnityEngine
{
  public class LineRenderer : Renderer
  {
    Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

    public int positionCount
    {
      get { return m_Positions.Length; }
      set { System.Array.Resize(ref m_Positions, Mathf.Max(0, value)); }
    }
    public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    public Vector3 GetPosition(int index) { return m_Positions[index]; }
    public float startWidth { get; set; } = 1f;
    public float endWidth { get; set; } = 1f;
    public Color startColor { get; set; } = Color.white;
    public Color endColor { get; set; } = Color.white;
    public bool useWorldSpace { get; set; } = true;
  }
}
