// Stand-in for UnityEngine.UI.Text (Unity UI), written from the game's calls: holds the text; no pictures.
namespace UnityEngine.UI
{
  public class Text : Graphic
  {
    public virtual string text { get; set; } = "";
  }
}
