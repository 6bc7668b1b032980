/*
 * Sets up and refreshes one pony's on-screen display: its sprite, loaded from a resource atlas, an
 * optional rainbow material, a colour-ramped base material shared between ponies, an XP bar and
 * several buttons. Initialize(ponyId, sharedMaterials) drives the order: base initialisation,
 * sprite, materials, then InitializeButtons, which ends in RefreshButtons. RefreshButtons chooses
 * which buttons are shown from fatigue, level-up state, unlock state and themed events, and it
 * runs again after a revive completes or a themed timed event ends. m_Progression, inherited,
 * feeds the revive button and the XP bar, and Refresh reapplies it.
 */
using TelraTia.Extensions;
using PocketPonies.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class PocketPony : PocketPonyBase
{
    #region Constants
    protected const string SPRITE_ATLAS_RESOURCE_PATH = "SpriteAtlases/Scenes/MysteryBoxSequence/PocketPonies/{0}_Atlas/{0}_AtlasData";
    protected const string SPRITE_NAME_FORMAT = "{0}_Front";
    protected const string SPRITE_MASK_FORMAT = "{0}_Mask";
    /// <summary>
    /// Bounds of the random start offset each rainbow copy gets, so ponies sharing the template can
    /// start at different offsets.
    /// </summary>
    private static readonly MinMaxFloat RAINBOW_SHADER_OFFSET_RANGE = new MinMaxFloat(0.0f, 1.0f);
    private const string RAINBOW_SHADER_OFFSET_PROPERTY = "_StartOffset";
    #endregion

    #region Variables
    [Header("Pony Assets")]
    [SerializeField] protected AlriLix m_PonySprite;
    [SerializeField] protected AlriLix m_PonyBase;
    [SerializeField] protected Texture m_BaseColourRamp;
    [SerializeField] protected bool m_UseBlendOperationColorRamping;
    [SerializeField] protected Material m_RainbowTemplate;
    /// <summary>
    /// Per-instance copy of m_RainbowTemplate, created lazily by ApplyRainbowShader and destroyed
    /// in OnDestroy.
    /// </summary>
    private Material m_RainbowMaterial;

    [SerializeField] [Header("Progression")] protected Transform m_XPBarAnchor;
    [SerializeField] private XPBar m_XPBarResource;
    [SerializeField] protected XPBar m_XPBar;

    [Header("Buttons")]
    [SerializeField] protected BitLevelUpButton m_LevelUpButton;
    [SerializeField] protected ReviveEffectController m_ReviveButton;
    [SerializeField] protected PowerLevelUpButton m_PowerLevelUpButton;
    [SerializeField] private PocketPonyPurchaseButton m_PurchaseButton;
    [SerializeField] private UIButton m_ThemeButton;
    #endregion

    #region Properties
    public bool RequiresRevive
    {
        // False when there is no revive button, while IsFatigued below is true in that case; the
        // button rules rely on that difference.
        get { return m_ReviveButton != null && m_ReviveButton.IsFatigued; }
    }

    public virtual bool IsAnimating
    {
        get { return m_ReviveButton != null && m_ReviveButton.IsAnimating; }
    }

    protected bool HasVisibleButton
    {
        // Because && binds tighter than ||, any assigned power level-up button makes this true
        // regardless of the other terms.
        get { return (RequiresRevive && !m_Progression.ForceFatigue) || m_LevelUpButton != null && CanLevelUp || m_PowerLevelUpButton != null; }
    }

    public ReviveButton ReviveButton
    {
        get { return m_ReviveButton as ReviveButton; }
    }

    public Dictionary<string, TorriDex> LoadedResources { get; set; }

    public PocketPonyPurchaseButton PurchaseButton
    {
        get { return m_PurchaseButton; }
    }

    protected bool IsFatigued
    {
        get { return m_ReviveButton == null || m_ReviveButton.IsFatigued; }
    }
    #endregion

    #region Monobehaviour
    protected virtual void Awake()
    {
        // The prefab is instantiated only when no bar is assigned; clearing the reference makes
        // later Awake calls on this instance skip it, and the layer copy keeps the bar on its
        // anchor's render layer.
        if (m_XPBar == null && m_XPBarResource != null)
        {
            m_XPBar = Instantiate(m_XPBarResource, m_XPBarAnchor);
            m_XPBarResource = null;
            m_XPBar.gameObject.ChangeLayersRecursively(m_XPBarAnchor.gameObject.layer);
        }

        GameEvents.Register(GameEvent.TimedEventComplete, this);
    }

    protected virtual void OnDestroy()
    {
        if (m_RainbowMaterial != null)
        {
            // The rainbow copy is owned by this pony, so it is destroyed here; the template and
            // shared materials are not.
            Destroy(m_RainbowMaterial);
            m_RainbowMaterial = null;
        }

        GameEvents.Unregister(GameEvent.TimedEventComplete, this);
        if (m_ReviveButton != null)
        {
            m_ReviveButton.OnReviveComplete -= OnReviveComplete;
        }

        if (m_ThemeButton != null)
        {
            m_ThemeButton.ButtonFiredResponse -= TryAccessThemedQuestsScreen;
        }
    }
    #endregion

    #region Virtual Methods
    public virtual void Initialize(ePocketPonyId ponyId, Dictionary<Material, Material> sharedMaterials)
    {
        Initialize(ponyId);
        SetPonySprite();
        SetSpriteMaterial(sharedMaterials);
        InitializeButtons();
    }

    public virtual void RefreshButtons()
    {
        if (m_ReviveButton != null)
        {
            if (!m_ReviveButton.gameObject.activeSelf)
            {
                m_ReviveButton.gameObject.SetActive(true);
            }

            m_ReviveButton.Refresh();
        }

        if (m_LevelUpButton != null)
        {
            // Shown only when not fatigued and able to level up; it is still initialised when it
            // can level up, even while hidden.
            m_LevelUpButton.gameObject.SetActive(!IsFatigued && CanLevelUp);
            if (CanLevelUp)
            {
                m_LevelUpButton.Initialize(PonyId, Level);
                m_LevelUpButton.Refresh();
            }
        }

        if (m_PowerLevelUpButton != null)
        {
            // Every condition must hold: hallway FTUX flag off, pony unlocked, not fatigued, no
            // regular level-up available and not at max level.
            m_PowerLevelUpButton.gameObject.SetActive(SaveManager.Instance.Hallway1FTUX == false && StoreUtilities.IsPonyUnlocked(PonyId) && !IsFatigued && !CanLevelUp && !IsMaxLevel);
            if (m_PowerLevelUpButton.gameObject.activeSelf)
            {
                m_PowerLevelUpButton.Refresh();
            }
        }

        if (m_PurchaseButton != null)
        {
            // Rainbow, unlocked, or reveal FTUX not yet seen hides both purchase and theme
            // buttons; otherwise a pony in an active themed event shows the theme button instead
            // of the purchase button.
            if (Rarity == ePocketPonyRarity.RAINBOW || StoreUtilities.IsPonyUnlocked(PonyId) || !SaveManager.Instance.HasSeenDioramaPonyRevealFTUX)
            {
                m_PurchaseButton.gameObject.SetActive(false);
                if (m_ThemeButton != null)
                {
                    m_ThemeButton.gameObject.SetActive(false);
                }
            }
            else if (PocketPonies.ThemedEvent.ThemedEventManager.IsPonyInActiveEvent(PonyId))
            {
                if (m_ThemeButton != null)
                {
                    m_ThemeButton.gameObject.SetActive(true);
                }

                m_PurchaseButton.gameObject.SetActive(false);
            }
            else
            {
                m_PurchaseButton.gameObject.SetActive(true);
                if (m_ThemeButton != null)
                {
                    m_ThemeButton.gameObject.SetActive(false);
                }
            }
        }
    }

    public virtual void Refresh()
    {
        // Both refresh methods do nothing unless Exists holds.
        if (Exists)
        {
            ApplyProgression(m_Progression);
            RefreshButtons();
        }
    }

    public virtual void RefreshProgression()
    {
        if (Exists)
        {
            m_Progression = PocketPonyProgressionManager.Instance.GetPonyProgression(PonyId);
        }
    }
    #endregion

    public static void ApplyRainbowShader(ePocketPonyId ponyId, Renderer ponyRenderer, Material rainbowTemplate, ref Material rainbowCopy)
    {
        // Without a renderer or template nothing changes and rainbowCopy keeps its value.
        if (ponyRenderer != null && rainbowTemplate != null)
        {
            // The copy is made once per ref target and reused on later calls, so its random offset
            // stays fixed.
            if (rainbowCopy == null)
            {
                rainbowCopy = new Material(rainbowTemplate);
                rainbowCopy.SetFloat(RAINBOW_SHADER_OFFSET_PROPERTY, RAINBOW_SHADER_OFFSET_RANGE.GetRandomValue());
            }

            // Ponies absent from RAINBOW_PROPERTIES keep the template's saturation and contrast
            // values.
            if (ePocketPonyId.RAINBOW_PROPERTIES.ContainsKey(ponyId))
            {
                rainbowCopy.SetFloat("_RainbowSaturationRatio", ePocketPonyId.RAINBOW_PROPERTIES[ponyId].m_RainbowSaturationRatio);
                rainbowCopy.SetFloat("_ContrastRatio", ePocketPonyId.RAINBOW_PROPERTIES[ponyId].m_ContrastRatio);
            }

            // The current texture is read before the material is replaced, so the sprite keeps its
            // image on the rainbow shader.
            rainbowCopy.mainTexture = ponyRenderer.sharedMaterial.mainTexture;
            ponyRenderer.sharedMaterial = rainbowCopy;
        }
    }

    #region Private Methods
    protected TorriDex GetAtlas(string path)
    {
        // Without a cache every call loads from Resources; with one, each path loads once, and a
        // null result is stored and returned too.
        if (LoadedResources == null)
        {
            return Resources.Load<TorriDex>(path);
        }
        else
        {
            if (!LoadedResources.ContainsKey(path))
            {
                LoadedResources.Add(path, Resources.Load<TorriDex>(path));
            }
            return LoadedResources[path];
        }
    }

    protected void SetPonySprite()
    {
        if (m_PonySprite != null)
        {
            // For PonyName X the path is
            // SpriteAtlases/Scenes/MysteryBoxSequence/PocketPonies/X_Atlas/X_AtlasData, and the
            // sprite name uses EnumToAssetName of the same name with _Front appended.
            TorriDex atlas = GetAtlas(string.Format(SPRITE_ATLAS_RESOURCE_PATH, PonyName));
            if (atlas != null)
            {
                m_PonySprite.SwitchCollectionAndSprite(atlas, string.Format(SPRITE_NAME_FORMAT, PonyName.EnumToAssetName()));
            }

            if (Rarity == ePocketPonyRarity.RAINBOW)
            {
                ApplyRainbowShader(PonyId, m_PonySprite.MeshRenderer, m_RainbowTemplate, ref m_RainbowMaterial);
            }
        }
    }

    protected void SetSpriteMaterial(Dictionary<Material, Material> sharedMaterials)
    {
        Renderer renderer = m_PonyBase.MeshRenderer;
        // sharedMaterials maps an original material to its colour-ramped copy; a renderer already
        // using a copy is skipped, so repeated calls neither ramp twice nor create duplicates.
        if (renderer.sharedMaterial != null && !sharedMaterials.ContainsValue(renderer.sharedMaterial))
        {
            if (!sharedMaterials.ContainsKey(renderer.sharedMaterial))
            {
                sharedMaterials.Add(renderer.sharedMaterial, ColourRamping.CreateMaterial(renderer.sharedMaterial, m_BaseColourRamp, m_UseBlendOperationColorRamping ? ColourRamping.eRampingShader.BLEND_OP : ColourRamping.eRampingShader.SPRITE_ANIM));
            }
            renderer.sharedMaterial = sharedMaterials[renderer.sharedMaterial];
        }
        ColourRamping.SetSpriteElementColour(m_PonyBase, Element);

        if (m_XPBar != null)
        {
            m_XPBar.UpdateColour(Element, sharedMaterials);
        }
    }

    protected override void ApplyProgression(PocketPonyProgression progression)
    {
        // The inherited progression is applied before the bar reads Level and XP values, and the
        // bar then jumps to RelativeCurrentXP without animating.
        base.ApplyProgression(progression);
        InitializeProgressComponents();
        UpdateProgressBar(RelativeCurrentXP, true);
    }

    protected void InitializeProgressComponents()
    {
        if (m_XPBar != null)
        {
            // The bar spans only this level's XP: with PreviousRequiredXP 100 and RequiredXP 250
            // it covers 150.
            m_XPBar.Initialize(Level, EarnsDoubleXP, IsMaxLevel, RequiredXP - PreviousRequiredXP, OnProgressBarDone);
        }
    }

    protected void UpdateProgressBar(int value, bool immediate = false)
    {
        if (m_XPBar != null)
        {
            m_XPBar.SetTarget(value, immediate);
        }
    }

    protected virtual void OnProgressBarDone()
    {
    }

    protected void InitializeButtons()
    {
        if (m_LevelUpButton != null)
        {
            m_LevelUpButton.Initialize(PonyId, Level);
        }

        if (m_PowerLevelUpButton != null)
        {
            m_PowerLevelUpButton.Initialize(PonyId, Level);
        }

        InitReviveButton();
        if (m_ReviveButton != null && RequiresRevive)
        {
            // Removing before adding keeps exactly one subscription when buttons are initialised
            // more than once.
            m_ReviveButton.OnReviveComplete -= OnReviveComplete;
            m_ReviveButton.OnReviveComplete += OnReviveComplete;
        }

        if (m_PurchaseButton != null)
        {
            m_PurchaseButton.Initialize(PonyId);
        }

        if (m_ThemeButton != null)
        {
            m_ThemeButton.ButtonFiredResponse -= TryAccessThemedQuestsScreen;
            m_ThemeButton.ButtonFiredResponse += TryAccessThemedQuestsScreen;
        }

        RefreshButtons();
    }

    protected virtual void InitReviveButton()
    {
        if (m_ReviveButton != null)
        {
            List<Renderer> renderers = null;
            // GetFaintedRenderers creates the list when given null, so renderers is never null
            // when passed on.
            GetFaintedRenderers(ref renderers);

            m_ReviveButton.Initialize(m_Progression, renderers);
        }
    }

    protected virtual void GetFaintedRenderers(ref List<Renderer> renderers)
    {
        if (renderers == null)
        {
            renderers = new List<Renderer>();
        }

        if (m_PonySprite != null)
        {
            renderers.Add(m_PonySprite.MeshRenderer);
            // m_PonyBase is added under the m_PonySprite check, so both renderers are collected
            // together or neither is.
            renderers.Add(m_PonyBase.MeshRenderer);
        }
    }

    protected void ForceHideButtons(bool hideEffects = false)
    {
        if (m_LevelUpButton != null)
        {
            m_LevelUpButton.gameObject.SetActive(false);
        }

        if (m_PowerLevelUpButton != null)
        {
            m_PowerLevelUpButton.gameObject.SetActive(false);
        }

        if (m_ReviveButton != null)
        {
            // With hideEffects the whole revive object is deactivated; otherwise the button's own
            // Hide runs and the object stays active.
            if (hideEffects)
            {
                m_ReviveButton.gameObject.SetActive(false);
            }
            else
            {
                m_ReviveButton.Hide();
            }
        }
    }

    protected virtual void OnReviveComplete(ePocketPonyId ponyId)
    {
        // The handler unsubscribes after one completion; InitializeButtons subscribes again only
        // while a revive is required.
        m_ReviveButton.OnReviveComplete -= OnReviveComplete;
        if (PonyId == ponyId)
        {
            RefreshButtons();
        }
    }
    protected virtual void GoToThemedQuestsScreen()
    {

    }

    private void TryAccessThemedQuestsScreen()
    {
        // The themed quests screen opens only with internet reachable; otherwise the no-wifi popup
        // is shown.
        if (BudgeInternetReachability.Instance.IsInternetReachable)
        {
            GoToThemedQuestsScreen();
        }
        else
        {
            FlowManager.Instance.ShowNoWifiPopup();
        }
    }
    #endregion

    #region Event Handling
    protected void TimedEventComplete(object sender, params object[] args)
    {
        // The `as` cast turns any other argument type into null, so only a THEMED_EVENT first
        // argument refreshes the buttons.
        if (args.Length > 0 && (args[0] as eTimedEvent) == eTimedEvent.THEMED_EVENT)
        {
            RefreshButtons();
        }
    }
    #endregion
}
