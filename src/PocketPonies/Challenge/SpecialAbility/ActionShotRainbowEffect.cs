using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// The rainbow look of a rainbow pony's action shot.
    /// </summary>
    public static class ActionShotRainbowEffect
    {
        /// <summary>
        /// Gives the renderer the rainbow material, made from the template on first use and shared after.
        /// </summary>
        public static void SetMaterial(Renderer renderer, Material template, ref Material material)
        {
            if (material == null)
            {
                material = new Material(template);
            }
            renderer.sharedMaterial = material;
        }
    }
}
