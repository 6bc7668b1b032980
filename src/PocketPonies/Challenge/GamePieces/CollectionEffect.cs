using System;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// What a piece shows when what it holds is collected: it plays for its duration (m_Time runs from 0
    /// to 1), then the caller is told.
    /// </summary>
    public class CollectionEffect : MonoBehaviour
    {
        [SerializeField]
        protected float m_Duration = 1.0f;

        protected float m_Time;
        private bool m_IsCollecting;
        private Action m_OnCollected;

        /// <summary>
        /// Readies the effect to play again.
        /// </summary>
        public virtual void Initialize()
        {
            m_IsCollecting = false;
            m_Time = 0.0f;
        }

        public virtual void Initialize<T>(Pickup<T> pickup) where T : PickupData
        {
            Initialize();
        }

        public virtual void Collect(Action oncollected)
        {
            m_OnCollected = oncollected;
            m_Time = 0.0f;
            m_IsCollecting = true;
        }

        protected virtual void OnUpdate()
        {
        }

        private void Update()
        {
            if (!m_IsCollecting)
            {
                return;
            }

            m_Time = m_Duration > 0.0f ? Mathf.Clamp01(m_Time + Time.deltaTime / m_Duration) : 1.0f;
            OnUpdate();

            if (m_Time >= 1.0f)
            {
                m_IsCollecting = false;
                if (m_OnCollected != null)
                {
                    m_OnCollected();
                }
            }
        }
    }
}
