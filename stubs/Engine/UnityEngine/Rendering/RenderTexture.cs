// Stand-in for UnityEngine.RenderTexture and RenderTextureFormat (Unity engine), written from the game's calls:
// size, format and whether it is created; no pictures.
namespace UnityEngine
{
  public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }

  public class RenderTexture : Texture
  {
    bool m_Created;

    public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
    {
      this.width = width; this.height = height; this.depth = depth;
      this.format = format == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32 : format;
    }

    public static RenderTexture active { get; set; }
    public int depth { get; set; }
    public RenderTextureFormat format { get; set; }

    public bool Create() { m_Created = true; return true; }
    public void Release() { m_Created = false; }
    public bool IsCreated() { return m_Created; }

    /// <summary>
    /// Each call makes and creates a new texture in this stub, whereas Unity keeps a pool and may
    /// return a texture that was handed to ReleaseTemporary earlier.
    /// </summary>
    public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
    {
      RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
      rt.Create();
      return rt;
    }
    public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
  }
}
