using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// Gives sprites one shared colour-ramped material instance, named by its id, so they draw
    /// together; the caller cleans the instance when done.
    /// </summary>
    public static class Batching
    {
        /// <summary>
        /// Makes one ramped instance of the first sprite's material and gives it to every sprite.
        /// </summary>
        public static void SetMaterialInstance(string materialId, Texture colourRamp, IList<AlriLix> sprites)
        {
            Material instance = ColourRamping.CreateMaterial(sprites[0].MeshRenderer.sharedMaterial, colourRamp);
            instance.name = materialId;

            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].MeshRenderer.sharedMaterial = instance;
            }
        }

        /// <summary>
        /// Gives the renderer a ramped instance of its material under that id, unless it has one already.
        /// </summary>
        public static void SetMaterialInstance(Renderer renderer, string materialId, Texture colourRamp)
        {
            if (renderer.sharedMaterial.name != materialId)
            {
                Material instance = ColourRamping.CreateMaterial(renderer.sharedMaterial, colourRamp);
                instance.name = materialId;
                renderer.sharedMaterial = instance;
            }
        }

        /// <summary>
        /// Destroys the renderer's material when it is an instance made under that id (or the
        /// renderer's own copy of one).
        /// </summary>
        public static void CleanMaterialInstances(Renderer renderer, string materialId)
        {
            Material material = renderer.sharedMaterial;
            if (material != null && material.name.StartsWith(materialId))
            {
                Object.Destroy(material);
            }
        }
    }
}
