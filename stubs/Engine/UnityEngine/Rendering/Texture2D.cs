// Stand-in for UnityEngine.Texture2D and TextureFormat (Unity engine), written from the game's calls: size, format
// and the pixels the game sets; LoadImage takes the size from a PNG or JPEG header; no pictures are drawn.
namespace UnityEngine
{
  public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

  public class Texture2D : Texture
  {
    Color[] m_Pixels;

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
      this.width = width; this.height = height; format = textureFormat;
    }

    public TextureFormat format { get; private set; }

    public void SetPixel(int x, int y, Color color)
    {
      if (x < 0 || y < 0 || x >= width || y >= height) return;
      if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color[width * height];
      m_Pixels[y * width + x] = color;
    }
    public void Apply() { }
    /// <summary>Copies from RenderTexture.active, which holds no pixels here: nothing is read.</summary>
    public void ReadPixels(Rect source, int destX, int destY) { }

    /// <summary>Takes the image size from PNG or JPEG data; false (the texture unchanged) when the data is neither.</summary>
    public bool LoadImage(byte[] data)
    {
      if (!ImageSize(data, out int w, out int h)) return false;
      width = w; height = h; m_Pixels = null;
      format = TextureFormat.RGBA32;
      return true;
    }

    static bool ImageSize(byte[] d, out int w, out int h)
    {
      w = h = 0;
      if (d == null) return false;
      if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
      {
        w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
        h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
        return w > 0 && h > 0;
      }
      if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
      for (int i = 2; i + 9 < d.Length;)
      {
        if (d[i] != 0xFF) return false;
        byte marker = d[i + 1];
        if (marker == 0xFF) { i++; continue; }
        int length = (d[i + 2] << 8) | d[i + 3];
        // Start-of-frame markers C0..CF, except C4 (Huffman tables), C8 (reserved) and CC (arithmetic coding).
        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
        {
          h = (d[i + 5] << 8) | d[i + 6];
          w = (d[i + 7] << 8) | d[i + 8];
          return w > 0 && h > 0;
        }
        i += 2 + length;
      }
      return false;
    }
  }
}
