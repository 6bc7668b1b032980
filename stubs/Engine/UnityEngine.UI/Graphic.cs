// Stand-in for UnityEngine.UI.Graphic (Unity UI), written from the game's calls: the colour and material of a UI
// element (and of TextMeshPro text); no pictures.
namespace UnityEngine.UI
{
  public abstract class Graphic : MonoBehaviour
  {
    public virtual Color color { get; set; } = Color.white;
    public virtual Material material { get; set; }
  }
}
