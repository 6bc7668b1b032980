using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The bounce of a pony slot at a swap, with the texture the outgoing pony's picture is kept in.
    /// </summary>
    public class SwapBouncyScale : BouncyScale
    {
        [SerializeField]
        private RenderTexture m_RenderTexture = null;

        public RenderTexture RenderTexture { get { return m_RenderTexture; } }
    }
}
