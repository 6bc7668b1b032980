using TelraTia.Logging;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Animation and callback of the opening of an upsell popup.
/// </summary>
public class UpsellPonyPopupOpening : MonoBehaviour
{
    public abstract class AnimationAction
    {
        /// <summary>
        /// Seconds of timer time after which the action starts; it starts only once TimeSpent is
        /// strictly greater.
        /// </summary>
        public float m_MoveThreashold;

        [HideInInspector]
        public bool m_IsComplete;

        public abstract void Initialize();
    }

    [Serializable]
    public class AnimationMove:AnimationAction
    {
        [Header("Move variables")]
        public float m_MoveTime;
        public Transform m_ObjectToMoveTransform;
        public Transform m_InitialPosition;
        public Transform m_FinalPosition;
        public InterpolateValue.EaseType m_EaseType;

        public override void Initialize()
        {
            m_ObjectToMoveTransform.position = m_InitialPosition.position;
        }
    }

    [Serializable]
    public class AnimationBounce : AnimationAction
    {
        [Header("Bounce variables")]
        public BouncyScale m_BouncyScale;

        public override void Initialize()
        {
            m_BouncyScale.Initialize(true);
        }
    }

    [Serializable]
    public class AnimationFade : AnimationAction
    {
        [Header("Bounce variables")]
        public Renderer m_Renderer;
        [Range(0f, 1f)]
        public float m_StartAlpha;
        [Range(0f, 1f)]
        public float m_EndAlpha;
        public float m_FadeTime;

        public override void Initialize()
        {
            // Reading material instances it per renderer, so the start alpha does not leak to
            // other users of the shared material.
            Color newColor = m_Renderer.material.color;
            newColor.a = m_StartAlpha;
            m_Renderer.material.color = newColor;
        }
    }

    [SerializeField]
    private TimelineAnimationStarter m_Director;

    [SerializeField]
    private List<AnimationMove> m_AnimationMoves = new List<AnimationMove>();

    [SerializeField]
    private List<AnimationBounce> m_AnimationBounces = new List<AnimationBounce>();

    [SerializeField]
    private List<AnimationFade> m_AnimationFades = new List<AnimationFade>();

    /// <summary>
    /// Time the whole animation will take.
    /// </summary>
    [SerializeField]
    private float m_AnimationTime;

    /// <summary>
    /// Timer responsible of triggering events at the right time.
    /// </summary>
    private Timer m_Timer;

    /// <summary>
    /// Action dispatched after the end of the animation.
    /// </summary>
    private Action m_OnDone;

    /// <summary>
    /// Unity callback each frame.
    /// </summary>
    private void Update()
    {
        // Update the timer
        if (m_Timer != null)
        {
            m_Timer.Update();
        }
    }

    /// <summary>
    /// Setups the opening animation before it happens.
    /// </summary>
    public void Initialize()
    {
        // Initialize all the actions
        foreach (AnimationAction action in m_AnimationMoves)
        {
            action.Initialize();
        }

        foreach (AnimationAction action in m_AnimationBounces)
        {
            action.Initialize();
        }

        foreach(AnimationAction action in m_AnimationFades)
        {
            action.Initialize();
        }

        // Prewarm director events.
        if(m_Director != null)
        {
            m_Director.PrewarmEvents(true);
        }

        // Initialize the timer and events to trigger at the right time.
        m_Timer = new Timer(m_AnimationTime, false);
        // A fresh timer is built each call, so StartAnimation must follow Initialize or m_Timer is
        // null.
        m_Timer.m_OnDone += OnTimerDone;
        m_Timer.m_OnUpdate += UpdateAnimationMoves;
        m_Timer.m_OnUpdate += UpdateAnimationBounces;
        m_Timer.m_OnUpdate += UpdateAnimationFades;
    }

    /// <summary>
    /// Starts the popup animation.
    /// </summary>
    public void StartAnimation(Action onDone)
    {
        m_OnDone = onDone;
        m_Timer.Start();

        if (m_Director != null)
        {
            m_Director.Play();
        }
    }

    /// <summary>
    /// Update the animation moves setup.
    /// </summary>
    private void UpdateAnimationMoves()
    {
        float lerpPercentage = 0;
        for (int i = 0; i < m_AnimationMoves.Count; i++)
        {
            // Determines if we are passed the threshold to start moving
            if (!m_AnimationMoves[i].m_IsComplete && m_Timer.TimeSpent > m_AnimationMoves[i].m_MoveThreashold)
            {
                // Computes the percentage of time spent
                lerpPercentage = (m_Timer.TimeSpent - m_AnimationMoves[i].m_MoveThreashold) / m_AnimationMoves[i].m_MoveTime;
                lerpPercentage = InterpolateValue.GetValue(m_AnimationMoves[i].m_EaseType, lerpPercentage, 1, 0);
                // Clamped after easing so overshooting curves still end within the two anchors.
                lerpPercentage = Mathf.Clamp01(lerpPercentage);

                // Lerp the position
                m_AnimationMoves[i].m_ObjectToMoveTransform.position = Vector3.Lerp(m_AnimationMoves[i].m_InitialPosition.position, m_AnimationMoves[i].m_FinalPosition.position, lerpPercentage);

                // If we are passed the end of the move, it is complete
                if (m_Timer.TimeSpent >= m_AnimationMoves[i].m_MoveThreashold + m_AnimationMoves[i].m_MoveTime)
                {
                    m_AnimationMoves[i].m_IsComplete = true;
                }
            }
        }
    }

    /// <summary>
    /// Updates velocity bounce actions
    /// </summary>
    private void UpdateAnimationBounces()
    {
        for (int i = 0; i < m_AnimationBounces.Count; i++)
        {
            // Determines if we are passed the threshold to start moving
            if (!m_AnimationBounces[i].m_IsComplete && m_Timer.TimeSpent > m_AnimationBounces[i].m_MoveThreashold)
            {
                // Starts the bounce
                m_AnimationBounces[i].m_BouncyScale.StartBounce(null);
                m_AnimationBounces[i].m_IsComplete = true;
            }
        }
    }

    /// <summary>
    /// Updates fade in animations.
    /// </summary>
    private void UpdateAnimationFades()
    {
        for (int i = 0; i < m_AnimationFades.Count; i++)
        {
            // Determines if we are passed the threshold to start moving
            if (!m_AnimationFades[i].m_IsComplete && m_Timer.TimeSpent > m_AnimationFades[i].m_MoveThreashold)
            {
                // Start the fadein
                StartCoroutine(FadeUtilities.FadeRenderer(m_AnimationFades[i].m_Renderer, m_AnimationFades[i].m_EndAlpha, m_AnimationFades[i].m_FadeTime, null, 0));
                m_AnimationFades[i].m_IsComplete = true;
            }
        }
    }

    /// <summary>
    /// Calls the on done action when the timer is over.
    /// </summary>
    private void OnTimerDone()
    {
        // If we have the on done, call it.
        if (m_OnDone != null)
        {
            // Runs when the overall m_AnimationTime ends, regardless of whether every move, bounce
            // or fade has finished.
            m_OnDone();
        }
    }
}
