// Stand-in for UnityEngine.ParticleSystemStopBehavior and ParticleSystemSimulationSpace (Unity engine), written from
// the game's calls.
namespace UnityEngine
{
  public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
  public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
}
