using UnityEngine;

namespace PocketPonies.Challenge.VFX
{
    /// <summary>
    /// Shakes the camera it is on in its plane: each shake lasts its duration at its magnitude, fading out;
    /// Reset puts the camera back.
    /// </summary>
    public class CameraShake2D : MonoBehaviour
    {
        private static readonly CameraShakeWrapper DEFAULT_SHAKE = new CameraShakeWrapper();

        private Vector3 m_RestPosition;
        private CameraShakeWrapper m_Shake;
        private float m_TimeLeft;

        /// <summary>
        /// Starts a shake (the default one for null), from where the camera rests.
        /// </summary>
        public void StartShake(CameraShakeWrapper shake)
        {
            if (m_TimeLeft <= 0.0f)
            {
                m_RestPosition = transform.localPosition;
            }
            m_Shake = shake ?? DEFAULT_SHAKE;
            m_TimeLeft = m_Shake.Duration;
        }

        public void Reset()
        {
            if (m_TimeLeft > 0.0f)
            {
                m_TimeLeft = 0.0f;
                transform.localPosition = m_RestPosition;
            }
        }

        private void Update()
        {
            if (m_TimeLeft <= 0.0f)
            {
                return;
            }

            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0.0f)
            {
                transform.localPosition = m_RestPosition;
                return;
            }

            float strength = m_Shake.Magnitude * m_TimeLeft / m_Shake.Duration;
            transform.localPosition = m_RestPosition + (Vector3)(Random.insideUnitCircle * strength);
        }

        /// <summary>
        /// How a shake goes: how long and how far.
        /// </summary>
        [System.Serializable]
        public class CameraShakeWrapper
        {
            public float Duration = 0.3f;
            public float Magnitude = 10.0f;
        }
    }
}
