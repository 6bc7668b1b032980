// Stand-in for UnityEngine.Playables.PlayableGraph (Unity engine), written from the game's calls: the graph of a
// PlayableDirector, stepped by hand in Manual update mode.
namespace UnityEngine.Playables
{
  public struct PlayableGraph
  {
    readonly PlayableDirector m_Director;
    internal PlayableGraph(PlayableDirector director) { m_Director = director; }

    public bool IsValid() { return m_Director != null && m_Director.m_GraphValid; }
    public bool IsPlaying() { return IsValid() && m_Director.state == PlayState.Playing; }
    /// <summary>Moves a playing timeline on by deltaTime.</summary>
    public void Evaluate(float deltaTime) { if (m_Director != null) m_Director.Step(deltaTime); }
  }
}
