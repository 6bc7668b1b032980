// Stand-in for the nested types of UnityEngine.ParticleSystem (Unity engine), written from the game's calls: the
// modules (views onto their system's settings, as in Unity), Burst, Particle, EmitParams, MinMaxCurve, MinMaxGradient.
using System;

namespace UnityEngine
{
  public sealed partial class ParticleSystem
  {
    public struct MainModule
    {
      readonly ParticleSystem m_System;
      internal MainModule(ParticleSystem system) { m_System = system; }

      /// <summary>
      /// Takes a new duration at any time, even while the system plays; Unity refuses to change it
      /// while playing and logs an error instead.
      /// </summary>
      public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
      public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
      public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
      public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = Math.Max(0, value); } }
      public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
      public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
      public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
      public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
      public ParticleSystemSimulationSpace simulationSpace { get { return m_System.m_SimulationSpace; } set { m_System.m_SimulationSpace = value; } }
    }

    public struct EmissionModule
    {
      readonly ParticleSystem m_System;
      internal EmissionModule(ParticleSystem system) { m_System = system; }

      public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
      public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
      public int burstCount
      {
        get { return m_System.m_Bursts.Length; }
        set { Burst[] bursts = m_System.m_Bursts; Array.Resize(ref bursts, Math.Max(0, value)); m_System.m_Bursts = bursts; }
      }
      /// <summary>Sets the burst at the index (the list grows to hold it).</summary>
      public void SetBurst(int index, Burst burst)
      {
        if (index >= burstCount) burstCount = index + 1;
        m_System.m_Bursts[index] = burst;
      }
    }

    public struct ShapeModule
    {
      readonly ParticleSystem m_System;
      internal ShapeModule(ParticleSystem system) { m_System = system; }

      /// <summary>
      /// Only the scale is held, and Emit never reads it, so particles start from a single point;
      /// Unity's shape module scales the emission shape by it.
      /// </summary>
      public Vector3 scale { get { return m_System.m_ShapeScale; } set { m_System.m_ShapeScale = value; } }
    }

    public struct Burst
    {
      public Burst(float _time, short _minCount, short _maxCount, int _cycleCount, float _repeatInterval)
      {
        time = _time; minCount = _minCount; maxCount = _maxCount; cycleCount = _cycleCount; repeatInterval = _repeatInterval;
      }
      public float time { get; set; }
      public short minCount { get; set; }
      public short maxCount { get; set; }
      /// <summary>How many times the burst repeats; 0 repeats for ever.</summary>
      public int cycleCount { get; set; }
      public float repeatInterval { get; set; }
    }

    public struct Particle
    {
      public Vector3 position { get; set; }
      public Vector3 velocity { get; set; }
      public float rotation { get; set; }
      public float angularVelocity { get; set; }
      public float remainingLifetime { get; set; }
      public float startLifetime { get; set; }
      public float startSize { get; set; }
      public Color32 startColor { get; set; }
      public uint randomSeed { get; set; }
    }

    /// <summary>Overrides for Emit: only the values set replace the system's.</summary>
    public struct EmitParams
    {
      Vector3 m_Position;
      Color32 m_StartColor;
      internal bool m_HasPosition, m_HasStartColor;

      public Vector3 position { get { return m_Position; } set { m_Position = value; m_HasPosition = true; } }
      public Color32 startColor { get { return m_StartColor; } set { m_StartColor = value; m_HasStartColor = true; } }
    }

    /// <summary>A constant (the stand-in has no curves or random ranges).</summary>
    public struct MinMaxCurve
    {
      public MinMaxCurve(float constant) { this.constant = constant; }
      public float constant { get; set; }
      public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
    }

    /// <summary>
    /// Holds one colour only; Unity's MinMaxGradient can also hold a gradient, two colours or two
    /// gradients.
    /// </summary>
    public struct MinMaxGradient
    {
      public MinMaxGradient(Color color) { this.color = color; }
      public Color color { get; set; }
      public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
    }
  }
}
