// Stand-in for UnityEngine.Texture and its FilterMode and TextureWrapMode (Unity engine), written from the game's
// calls: size and sampling settings; no pictures.
namespace UnityEngine
{
  public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
  public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

  public class Texture : Object
  {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
    public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
  }
}
