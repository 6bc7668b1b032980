// Stand-in for UnityEngine.ParticleSystem (Unity engine), written from the game's calls: a simple simulation, no
// pictures. Unity's defaults (plays on awake, loops, 5 s, 10 particles a second, lifetime 5, speed 5, at most 1000).
// Each frame (ComponentTicker, after Update) unless paused: particles age by deltaTime, move by velocity and die at
// the end of their lifetime; then, while playing and emitting, the rate and the bursts due emit new particles at the
// system's position (World space) or origin (Local space), moving along its forward axis at the start speed. A system
// that does not loop stops emitting after its duration; it stops playing once its last particle has died.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  [RequireComponent(typeof(ParticleSystemRenderer))]
  public sealed partial class ParticleSystem : Component, ComponentTicker.ITicked
  {
    // Settings, copied by Instantiate.
    int m_MaxParticles = 1000;
    float m_Duration = 5f;
    bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true;
    MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_RateOverTime = 10f;
    MinMaxGradient m_StartColor = Color.white;
    ParticleSystemSimulationSpace m_SimulationSpace = ParticleSystemSimulationSpace.Local;
    Burst[] m_Bursts = new Burst[0];
    Vector3 m_ShapeScale = Vector3.one;

    /// <summary>The running simulation; readonly so a copy made by Instantiate starts afresh.</summary>
    readonly Playback m_Run = new Playback();

    class Playback
    {
      public readonly List<Particle> m_Particles = new List<Particle>();
      public readonly System.Random m_Random = new System.Random();
      public bool m_Awoken, m_Playing, m_Emitting, m_Paused;
      public float m_Time, m_RateCarry;
      public uint m_NextSeed;
      public Playback() { m_NextSeed = (uint)m_Random.Next(); }
    }

    public ParticleSystem() { ComponentTicker.Add(this); }

    public MainModule main { get { return new MainModule(this); } }
    public EmissionModule emission { get { return new EmissionModule(this); } }
    public ShapeModule shape { get { return new ShapeModule(this); } }

    public bool isPlaying { get { return m_Run.m_Playing && !m_Run.m_Paused; } }
    public bool isPaused { get { return m_Run.m_Paused; } }
    public bool isStopped { get { return !m_Run.m_Playing && !m_Run.m_Paused; } }
    public bool isEmitting { get { return m_Run.m_Playing && m_Run.m_Emitting && !m_Run.m_Paused; } }
    public int particleCount { get { return m_Run.m_Particles.Count; } }

    IEnumerable<ParticleSystem> Family(bool withChildren)
    {
      return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
    }

    #region Control
    /// <summary>Resumes a paused system; starts a stopped (or no longer emitting) one from time 0.</summary>
    public void Play(bool withChildren = true)
    {
      foreach (ParticleSystem ps in Family(withChildren))
      {
        Playback run = ps.m_Run;
        bool resumed = run.m_Paused && run.m_Playing;
        run.m_Awoken = true;
        run.m_Paused = false;
        if (resumed && run.m_Emitting) continue;
        if (!run.m_Playing || !run.m_Emitting) { run.m_Time = 0f; run.m_RateCarry = 0f; }
        run.m_Playing = run.m_Emitting = true;
      }
    }
    public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
    {
      foreach (ParticleSystem ps in Family(withChildren))
      {
        Playback run = ps.m_Run;
        run.m_Awoken = true;
        run.m_Emitting = false;
        run.m_Paused = false;
        if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) run.m_Particles.Clear();
        if (run.m_Particles.Count == 0) run.m_Playing = false;
      }
    }
    public void Pause(bool withChildren = true) { foreach (ParticleSystem ps in Family(withChildren)) ps.m_Run.m_Awoken = ps.m_Run.m_Paused = true; }
    public void Clear(bool withChildren = true) { foreach (ParticleSystem ps in Family(withChildren)) ps.m_Run.m_Particles.Clear(); }
    #endregion

    #region Particles
    public void Emit(int count) { Emit(new EmitParams(), count); }
    public void Emit(EmitParams emitParams, int count)
    {
      for (int i = 0; i < count && m_Run.m_Particles.Count < m_MaxParticles; i++)
      {
        bool world = m_SimulationSpace != ParticleSystemSimulationSpace.Local;
        Vector3 forward = world ? transform.rotation * new Vector3(0f, 0f, 1f) : new Vector3(0f, 0f, 1f);
        float lifetime = m_StartLifetime.constant;
        m_Run.m_Particles.Add(new Particle
        {
          position = emitParams.m_HasPosition ? emitParams.position : world ? transform.position : Vector3.zero,
          velocity = forward * m_StartSpeed.constant,
          startLifetime = lifetime,
          remainingLifetime = lifetime,
          startSize = m_StartSize.constant,
          startColor = emitParams.m_HasStartColor ? emitParams.startColor : (Color32)m_StartColor.color,
          randomSeed = m_Run.m_NextSeed++,
        });
      }
    }

    /// <summary>Copies the live particles into the array (as many as fit); returns how many were copied.</summary>
    public int GetParticles(Particle[] particles)
    {
      int n = Math.Min(particles.Length, m_Run.m_Particles.Count);
      m_Run.m_Particles.CopyTo(0, particles, 0, n);
      return n;
    }
    /// <summary>The first size particles of the array become the live particles.</summary>
    public void SetParticles(Particle[] particles, int size)
    {
      m_Run.m_Particles.Clear();
      m_Run.m_Particles.AddRange(particles.Take(Math.Min(size, Math.Min(particles.Length, m_MaxParticles))));
    }
    #endregion

    #region Simulation
    void ComponentTicker.ITicked.Tick()
    {
      Playback run = m_Run;
      if (!run.m_Awoken)
      {
        run.m_Awoken = true;
        if (m_PlayOnAwake) Play(false);
      }
      if (run.m_Paused) return;
      float dt = Time.deltaTime;
      for (int i = run.m_Particles.Count - 1; i >= 0; i--)
      {
        Particle p = run.m_Particles[i];
        p.remainingLifetime -= dt;
        if (p.remainingLifetime <= 0f) { run.m_Particles.RemoveAt(i); continue; }
        p.position += p.velocity * dt;
        p.rotation += p.angularVelocity * dt;
        run.m_Particles[i] = p;
      }
      if (run.m_Playing && run.m_Emitting) EmitDue(dt);
      if (run.m_Playing && !run.m_Emitting && run.m_Particles.Count == 0) run.m_Playing = false;
    }

    /// <summary>Emits what the rate and the bursts give between the system's time and its time plus dt.</summary>
    void EmitDue(float dt)
    {
      Playback run = m_Run;
      if (m_EmissionEnabled)
      {
        run.m_RateCarry += Math.Max(0f, m_RateOverTime.constant) * dt;
        int n = (int)run.m_RateCarry;
        run.m_RateCarry -= n;
        Emit(n);
      }
      float from = run.m_Time, to = from + dt;
      if (m_Duration > 0f && to >= m_Duration)
      {
        EmitBursts(from, m_Duration);
        if (m_Loop) { to -= m_Duration; EmitBursts(0f, Math.Min(to, m_Duration)); }
        else { to = m_Duration; run.m_Emitting = false; }
      }
      else EmitBursts(from, to);
      run.m_Time = to;
    }

    /// <summary>Each burst cycle due at a time in [from, to) emits between its min and max count.</summary>
    void EmitBursts(float from, float to)
    {
      if (!m_EmissionEnabled) return;
      foreach (Burst b in m_Bursts)
      {
        int cycles = b.cycleCount <= 0 ? int.MaxValue : b.cycleCount;
        for (int c = 0; c < cycles; c++)
        {
          float at = b.time + c * b.repeatInterval;
          if (at >= to || at >= m_Duration && m_Duration > 0f) break;
          if (at >= from) Emit(m_Run.m_Random.Next(b.minCount, Math.Max(b.minCount, b.maxCount) + 1));
          if (b.repeatInterval <= 0f) break;
        }
      }
    }
    #endregion
  }
}
