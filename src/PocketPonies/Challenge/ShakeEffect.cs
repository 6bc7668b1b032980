using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// Shakes a game piece while it attacks: its object jitters about its place until switched off.
    /// </summary>
    public class ShakeEffect : EffectBase
    {
        [SerializeField]
        private float m_Magnitude = 5.0f;

        private Vector3 m_RestPosition;

        private void OnEnable()
        {
            m_RestPosition = transform.localPosition;
        }

        private void Update()
        {
            transform.localPosition = m_RestPosition + (Vector3)(Random.insideUnitCircle * m_Magnitude);
        }

        private void OnDisable()
        {
            transform.localPosition = m_RestPosition;
        }
    }
}
