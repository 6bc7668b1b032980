using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// Utility for adding colour ramping to sprites and renderers.
    /// </summary>
    public static class ColourRamping
    {
        #region Enums
        /// <summary>
        /// Selects which colour-ramp shader CreateMaterial assigns; any value not handled
        /// explicitly falls back to the REGULAR shader.
        /// </summary>
        public enum eRampingShader
        {
            REGULAR,
            NORMALS,
            BLEND_OP,
            GRADIENT,
            SPRITE_ANIM,
        }

        #endregion

        // Shader names
        private const string COLOUR_RAMP_SHADER_NAME = "Pocket Ponies/Color Ramp Alpha Multi";
        private const string COLOUR_RAMP_SHADER_USING_BLEND_OPERATION = "Pocket Ponies/Color Ramp Alpha Multi OP";
        private const string COLOUR_RAMP_SHADER_USING_GRADIENT = "Pocket Ponies/Color Ramp Alpha Multi Gradient";
        private const string COLOUR_RAMP_SHADER_USING_NORMALS = "Pocket Ponies/Color Ramp Alpha Multi With Normals";

        
        /// <summary>
        /// Material property that receives the ramp texture; every ramp shader used here is
        /// expected to expose it.
        /// </summary>
        public const string RAMP_TEXTURE_PROPERTY = "_RampTex";

        /// <summary>
        /// The tag that seperate sprites that are using ColourRamping from this Utility
        /// </summary>
        public const string COLOUR_RAMP_TAG = "Element";

        #region Static Functions

        /// <summary>
        /// Returns null when original is null; otherwise returns a new material copied from
        /// original, so the caller owns it and should destroy it when done.
        /// </summary>
        public static Material CreateMaterial(Material original, Texture colourRamp = null,
            eRampingShader shader = eRampingShader.REGULAR)
        {
            Material newMaterial = null;

            if (original != null)
            {
                // create new material instead of modifying the shared one.
                newMaterial = new Material(original);

                // Shader.Find returns null if the named shader is not included in the build, so
                // each of these names must stay in the project's shader list.
                switch (shader)
                {
                    case eRampingShader.BLEND_OP:
                        newMaterial.shader = Shader.Find(COLOUR_RAMP_SHADER_USING_BLEND_OPERATION);
                        break;
                    case eRampingShader.GRADIENT:
                        newMaterial.shader = Shader.Find(COLOUR_RAMP_SHADER_USING_GRADIENT);
                        break;
                    case eRampingShader.NORMALS:
                        newMaterial.shader = Shader.Find(COLOUR_RAMP_SHADER_USING_NORMALS);
                        break;
                    default:
                        newMaterial.shader = Shader.Find(COLOUR_RAMP_SHADER_NAME);
                        break;
                }

                // With no ramp given, the copy keeps whatever _RampTex value original already had.
                if (colourRamp != null)
                {
                    newMaterial.SetTexture(RAMP_TEXTURE_PROPERTY, colourRamp);
                }
            }

            return newMaterial;
        }

        

        /// <summary>
        /// Sets the elemental colour of a list of sprites. Color will only be
        /// applied if the sprite has the COLOUR_RAMP_TAG
        /// </summary>
        /// <param name="sprites">The sprites to set the element colour</param>
        /// <param name="elementId">The related element</param>
        public static void SetSpriteElementColour(List<AlriLix> sprites, eElementId elementId)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                SetSpriteElementColour(sprites[i], elementId);
            }
        }

        /// <summary>
        /// Sets the elemental colour of a sprite. Color will only be
        /// applied if the sprite has the COLOUR_RAMP_TAG
        /// </summary>
        /// <param name="sprite"> sprite to set the material color</param>
        public static void SetSpriteElementColour(this AlriLix sprite, eElementId elementId)
        {
            // Untagged sprites still get the single-argument call rather than being skipped, so
            // both branches always touch the sprite.
            if (sprite.CompareTag(COLOUR_RAMP_TAG))
            {
                eElementId.SetMultiRampColor(elementId, sprite);
            }
            else
            {
                eElementId.SetMultiRampColor(sprite);
            }
        }
        #endregion
    }
}
