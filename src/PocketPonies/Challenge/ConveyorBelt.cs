using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A belt of the board: its texture scrolls with the pieces it carries.
    /// </summary>
    public class ConveyorBelt : MonoBehaviour
    {
        [SerializeField]
        private Renderer m_Renderer = null;
        [SerializeField]
        private float m_TextureLength = 100.0f;

        private Vector2 m_Offset = Vector2.zero;

        /// <summary>
        /// Scrolls the belt by that distance (positive: away from the ponies).
        /// </summary>
        public void Move(float distance)
        {
            m_Offset.y = Mathf.Repeat(m_Offset.y + distance / m_TextureLength, 1.0f);
            if (m_Renderer != null)
            {
                m_Renderer.material.SetTextureOffset("_MainTex", m_Offset);
            }
        }
    }
}
