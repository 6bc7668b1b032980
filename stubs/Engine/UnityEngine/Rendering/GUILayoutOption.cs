// Stand-in for UnityEngine.GUILayoutOption (Unity engine): a layout option, unused here.
namespace UnityEngine
{
  public sealed class GUILayoutOption
  {
    internal GUILayoutOption() { }
  }
}
