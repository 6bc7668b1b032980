// Part of the engine stand-in (no Unity type of its own): steps the engine components that move with game time
// (Animator, ParticleSystem) once a frame, after the scripts' Update and coroutines and before
// LateUpdate, where Unity updates them. EngineLoop.RunFrame calls Tick.
using System.Collections.Generic;

namespace UnityEngine
{
  internal static class ComponentTicker
  {
    internal interface ITicked { void Tick(); }

    static readonly List<Component> s_Components = new List<Component>();

    /// <summary>Called from the component's constructor (AddComponent and Instantiate both construct).</summary>
    internal static void Add(Component c) { s_Components.Add(c); }

    internal static void Tick()
    {
      foreach (Component c in s_Components.ToArray())
      {
        if (c.m_Destroyed) { s_Components.Remove(c); continue; }
        if (c.gameObject != null && c.gameObject.activeInHierarchy) ((ITicked)c).Tick();
      }
    }
  }
}
