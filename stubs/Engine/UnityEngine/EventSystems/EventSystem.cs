// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the game only names the namespace
// (Benchmark.cs); touch input reaches the game through its own TouchManager.
namespace UnityEngine.EventSystems
{
  public class EventSystem : MonoBehaviour
  {
  }
}
