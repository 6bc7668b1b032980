// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine), written from the game's calls: the controller
// asset, here one state per clip, named after the clip and entered from any state by a trigger of the same name
// (and by Play/CrossFade). The constructor and speedMultiplierParameter are the stand-in's way to describe an asset:
// speedMultiplierParameter names the float parameter every state's speed is multiplied by (none when null).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class RuntimeAnimatorController : Object
  {
    AnimationClip[] m_Clips = new AnimationClip[0];

    public RuntimeAnimatorController() { }
    public RuntimeAnimatorController(string name, params AnimationClip[] clips) { this.name = name; m_Clips = clips ?? new AnimationClip[0]; }

    public string speedMultiplierParameter { get; set; }

    /// <summary>The clips the controller plays (for an override controller, with its overrides in place).</summary>
    public virtual AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } }

    /// <summary>The controller that holds the states (an override controller's innermost controller).</summary>
    internal virtual RuntimeAnimatorController StateMachine { get { return this; } }

    /// <summary>The state names: the state machine's clip names.</summary>
    internal IEnumerable<string> StateNames { get { return StateMachine.m_Clips.Where(c => c != null).Select(c => c.name); } }
    internal bool HasState(string state) { return StateNames.Contains(state); }

    /// <summary>The clip a state plays (with overrides applied).</summary>
    internal virtual AnimationClip StateClip(string state) { return m_Clips.FirstOrDefault(c => c != null && c.name == state); }
  }
}
