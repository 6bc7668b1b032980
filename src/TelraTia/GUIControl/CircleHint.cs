using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.GUIControl
{
    /// <summary>
    /// A circle closing in from the whole screen around a position: when it reaches its radius
    /// onFirstCircleClosed runs; it holds for the delay (until stopped when the delay is 0), may
    /// close on a second position, then opens out and runs its done action. A forced stop opens it
    /// out too, so the done action still runs.
    /// </summary>
    public class CircleHint : Hint
    {
        #region Constants
        private const float OPEN_RADIUS = 2000.0f;
        #endregion

        #region Fields
        private Vector3 m_Origin;
        private float m_TargetRadius;
        private Vector3 m_SecondOrigin;
        private float m_SecondRadius;
        private float m_SecondDelay;
        private float m_TransitionTime = 1.0f;
        private Action m_OnFirstCircleClosed;
        private float m_Radius = OPEN_RADIUS;
        #endregion

        #region Properties
        public float Radius
        {
            get { return m_Radius; }
        }
        #endregion

        #region Public Methods
        public void InitHint(string ID, Vector3 originPosition, float targetRadius, float delayTime, Vector3 secondOriginPos, float secondTargetRad, float secondDelayTime, Action onHintDone, float transitionTime, string layer, Action onFirstCircleClosed)
        {
            InitHint(ID, originPosition, targetRadius, delayTime, onHintDone, layer, onFirstCircleClosed);
            m_SecondOrigin = secondOriginPos;
            m_SecondRadius = secondTargetRad;
            m_SecondDelay = secondDelayTime;
            m_TransitionTime = transitionTime;
        }

        public void InitHint(string ID, Vector3 originPosition, float targetRadius, float delayTime, Action onHintDone, string layer, Action onFirstCircleClosed)
        {
            Init(ID, originPosition, 1, delayTime, onHintDone, layer);
            m_Origin = originPosition;
            m_TargetRadius = targetRadius;
            m_OnFirstCircleClosed = onFirstCircleClosed;
            m_SecondRadius = 0.0f;
            m_TransitionTime = 1.0f;
            m_Radius = OPEN_RADIUS;
        }

        /// <summary>
        /// Moves the playing circle on to a second position; onSecondCircleClosed runs when it has
        /// opened out again.
        /// </summary>
        public void Init2ndHint(string ID, Vector3 secondPosition, float secondRadius, float delayTime, Action onSecondCircleClosed, string layer)
        {
            float radius = m_Radius;
            InitHint(ID, secondPosition, secondRadius, delayTime, onSecondCircleClosed, layer, null);
            m_Radius = radius;
        }

        public override void ForceStopHint()
        {
            if (IsPlayingHint)
            {
                StopAllCoroutines();
                StartCoroutine(OpenOut());
            }
        }
        #endregion

        #region Private Methods
        protected override IEnumerator PlayOnce()
        {
            yield return CloseIn(m_Origin, m_TargetRadius);
            if (null != m_OnFirstCircleClosed)
            {
                m_OnFirstCircleClosed();
            }
            // A delay of 0 holds the circle until the hint is stopped.
            yield return m_Delay > 0.0f ? (object)new WaitForSeconds(m_Delay) : new WaitUntil(() => false);
            if (m_SecondRadius > 0.0f)
            {
                yield return CloseIn(m_SecondOrigin, m_SecondRadius);
                yield return new WaitForSeconds(m_SecondDelay);
            }
            yield return CloseIn(transform.position, OPEN_RADIUS);
        }

        private IEnumerator CloseIn(Vector3 position, float radius)
        {
            transform.position = position;
            float startRadius = m_Radius;
            return Animate(m_TransitionTime, ratio => m_Radius = Mathf.Lerp(startRadius, radius, ratio));
        }

        private IEnumerator OpenOut()
        {
            yield return CloseIn(transform.position, OPEN_RADIUS);
            EndHint();
        }
        #endregion
    }
}
