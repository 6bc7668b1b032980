using TelraTia.AgeGates;
using TelraTia.Logging;
using TelraTia.StateManagement;
using TelraTia.UnityIAP.Products;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Timer upsell for High rarity Ponies.
/// </summary>
public class UpsellPonyPopup : MonoBehaviour
{
    /// <summary>
    /// Color ramp property to multiply for our shader
    /// </summary>
    private const string PLAQUE_RAMP_TEX = "_RampTex";

    /// <summary>
    /// rarity text format based on rarity.
    /// </summary>
    private const string RARITY_KEY_FORMAT = "PANEL_{0}";

    /// <summary>
    /// Name text format based on Pony id.
    /// </summary>
    private const string PONY_NAME_KEY_FORMAT = "NAME_{0}";

    /// <summary>
    /// Sprite names swapped onto the crossed-out old price button when the pony costs gems.
    /// </summary>
    private const string GEM_BUTTON = "BuyButtonGem_UP";
    private const string GEM_BUTTON_ICON = "BuyButtonGem_Gem_UP";

    /// <summary>
    /// Shader property names; they must match those exposed by m_DesaturateShader.
    /// </summary>
    private const string DESATURATION_RATIO_PROPERTY = "_DesaturationRatio";
    private const string DESATURATION_RATIO_COLOR_PROPERTY = "_DesaturationColorRatio";
    private const string DESATURATION_COLOR_PROPERTY = "_DesaturationColor";

    /// <summary>
    /// View title.
    /// </summary>
    [Header("Info")]
    [SerializeField]
    private LocalizedText m_Title;

    /// <summary>
    /// Purchase button for the pony.
    /// </summary>
    [SerializeField]
    private PocketPonyPurchaseButton m_PurchaseButton;

    /// <summary>
    /// Pony displayed in the upsell window.
    /// </summary>
    [Header("Pony")]
    [SerializeField]
    private DisplayPony m_Pony;

    /// <summary>
    /// Sprite rendered for the ribbon behind the Pony Name.
    /// </summary>
    [SerializeField]
    private AlriLix m_RarityPlaque;

    /// <summary>
    /// Shadow sprite rendered for the ribbon behind the Pony Name.
    /// </summary>
    [SerializeField]
    private AlriLix m_RarityPlaqueShadow;

    /// <summary>
    /// Text showing the name of the rarity.
    /// </summary>
    [SerializeField]
    private LocalizedText m_RarityText;

    /// <summary>
    /// Shadow text showing the name of the rarity.
    /// </summary>
    [SerializeField]
    private TextMesh m_RarityTextShadow;

    /// <summary>
    /// Rarity color ramp shader.
    /// </summary>
    [SerializeField]
    private Shader m_ColorRampShader;

    /// <summary>
    /// Rarity color ramp combining all of the possible colors of the plaques.
    /// </summary>
    [SerializeField]
    private Texture m_RarityPlaqueColorRamp;

    /// <summary>
    /// Pony Name
    /// </summary>
    [SerializeField]
    private MultiShadowTextOutline m_PonyName;

    /// <summary>
    /// Timed upsell group.
    /// </summary>
    [Header("TimedUpsell")]
    [SerializeField]
    private GameObject m_TimedUpsell;

    /// <summary>
    /// Discount upsell group.
    /// </summary>
    [SerializeField]
    private GameObject m_DiscountUpsell;

    /// <summary>
    /// Anchor point of the pony position during a normal upsell.
    /// </summary>
    [SerializeField]
    private Transform m_PonyAnchor;

    /// <summary>
    /// Anchor point of the pony position during a discount upsell.
    /// </summary>
    [SerializeField]
    private Transform m_PonyTimedUpsellPosition;

    /// <summary>
    /// Anchor point of the buy button position during a normal upsell.
    /// </summary>
    [SerializeField]
    private Transform m_BuyButtonAnchor;

    /// <summary>
    /// Anchor point of the buy button position during a discount upsell.
    /// </summary>
    [SerializeField]
    private Transform m_BuyButtonTimedUpsellPosition;

    /// <summary>
    /// Shows the undiscounted cost, filled from the pony data's Cost.
    /// </summary>
    [SerializeField]
    private BoundedText m_OldPriceText;

    /// <summary>
    /// Button behind the onld price gets desaturated.
    /// </summary>
    [SerializeField]
    private AlriLix m_OldButtonSprite;

    /// <summary>
    /// Icon behind the onld price gets desaturated.
    /// </summary>
    [SerializeField]
    private AlriLix m_OldButtonIconSprite;

    /// <summary>
    /// Desaturation Shader
    /// </summary>
    [SerializeField]
    private Shader m_DesaturateShader;

    /// <summary>
    /// How much should the button behind the old price desaturate.
    /// </summary>
    [Header("Desaturation Properties")]
    [SerializeField]
    private float m_DesaturationRatio;

    /// <summary>
    /// How much should the grays of the button be influenced by a color.
    /// </summary>
    [SerializeField]
    private float m_DesaturationColorRatio;

    /// <summary>
    /// The the color to influence the grays..
    /// </summary>
    [SerializeField]
    private Color m_DesaturationColor;

    /// <summary>
    /// Pony that got featured as much upsell pony.
    /// </summary>
    private PocketPonyData m_PonyData;

    /// <summary>
    /// Shared materials between all the ribbons.
    /// </summary>
    private Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>();

    /// <summary>
    /// Time at the previous frame.
    /// </summary>
    private TimeSpan m_PreviousTime;

    /// <summary>
    /// Unity callback each frame.
    /// </summary>
    private void Update()
    {
        // Check if the time got over for the upsell.
        CheckForEndOfTime();
    }

    /// <summary>
    /// Initialize the popup.
    /// </summary>
    public virtual void Initialize(string localizedKey, bool isDiscountUpsell)
    {
        if (m_Title != null)
        {
            m_Title.SetKey(localizedKey);
        }

        // The pony shown always comes from UpsellUtilities, not from the caller; GetPonyData must
        // return non-null for it.
        int currentPonyId = Singleton<UpsellUtilities>.Instance.CurrentUpsellPony;
        m_PonyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(currentPonyId);

        m_Pony.Initialize(m_PonyData.PonyId, m_SharedMaterials);
        m_Pony.ToggleLockVisual(Singleton<UpsellUtilities>.Instance.DisplayLockedVisual, true);

        // The name colour, shadow and key are set only for elements with a text colour; other
        // elements keep the prefab's name text.
        if(eElementId.TEXT_COLOURS.ContainsKey(m_PonyData.Element))
        {
            m_PonyName.Text.color = eElementId.TEXT_COLOURS[m_PonyData.Element];
            if (eElementId.TEXT_SHADOW_COLORS.ContainsKey(m_PonyData.Element))
            {
                // Only the first shadow component is recoloured, using the first shadow colour of
                // the element.
                m_PonyName.ShadowComponents[0].UpdateShadowColor(eElementId.TEXT_SHADOW_COLORS[m_PonyData.Element][0]);
            }

            m_PonyName.SetKey(string.Format(PONY_NAME_KEY_FORMAT, m_PonyData.PonyId));
        }

        // Changes the shared material, so every renderer using that material gets the ramp shader
        // and texture too.
        m_RarityPlaque.MeshRenderer.sharedMaterial.shader = m_ColorRampShader;
        m_RarityPlaque.MeshRenderer.sharedMaterial.SetTexture(PLAQUE_RAMP_TEX, m_RarityPlaqueColorRamp);
        ePocketPonyRarity.SetMultiRampColor(m_PonyData.Rarity, m_RarityPlaque);

        // The shadow plaque reuses the same shared material, then gets the NONE rarity ramp colour
        // instead of the pony's.
        m_RarityPlaqueShadow.MeshRenderer.sharedMaterial = m_RarityPlaque.MeshRenderer.sharedMaterial;

        ePocketPonyRarity.SetMultiRampColor(ePocketPonyRarity.NONE, m_RarityPlaqueShadow);
        // TextColors entries hold the main colour at index 0 and the shadow colour at index 1.
        m_RarityText.GetComponent<TextMesh>().color = ePocketPonyRarity.TextColors[m_PonyData.Rarity][0];
        m_RarityTextShadow.color = ePocketPonyRarity.TextColors[m_PonyData.Rarity][1];
        m_RarityText.SetKey(string.Format(RARITY_KEY_FORMAT, m_PonyData.Rarity));

        m_PurchaseButton.Initialize(m_PonyData.PonyId);

        // Both groups follow the same flag; there is no state with only one of them shown.
        m_TimedUpsell.SetActive(isDiscountUpsell);
        m_DiscountUpsell.SetActive(isDiscountUpsell);

        if (isDiscountUpsell)
        {
            if (m_PonyAnchor != null)
            {
                // Moves the anchors to the discount layout; nothing here moves them back, so a
                // later non-discount Initialize keeps the discount positions.
                m_PonyAnchor.position = m_PonyTimedUpsellPosition.position;
            }

            if (m_BuyButtonAnchor != null)
            {
                m_BuyButtonAnchor.position = m_BuyButtonTimedUpsellPosition.position;
            }

            // The old-price display is optional; all three references must be set or it is
            // skipped.
            if (m_OldPriceText != null && m_OldButtonSprite != null && m_OldButtonIconSprite != null)
            {
                m_OldPriceText.UpdateText(m_PonyData.Cost.ToString());
                // Compares against the type name of GemCurrency, so CurrencyType must hold that
                // exact string for the gem sprites.
                if (string.Compare(m_PonyData.CurrencyType, typeof(GemCurrency).ToString()) == 0)
                {
                    m_OldButtonSprite.SwitchSprite(GEM_BUTTON);
                    m_OldButtonIconSprite.SwitchSprite(GEM_BUTTON_ICON);
                }

                // Reading material creates a per-renderer instance, so the desaturation does not
                // reach other buttons sharing the original material.
                m_OldButtonSprite.MeshRenderer.material.shader = m_DesaturateShader;
                m_OldButtonSprite.MeshRenderer.material.SetFloat(DESATURATION_RATIO_PROPERTY, m_DesaturationRatio);
                m_OldButtonSprite.MeshRenderer.material.SetFloat(DESATURATION_RATIO_COLOR_PROPERTY, m_DesaturationColorRatio);
                m_OldButtonSprite.MeshRenderer.material.SetColor(DESATURATION_COLOR_PROPERTY, m_DesaturationColor);
                // The icon then takes that same instanced material so both desaturate alike.
                m_OldButtonIconSprite.MeshRenderer.sharedMaterial = m_OldButtonSprite.MeshRenderer.sharedMaterial;
            }
        }
    }

    /// <summary>
    /// When the discount upsell is over, close the view.
    /// </summary>
    protected virtual void OnEndOfTime()
    {
        // When the upsell time is over, close the view
        FlowManager.Instance.TriggerAction("CLOSE", null);
    }

    /// <summary>
    /// Checks if the discount time got over.
    /// </summary>
    private void CheckForEndOfTime()
    {
        // Runs only while a discount is active and only when ShouldUpdateTime reports a change
        // from the last stored remaining time, not every frame.
        if (Singleton<UpsellUtilities>.Instance.HasDiscount && 
            TimeUtilities.ShouldUpdateTime(m_PreviousTime, Singleton<UpsellUtilities>.Instance.PonyUpsellRemainingTime))
        {
            m_PreviousTime = Singleton<UpsellUtilities>.Instance.PonyUpsellRemainingTime;

            if(Singleton<UpsellUtilities>.Instance.CheckForEndOfTime())
            {
                OnEndOfTime();
            }
        }
    }
}
