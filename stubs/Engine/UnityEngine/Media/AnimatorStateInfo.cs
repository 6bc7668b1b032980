// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine), written from the game's calls: what an Animator layer
// is playing. The default value is "no state" (every IsName is false).
namespace UnityEngine
{
  public struct AnimatorStateInfo
  {
    const string LAYER_PATH = "Base Layer.";
    readonly string m_Name;

    internal AnimatorStateInfo(string name, float normalizedTime, float length)
    {
      m_Name = name; this.normalizedTime = normalizedTime; this.length = length;
    }

    /// <summary>True for the state's name or its full path ("Base Layer.Name").</summary>
    public bool IsName(string name) { return m_Name != null && (name == m_Name || name == LAYER_PATH + m_Name); }
    public float normalizedTime { get; }
    public float length { get; }
    public int shortNameHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }
    public int fullPathHash { get { return m_Name == null ? 0 : Animator.StringToHash(LAYER_PATH + m_Name); } }
  }
}
