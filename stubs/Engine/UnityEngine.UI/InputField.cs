// Stand-in for UnityEngine.UI.InputField (Unity UI), written from the game's calls: holds the text typed or set.
namespace UnityEngine.UI
{
  public class InputField : MonoBehaviour
  {
    public string text { get; set; } = "";
  }
}
