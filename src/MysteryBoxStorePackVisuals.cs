using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The colour-ramped art of a mystery box pack of the store tab (background, banner, spotlights and
/// multiply layer), tinted for its box kind. The packs of a tab share one ramped copy of each material.
/// </summary>
public class MysteryBoxStorePackVisuals : MonoBehaviour
{
    [SerializeField]
    [TypeSafeEnum(typeof(eMysteryBoxType))]
    private string m_BoxType = (string)eMysteryBoxType.NONE;

    [SerializeField]
    private AlriLix m_Background;

    [SerializeField]
    private AlriLix m_Banner;

    [SerializeField]
    private AlriLix m_Spotlights;

    [SerializeField]
    private AlriLix m_Multiply;

    /// <summary>
    /// Each layer takes the shared copy of its material (made the first time a pack meets the material)
    /// and its box kind's ramp colour.
    /// </summary>
    public void Initialize(ref Dictionary<Material, Material> sharedBackgrounds, ref Dictionary<Material, Material> sharedBanners,
                           ref Dictionary<Material, Material> sharedSpotlights, ref Dictionary<Material, Material> sharedMultiply)
    {
        ShareMaterial(m_Background, sharedBackgrounds);
        ShareMaterial(m_Banner, sharedBanners);
        ShareMaterial(m_Spotlights, sharedSpotlights);
        ShareMaterial(m_Multiply, sharedMultiply);
    }

    private void ShareMaterial(AlriLix sprite, Dictionary<Material, Material> sharedMaterials)
    {
        Material material = sprite.MeshRenderer.sharedMaterial;
        if (!sharedMaterials.ContainsKey(material))
        {
            sharedMaterials.Add(material, new Material(material));
        }

        sprite.MeshRenderer.sharedMaterial = sharedMaterials[material];
        eMysteryBoxType.SetMultiRampColor((eMysteryBoxType)m_BoxType, sprite);
    }
}
