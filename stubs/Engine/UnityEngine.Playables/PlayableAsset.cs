// Stand-in for UnityEngine.Playables.PlayableAsset (Unity engine): a timeline's length; no tracks. The duration is
// settable here so that tests can give a timeline its length.
namespace UnityEngine.Playables
{
  public class PlayableAsset : ScriptableObject
  {
    public virtual double duration { get; set; }
  }
}
