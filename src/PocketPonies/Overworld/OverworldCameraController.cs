using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The overworld's camera: while it updates, it follows the player along x, kept within the location's
    /// bounds; reset, it goes back to where it started.
    /// </summary>
    public class OverworldCameraController : MonoBehaviour
    {
        [SerializeField]
        private Transform m_Target;

        [SerializeField]
        private float m_MinX;

        [SerializeField]
        private float m_MaxX;

        private Vector3 m_StartPosition;

        public bool ShouldUpdate { get; set; }

        private void Awake()
        {
            m_StartPosition = transform.position;
            ShouldUpdate = true;
        }

        private void LateUpdate()
        {
            if (ShouldUpdate)
            {
                Vector3 position = transform.position;
                position.x = Mathf.Clamp(m_Target.position.x, m_MinX, m_MaxX);
                transform.position = position;
            }
        }

        public void ResetCameraPosition()
        {
            transform.position = m_StartPosition;
        }
    }
}
