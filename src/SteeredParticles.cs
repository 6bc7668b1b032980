/*
 * Pulls the particles of the attached ParticleSystem onto a target point and reports their
 * arrival. Initialize stores the target, callbacks and parameters, and lets Update run. Each Emit
 * resets per-emission state and releases particles, either at once or as a repeating burst. After
 * a particle has used 35% of its lifetime, Update moves it toward the target by a step that grows
 * every frame. Callbacks are raised when the first particle nears the end of its life, whenever a
 * particle disappears, and when none remain.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SteeredParticles : MonoBehaviour
{
    private const float ABSORB_DURATION = 0.1f;
    private const float ABSORB_RATIO = 0.65f;
    private const float MAX_ABSORB_SPEED = 100;
    private const float START_SPEED = 10;

    private const float ACCELERATION = 40;

    private const float RESET_ROTATION_SPEED = 18f;

    private const float STACKED_BURST_REPEAT_INTERVAL = 0.15f;

    public delegate void OnEventComplete(params object[] parameters);

    [SerializeField]
    private bool m_IsPausable = true;

    private Vector3 m_Target = Vector3.zero;

    private ParticleSystem m_ParticleSystem;
    private ParticleSystem.Particle[] m_Particles;

    private bool m_IsDoneStearing;
    private bool m_IsDoneAbsorbing;
    private bool m_HasStartedEmission;

    /// <summary>
    /// Passed unchanged to every callback.
    /// </summary>
    private object[] m_Parameters;
    private OnEventComplete m_OnFirstParticleTargetReached;
    private OnEventComplete m_OnSingleParticleAbsorbed;
    private OnEventComplete m_OnAllParticlesAbsorbed;
    private bool m_DeactivateOnComplete;

    /// <summary>
    /// Distance a particle may move per frame; Emit resets it to START_SPEED and it then rises by
    /// ACCELERATION each second.
    /// </summary>
    private float m_MoveToTargetSpeed;

    private float m_SteerDelayRatio;

    /// <summary>
    /// Random seeds identify particles from frame to frame, so a seed present last frame but
    /// missing now means that particle is gone.
    /// </summary>
    private List<uint> m_CurrentParticleSeeds = new List<uint>();
    private List<uint> m_PreviousParticleSeeds = new List<uint>();
    
    private Vector2[] m_InitialParticleVelocities;
    private float[] m_ParticleLerpRatio;

    private Vector3 m_UpdateVelocity = Vector3.zero;
    private Vector3 m_UpdatePosition = Vector3.zero;

    private bool m_IsInitialized;
    private bool m_IsPlayingEffect;
    public bool IsPlayingEffect { get { return m_IsPlayingEffect; } }

    private void Awake()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
        m_Particles = new ParticleSystem.Particle[m_ParticleSystem.main.maxParticles];
    }

    private void Update()
    {
        //Pause the particle system while the game is paused, the effect is done or not yet initialized
        if (PauseManager.Instance.IsPaused && m_IsPausable || ((m_IsDoneStearing && m_IsDoneAbsorbing) || !m_IsInitialized))
        {
            if(!m_ParticleSystem.isPaused)
                m_ParticleSystem.Pause();
            
            return;
        }

        if (m_ParticleSystem.isPaused)
            m_ParticleSystem.Play();

        int count = m_ParticleSystem.GetParticles(m_Particles);
        // Until the first particle appears, a count of zero means emission has not begun and must
        // not be taken as every particle being absorbed.
        if (!m_HasStartedEmission)
        {
            if (count <= 0)
            {
                return;
            }
            m_HasStartedEmission = true;
        }

        if (m_OnSingleParticleAbsorbed != null)
        {
            m_CurrentParticleSeeds.Clear();
            for (int i = 0; i < count; i++)
            {
                m_CurrentParticleSeeds.Add(m_Particles[i].randomSeed);
            }
            for (int i = 0; i < m_PreviousParticleSeeds.Count; i++)
            {
                if (!m_CurrentParticleSeeds.Contains(m_PreviousParticleSeeds[i]))
                {
                    // Fires once per vanished particle, so two particles dying in the same frame
                    // give two calls.
                    m_OnSingleParticleAbsorbed(m_Parameters);
                }
            }
            m_PreviousParticleSeeds.Clear();
            m_PreviousParticleSeeds.AddRange(m_CurrentParticleSeeds);
        }

        // The emission counts as finished when no particles remain; the flag makes this block run
        // once per Emit.
        if (!m_IsDoneAbsorbing && count == 0)
        {
            m_IsPlayingEffect = false;
            m_IsDoneAbsorbing = true;
            if (m_OnAllParticlesAbsorbed != null)
            {
                m_OnAllParticlesAbsorbed(m_Parameters);
            }

            if (m_DeactivateOnComplete)
            {
                gameObject.SetActive(false);
            }
            return;
        }

        for (int i = 0; i < count; i++)
        {
            // Indexes the per-particle arrays, which Emit sizes to the particle buffer's capacity.
            if (m_Particles[i].remainingLifetime < m_Particles[i].startLifetime * m_SteerDelayRatio)
            {
                // A zero entry marks a particle whose steering has not started. Its velocity is
                // captured once, dropping z in the Vector2, and its spin stops.
                if(m_InitialParticleVelocities[i] == default(Vector2))
                {
                    m_InitialParticleVelocities[i] = m_Particles[i].velocity;
                    m_Particles[i].angularVelocity = 0;
                }
                
                m_ParticleLerpRatio[i] += Time.deltaTime;
                
                // The accumulated time runs through InterpolationAnimation's quad ease and the
                // eased value is stored back, so the next frame adds deltaTime to it.
                m_ParticleLerpRatio[i] = InterpolationAnimation.GetInterpolationRatio(0, 1, m_ParticleLerpRatio[i], InterpolationAnimation.EaseInOutType.Quad);
                
                m_UpdateVelocity = Vector3.Lerp(m_InitialParticleVelocities[i], Vector3.one * MAX_ABSORB_SPEED, m_ParticleLerpRatio[i]);
                
                // Position is set directly by MoveTowards, so the particle closes in by at most
                // m_MoveToTargetSpeed units this frame and never passes the target.
                m_UpdatePosition = Vector3.MoveTowards(m_Particles[i].position, m_Target, m_MoveToTargetSpeed);
                m_UpdatePosition.z = m_Target.z;
                // Rotation turns back toward zero by up to 18 degrees per frame.
                m_Particles[i].rotation = Mathf.MoveTowardsAngle(m_Particles[i].rotation, 0, RESET_ROTATION_SPEED);
                m_Particles[i].position = m_UpdatePosition;
                m_Particles[i].velocity = m_UpdateVelocity;
                // The first steered particle with under 0.1 s of life left marks steering done and
                // fires the reached-target callback; the flag limits this to one call per
                // emission.
                if (m_Particles[i].remainingLifetime < ABSORB_DURATION && !m_IsDoneStearing)
                {
                    m_IsDoneStearing = true;
                    if(m_OnFirstParticleTargetReached != null)
                    {
                        m_OnFirstParticleTargetReached(m_Parameters);
                    }
                }
            }
        }
        m_ParticleSystem.SetParticles(m_Particles, count);

        // Example: at 60 frames per second the step starts at 10 and grows by about 0.67 units
        // each frame.
        m_MoveToTargetSpeed += Time.deltaTime * ACCELERATION;
    }

    private void OnDestroy()
    {
        Reset();
    }

    public void Initialize(Vector3 target, bool deactivateOnComplete = false, 
        OnEventComplete onFirstParticleReachedTarget = null, OnEventComplete onSingleParticleAbsorbed = null, OnEventComplete onAbsorbComplete = null, params object[] parameters)
    {
        m_Target = target;
        m_DeactivateOnComplete = deactivateOnComplete;
        m_OnFirstParticleTargetReached = onFirstParticleReachedTarget;
        m_OnSingleParticleAbsorbed = onSingleParticleAbsorbed;
        m_OnAllParticlesAbsorbed = onAbsorbComplete;
        m_Parameters = parameters;
        m_IsInitialized = true;
    }

    public void SetTarget(Vector3 target)
    {
        m_Target = target;
    }

    /// <summary>
    /// Resets the steering state for a new emission; the per-particle arrays are resized to
    /// the particle buffer's capacity.
    /// </summary>
    public void Emit(Vector3 emissionPosition, int emissionCount = 1, bool useCycles = false)
    {
        m_SteerDelayRatio = Mathf.Clamp01(ABSORB_RATIO);

        // Fresh arrays clear the per-particle captured velocities and ease ratios left from the
        // previous emission.
        m_ParticleLerpRatio = new float[Mathf.Max(emissionCount, m_Particles.Length)];
        m_InitialParticleVelocities = new Vector2[Mathf.Max(emissionCount, m_Particles.Length)];
        m_ParticleSystem.transform.position = emissionPosition;
        if(useCycles)
        {
            m_ParticleSystem.Stop();
            // With cycles, the burst emits one particle at time 0 and repeats emissionCount times
            // every 0.15 s, so 3 gives particles at 0, 0.15 and 0.30 s. The system is stopped
            // first so the new burst starts over.
            m_ParticleSystem.emission.SetBurst(0, new ParticleSystem.Burst(0, (short)1, (short)1, emissionCount, STACKED_BURST_REPEAT_INTERVAL));
            m_ParticleSystem.Play();
        }
        else
        {
            m_ParticleSystem.Emit(emissionCount);
        }
        m_IsDoneStearing = false;
        m_IsDoneAbsorbing = false;
        m_HasStartedEmission = false;
        // An object that deactivated itself on completion is switched back on for the new
        // emission.
        if (m_DeactivateOnComplete)
        {
            gameObject.SetActive(true);
        }
        m_MoveToTargetSpeed = START_SPEED;

        m_IsPlayingEffect = true;
    }

    /// <summary>
    /// Drops the callbacks, their parameters and the seed history; the target and initialized state
    /// remain.
    /// </summary>
    public void Reset()
    {
        m_OnSingleParticleAbsorbed = null;
        m_OnFirstParticleTargetReached = null;
        m_OnAllParticlesAbsorbed = null;
        m_Parameters = null;
        if (m_CurrentParticleSeeds != null)
        {
            m_CurrentParticleSeeds.Clear();
        }
        if (m_PreviousParticleSeeds != null)
        {
            m_PreviousParticleSeeds.Clear();
        }
    }
}
