/*
 * Base animation for spending currency. A purchase object bursts into particles that fly to a
 * steer target, which bounces and then settles before a stored callback fires. InitSquence must
 * run first: it places the steer target, stores the completion callback and optionally swaps the
 * purchase object. StartSequence then fades the purchase object out and scales it up over
 * EXPLODE_TIME while every SteeredParticles emitter fires from it toward the target. The first hit
 * starts a QuadOut scale-up. After all emitters report absorption, the target scales back to one
 * along m_SteerTargetBounceCurve, and then the callback runs. Both target phases share
 * m_SequenceTimer, so starting one replaces the other's callbacks and ease type.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using static InterpolateValue;

/// <summary>
/// Base class for coroutine animations used when spending/purchasing currency.
/// </summary>
public class PurchaseSequence : MonoBehaviour
{
    /// <summary>
    /// Subtracted from the overlay depth, so an overlay at z -60 puts the steer target at z -65.
    /// </summary>
    protected const float DEPTH_OFFSET = -5f;
    /// <summary>
    /// The bounce grows the target to 1.25 times its current x and y scale, for example 2 becomes
    /// 2.5.
    /// </summary>
    protected const float STEER_TARGET_SCALE_RATIO = 1.25f;
    protected const float STEER_TARGET_SCALE_TIME = 0.5f;
    protected const float PURCHASE_OBJECT_SCALE_RATIO = 1.5f;
    protected const float EXPLODE_TIME = 0.2f;

    [SerializeField]
    [Header("Particles")]
    protected List<SteeredParticles> m_SteeredParticles;

    [Header("Curve")]
    [SerializeField]
    protected AnimationCurve m_SteerTargetBounceCurve;

    [SerializeField]
    protected Transform m_SteerTargetTransform;

    protected Vector3 m_SteerTargetEndScale;
    protected Vector3 m_SteerTargetInitialScale;
    protected StoppableCoroutine m_FadeCoroutine;
    protected Action m_OnSequenceComplete;

    [SerializeField]
    [Header("Purchase Object")]
    protected GameObject m_PurchaseObject;

    protected Vector3 m_PurchaseObjectMaxScale;
    protected Vector3 m_PurchaseObjectMinScale;

    [SerializeField]
    protected int m_ParticlesToEmit = 50;

    /// <summary>
    /// Timers start with zero duration and stay idle until Start is called with a real time.
    /// </summary>
    protected Timer m_SequenceTimer = new Timer(0f, false);
    protected Timer m_PurchaseObjectTimer = new Timer(0f, false);

    protected EaseType m_CurrentEaseType;
    /// <summary>
    /// Set by the first particle hit; later hits return early without changing anything.
    /// </summary>
    protected bool m_FirstParticleHit;

    /// <summary>
    /// Update timers.
    /// </summary>
    protected virtual void Update()
    {
        if (m_SequenceTimer != null)
        {
            m_SequenceTimer.Update();
        }
    }

    /// <summary>
    /// Setup some initial position and fields.
    /// </summary>
    public virtual void InitSquence(Transform target, float overlayDepth, Action onDone = null, GameObject purchaseObject = null)
    {
        Vector3 newSteerPosition = target.position;
        // Only depth is replaced; x and y follow the target transform.
        newSteerPosition.z = overlayDepth + DEPTH_OFFSET;

        m_SteerTargetTransform.position = newSteerPosition;
        // Copies the target's scale so the bounce starts from the size of the object being
        // targeted.
        m_SteerTargetTransform.localScale = target.localScale;
        m_OnSequenceComplete = onDone;

        // A null argument keeps the previously assigned or serialized purchase object.
        if (purchaseObject != null)
        {
            m_PurchaseObject = purchaseObject;
        }
    }

    /// <summary>
    /// Start sequence.
    /// </summary>
    public virtual void StartSequence()
    {
        StartBurst();
    }

    /// <summary>
    /// Do callback.
    /// </summary>
    protected virtual void SequenceComplete()
    {
        if (m_OnSequenceComplete != null)
        {
            m_OnSequenceComplete();
        }
    }

    /// <summary>
    /// Start "explosion" portion of the sequence. The object will scale up in size and quickly fade away.
    /// </summary>
    protected virtual void StartBurst()
    {
        if (m_FadeCoroutine != null)
        {
            m_FadeCoroutine.Stop();
        }

        // Collects renderers on the purchase object and its children so the whole hierarchy fades
        // to zero alpha together.
        List<Renderer> purchaseObjRenderers = new List<Renderer>();
        purchaseObjRenderers.AddRange(m_PurchaseObject.GetComponentsInChildren<Renderer>());

        m_FadeCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(purchaseObjRenderers, 0f, EXPLODE_TIME));

        // Captures the scale at burst start: a scale of 2 grows to 3 over the 0.2 second explode
        // time.
        m_PurchaseObjectMinScale = m_PurchaseObject.transform.localScale;
        m_PurchaseObjectMaxScale = m_PurchaseObjectMinScale * PURCHASE_OBJECT_SCALE_RATIO;

        m_PurchaseObjectTimer.m_OnUpdate = UpdatePurchaseObjectScale;
        m_PurchaseObjectTimer.Start(EXPLODE_TIME);

        StartSteerParticles(OnParticleSteerComplete);
    }

    /// <summary>
    /// Assign the steered particles particle target transfrom to the target object.
    /// </summary>
    protected virtual void StartSteerParticles(SteeredParticles.OnEventComplete onAllParticlesAbsorbed = null)
    {
        // Captured by the closure below so the scale-up starts once even if this callback runs for
        // several emitters.
        bool hasStartedScaleUp = false;

        SteeredParticles.OnEventComplete OnFirstWave = new SteeredParticles.OnEventComplete(parameters =>
        {
            OnFirstParticleHitTarget();

            if (hasStartedScaleUp == false)
            {
                hasStartedScaleUp = true;

                m_SteerTargetInitialScale = m_SteerTargetTransform.localScale;
                m_SteerTargetEndScale = m_SteerTargetTransform.localScale * STEER_TARGET_SCALE_RATIO;
                // Depth scale is pinned to 1 rather than multiplied.
                m_SteerTargetEndScale.z = 1f;
                StartSequenceTimer(STEER_TARGET_SCALE_TIME, onUpdate: UpdateTargetScale, easeType: InterpolateValue.EaseType.QuadOut);
            }

        });

        // Counts emitters, not particles: with three emitters, the third absorb callback brings it
        // to zero and fires onAllParticlesAbsorbed. With an empty list, that callback is never
        // invoked.
        int particlesAbsorbedCount = 0;

        SteeredParticles.OnEventComplete OnParticleAbsorbed = new SteeredParticles.OnEventComplete(parameters =>
        {
            particlesAbsorbedCount--;

            if (particlesAbsorbedCount <= 0 && onAllParticlesAbsorbed != null)
            {
                onAllParticlesAbsorbed();
            }
        });

        for (int i = 0; i < m_SteeredParticles.Count; i++)
        {
            particlesAbsorbedCount++;
            // The target position is read once here, so later moves of the steer target do not
            // redirect particles already launched.
            m_SteeredParticles[i].Initialize(m_SteerTargetTransform.position, false, OnFirstWave, onAbsorbComplete: OnParticleAbsorbed);
            m_SteeredParticles[i].Emit(m_PurchaseObject.transform.position, m_ParticlesToEmit, false);
        }
    }

    /// <summary>
    /// Update target scale using current ease type.
    /// </summary>
    protected virtual void UpdateTargetScale()
    {
        // Eases the timer's ratio with the ease type stored by StartSequenceTimer, QuadOut for the
        // bounce.
        float scaleVal = GetValue(m_CurrentEaseType, m_SequenceTimer.Ratio, 1f, 0f);
        m_SteerTargetTransform.localScale = Vector3.Lerp(m_SteerTargetInitialScale, m_SteerTargetEndScale, scaleVal);
    }

    protected virtual void UpdateTargetScaleUsingAnimCurve()
    {
        // Vector3.Lerp clamps its factor to 0..1, so curve values outside that range do not
        // overshoot the end scales.
        Vector3 scale = Vector3.Lerp(m_SteerTargetInitialScale, m_SteerTargetEndScale, m_SteerTargetBounceCurve.Evaluate(m_SequenceTimer.Ratio));
        scale.z = 1f;
        m_SteerTargetTransform.localScale = scale;
    }

    /// <summary>
    /// Wrapper to start a general timer.
    /// </summary>
    protected virtual void StartSequenceTimer(float time, Timer.OnDone onDone = null, Timer.OnUpdate onUpdate = null, EaseType easeType = EaseType.Linear)
    {
        // Overwrites whatever callbacks the previous phase left on the shared timer.
        m_SequenceTimer.m_OnDone = onDone;
        m_SequenceTimer.m_OnUpdate = onUpdate;
        m_CurrentEaseType = easeType;

        m_SequenceTimer.Start(time);
    }

    /// <summary>
    /// Interpolate the purchase objects scale using current ease type.
    /// </summary>
    protected virtual void UpdatePurchaseObjectScale()
    {
        // Always eases with QuadIn, independent of m_CurrentEaseType.
        float scaleVal = GetValue(EaseType.QuadIn, m_PurchaseObjectTimer.Ratio, 1f, 0f);
        m_PurchaseObject.transform.localScale = Vector3.Lerp(m_PurchaseObjectMinScale, m_PurchaseObjectMaxScale, scaleVal);
    }

    /// <summary>
    /// Start scale down of target.
    /// </summary>
    protected virtual void OnParticleSteerComplete(params object[] parameters)
    {
        ScaleDownTarget();
    }

    protected virtual void ScaleDownTarget()
    {
        // Settles to unit scale, not to the scale copied from the target in InitSquence.
        m_SteerTargetEndScale = Vector3.one;
        m_SteerTargetInitialScale = m_SteerTargetTransform.transform.localScale;

        // SequenceComplete invokes the stored callback, which is where the caller's onDone and any
        // cleanup chained onto it run.
        StartSequenceTimer(STEER_TARGET_SCALE_TIME, onDone: SequenceComplete, onUpdate: UpdateTargetScaleUsingAnimCurve);
    }

    protected virtual void OnFirstParticleHitTarget(params object[] parameters)
    {
        if (m_FirstParticleHit == true)
        {
            return;
        }

        m_FirstParticleHit = true;
    }
}
