using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

namespace TelraTia.Extensions
{
    /// <summary>
    /// Renderer calls in extension form, handed on to FadeUtilities.
    /// </summary>
    public static class RendererExtensions
    {
        /// <summary>
        /// Sets the alpha of the renderer's own material colour, keeping its rgb. Every caller passes
        /// considerColors false, and FadeUtilities has no other form, so it is not handed on.
        /// </summary>
        public static void SetRendererAlpha(this Renderer renderer, float alpha, bool considerColors)
        {
            FadeUtilities.SetRendererAlpha(renderer, alpha);
        }

        /// <summary>
        /// The same for each renderer of the list.
        /// </summary>
        public static void SetRenderersAlpha(this List<Renderer> renderers, float alpha, bool considerColors)
        {
            FadeUtilities.SetRendererAlpha(renderers, alpha);
        }
    }
}
