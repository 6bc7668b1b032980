using UnityEngine;

namespace PocketPonies.Overworld.Utilities
{
    /// <summary>
    /// OverworldUtilities.GetRendererBounds (the same code) for the store's pack layout, until
    /// OverworldUtilities.cs, which needs the overworld's entity types, is brought into the build; then
    /// this file goes.
    /// </summary>
    public static class OverworldUtilities
    {
        public static Bounds GetRendererBounds(this GameObject self)
        {
            Renderer[] renderers = self.GetComponentsInChildren<Renderer>();

            // Bounds start empty at the origin; they are replaced by the first enabled
            // non-particle renderer so the origin is not folded into the result.
            Bounds bounds = new Bounds();

            int i = 0;
            foreach (Renderer renderer in renderers)
            {
                if (renderer is ParticleSystemRenderer || renderer.enabled == false)
                {
                    ++i;
                    continue;
                }

                bounds = renderer.bounds;
                break;
            }

            for (; i < renderers.Length; ++i)
            {
                if (renderers[i] is ParticleSystemRenderer || renderers[i].enabled == false)
                {
                    continue;
                }

                bounds.Encapsulate(renderers[i].bounds);
            }

            return bounds;
        }
    }
}
