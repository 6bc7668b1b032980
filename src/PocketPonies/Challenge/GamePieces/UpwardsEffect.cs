using System;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A collection effect that rises its distance over its duration, fading from m_FadeTime (a share of
    /// the duration) on; it is back in place when readied again.
    /// </summary>
    public class UpwardsEffect : CollectionEffect
    {
        [Header("Upwards")]
        [SerializeField]
        protected float m_Distance = 50.0f;
        [SerializeField]
        protected float m_FadeTime = 0.5f;

        private Vector3 m_StartPosition;
        private bool m_HasMoved;

        public override void Initialize()
        {
            base.Initialize();
            if (m_HasMoved)
            {
                transform.localPosition = m_StartPosition;
                m_HasMoved = false;
            }
        }

        public override void Collect(Action oncollected)
        {
            base.Collect(oncollected);
            if (!m_HasMoved)
            {
                m_StartPosition = transform.localPosition;
                m_HasMoved = true;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            transform.localPosition = m_StartPosition + Vector3.up * m_Distance * m_Time;
        }
    }
}
