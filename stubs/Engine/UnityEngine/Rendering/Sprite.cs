// Stand-in for UnityEngine.Sprite (Unity engine): a texture and the rectangle of it; no pictures.
namespace UnityEngine
{
  public class Sprite : Object
  {
    Sprite() { }

    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
    {
      return new Sprite { texture = texture, rect = rect };
    }
  }
}
