// Stand-in for UnityEngine.AnimatorOverrideController (Unity engine), written from the game's calls: a controller
// that plays another controller's states with some clips replaced, keyed by the original clip's name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class AnimatorOverrideController : RuntimeAnimatorController
  {
    readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

    public AnimatorOverrideController() { }
    public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

    public RuntimeAnimatorController runtimeAnimatorController { get; set; }

    AnimationClip[] Originals { get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; } }

    /// <summary>The clip that plays in place of the original clip of this name: its override, else the original.</summary>
    public AnimationClip this[string name]
    {
      get { return m_Overrides.TryGetValue(name, out AnimationClip c) && c != null ? c : Originals.FirstOrDefault(o => o != null && o.name == name); }
      set { if (value == null) m_Overrides.Remove(name); else m_Overrides[name] = value; }
    }
    public AnimationClip this[AnimationClip clip] { get { return this[clip.name]; } set { this[clip.name] = value; } }

    public int overridesCount { get { return Originals.Length; } }

    public override AnimationClip[] animationClips { get { return Originals.Select(o => o == null ? null : this[o.name]).ToArray(); } }

    internal override RuntimeAnimatorController StateMachine { get { return runtimeAnimatorController != null ? runtimeAnimatorController.StateMachine : this; } }

    internal override AnimationClip StateClip(string state)
    {
      if (m_Overrides.TryGetValue(state, out AnimationClip c) && c != null) return c;
      return runtimeAnimatorController?.StateClip(state);
    }
  }
}
