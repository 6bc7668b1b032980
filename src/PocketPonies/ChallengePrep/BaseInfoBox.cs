using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// A box of the prep info popup: a title and a description, with its sprites and texts in the
    /// colour of an element.
    /// </summary>
    public abstract class BaseInfoBox : MonoBehaviour
    {
        [SerializeField] protected LocalizedText m_SpecialTitle = null;
        [SerializeField] protected LocalizedText m_SpecialDesc = null;

        [Header("Colour Ramping")]
        [SerializeField] private Texture m_ColourRamp = null;
        [SerializeField] private List<AlriLix> m_RampedSprites = new List<AlriLix>();

        protected abstract eElementId ColourRampElementId { get; }

        /// <summary>
        /// Each sprite gets the colour-ramped copy of its material (made once per material and kept
        /// in sharedMaterials) and the element's colour.
        /// </summary>
        protected void ColourRampSprites(Dictionary<Material, Material> sharedMaterials)
        {
            for (int i = 0; i < m_RampedSprites.Count; i++)
            {
                Renderer renderer = m_RampedSprites[i].MeshRenderer;
                if (renderer.sharedMaterial != null && !sharedMaterials.ContainsValue(renderer.sharedMaterial))
                {
                    if (!sharedMaterials.ContainsKey(renderer.sharedMaterial))
                    {
                        sharedMaterials.Add(renderer.sharedMaterial, ColourRamping.CreateMaterial(renderer.sharedMaterial, m_ColourRamp));
                    }
                    renderer.sharedMaterial = sharedMaterials[renderer.sharedMaterial];
                }
                m_RampedSprites[i].SetSpriteElementColour(ColourRampElementId);
            }
        }

        /// <summary>
        /// The title takes the element's text colour; without one the texts keep theirs.
        /// </summary>
        protected void SetTextColors()
        {
            if (eElementId.TEXT_COLOURS.ContainsKey(ColourRampElementId))
            {
                m_SpecialTitle.SetTextColor(eElementId.TEXT_COLOURS[ColourRampElementId], true);
            }
        }
    }
}
