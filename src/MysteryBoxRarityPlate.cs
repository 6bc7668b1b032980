/*
 * Animates the name and rarity plate shown with a revealed pony. Initialize records both objects'
 * start positions and gives the plaque and its shadow one shared colour-ramp material. Setup fills
 * the localized name and rarity text and colours, and resets positions and flags for a new reveal.
 * Show then runs a chain driven from Update by one shared m_Time: both objects slide in and
 * bounce, and the second bounce to finish triggers a screenshot-based shine sweep across the
 * plate. The shine hands off to a glow pulse by the name, and the end of the glow invokes the Show
 * callback once. OnDestroy frees the shared material and the render texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PocketPonies;
using PocketPonies.Utilities;

public class MysteryBoxRarityPlate : MonoBehaviour
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    private const string LOCALIZED_KEY_NAME_FORMAT = "NAME_{0}";

    private const string LOCALIZED_KEY_RARITY_FORMAT = "RARITY_{0}";

    private const string SCREENSHOT_LAYER = "Screenshot";

    private const string SHADER_PROPERTY_SHINE_TEXTURE = "_ShineTex";

    private static readonly Vector2 SHINE_OFFSET_START = new Vector2(1f, 0.25f);

    private static readonly Vector2 SHINE_OFFSET_END = new Vector2(-1f, 0.25f);

    /// <summary>
    /// Callback from Show, invoked and cleared in OnGlowDone.
    /// </summary>
    private System.Action m_OnDone;

    [SerializeField, Header("Setup")]
    private TextOutline m_NameText;

    [SerializeField]
    private LocalizedTextShadow m_RarityText;

    [Space]
    [SerializeField]
    private AlriLix m_RarityPlaque;

    [SerializeField]
    private AlriLix m_RarityPlaqueShadow;

    [SerializeField]
    private Texture m_RarityPlateColorRampTex;

    /// <summary>
    /// Created in Initialize and shared by the plaque and its shadow; destroyed in OnDestroy.
    /// </summary>
    private Material m_SharedRarityMaterial;

    [Space]
    [SerializeField]
    private Camera m_PlateCamera;

    [SerializeField]
    private Renderer m_PlateRenderer;

    [SerializeField]
    private List<Renderer> m_GameObjectsToScreenshot;

    /// <summary>
    /// Filled by CameraUtilities.TakeScreenshot through a ref argument, so the helper can create or
    /// replace it; released in OnDestroy.
    /// </summary>
    private RenderTexture m_RenderTexture;

    [SerializeField, Header("Reveal")]
    private BouncyScale m_NameBounce;

    [SerializeField]
    private BouncyScale m_RarityPlateBounce;

    [SerializeField]
    private ParticleSystem m_RarityPlateSparkles;

    /// <summary>
    /// The two bounce flags let whichever bounce ends second start the shine, so the shine runs
    /// once per Show.
    /// </summary>
    private bool m_NameBounceDone;

    private bool m_PlateBounceDone;

    [SerializeField, Header("Name")]
    private float m_NameDelay = 0f;

    [SerializeField]
    private float m_NameTimeToReach = 1f;

    private bool m_NameHasReached;

    [SerializeField, Header("Rarity Plate")]
    private float m_PlateDelay = 0.25f;

    [SerializeField]
    private float m_PlateTimeToReach = 1f;

    private bool m_PlateHasReached;

    [SerializeField]
    private Renderer m_GlowAsset;

    [Header("Glow"), TooltipAttribute("This is the time to do in + out."), SerializeField]
    private float m_TimeToGlow = 0.5f;

    [SerializeField]
    private float m_TargetAlpha = 1f;

    [SerializeField]
    private Vector3 m_GlowOffset = new Vector3(0f, 0f, -0.1f);

    [SerializeField]
    private ParticleSystem m_Sparkle_Plate;

    [SerializeField]
    private ParticleSystem m_Sparkle_Name;

    [Header("Shine"), SerializeField]
    private float m_TimeToShine = 0.5f;

    private Color m_GlowColor = Color.white;

    private Vector3 m_NameStartPosition = Vector3.zero;

    private Vector3 m_PlateStartPosition = Vector3.zero;

    private Vector3 m_NameEndPosition = Vector3.zero;

    private Vector3 m_PlateEndPosition = Vector3.zero;

    private Vector2 m_ShineOffset = Vector2.zero;

    /// <summary>
    /// Shared clock for movement, shine and glow; each phase resets it to 0 when it starts.
    /// </summary>
    private float m_Time = 0f;

    private bool m_IsMoving = false;

    private bool m_IsShining = false;

    private bool m_IsGlowing = false;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    private void Update()
    {
        // Pausing freezes m_Time, and with it every phase.
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        if(m_IsMoving)
        {
            m_Time += Time.deltaTime;
            UpdateMovement();
        }

        if(m_IsShining)
        {
            m_Time += Time.deltaTime;
            UpdateShine();
        }

        if(m_IsGlowing)
        {
            m_Time += Time.deltaTime;
            UpdateGlow();
        }
    }

    private void OnDestroy()
    {
        if(m_SharedRarityMaterial != null)
        {
            Destroy(m_SharedRarityMaterial);
            m_SharedRarityMaterial = null;
        }

        if(m_RenderTexture != null)
        {
            // Release frees the texture's GPU resources before the reference is dropped.
            m_RenderTexture.Release();
            m_RenderTexture = null;
        }
    }

    // ---------------------------------------------------
    // Public Methods
    // ---------------------------------------------------

    /// <summary>
    /// Sets up the initial conditions.
    /// </summary>
    public void Initialize()
    {
        // Start positions are read only here, and Setup, Reset and Show all rely on them, so
        // Initialize must run first or they stay at Vector3.zero.
        m_NameStartPosition = m_NameBounce.transform.position;
        m_PlateStartPosition = m_RarityPlateBounce.transform.position;

        m_SharedRarityMaterial = ColourRamping.CreateMaterial(m_RarityPlaque.MeshRenderer.sharedMaterial, m_RarityPlateColorRampTex);
        m_RarityPlaque.MeshRenderer.sharedMaterial = m_SharedRarityMaterial;
        m_RarityPlaqueShadow.MeshRenderer.sharedMaterial = m_SharedRarityMaterial;
    }

    /// <summary>
    /// Sets up the name plate for reveal.
    /// </summary>
    public void Setup(ePocketPonyRarity rarity, ePocketPonyId ponyId)
    {
        // The name key is NAME_ followed by the stripped pony id; the rarity key below is RARITY_
        // followed by the rarity.
        m_NameText.SetKey(string.Format(LOCALIZED_KEY_NAME_FORMAT, ePocketPonyId.StrippedPonyId(ponyId)));
        m_NameText.ForceRefresh();

        // TextColors supplies a main colour at index 0 and a shadow colour at index 1 for each
        // rarity.
        m_RarityText.SetMainColor(ePocketPonyRarity.TextColors[rarity][0]);
        m_RarityText.SetShadowColor(ePocketPonyRarity.TextColors[rarity][1]);
        m_RarityText.SetKey(string.Format(LOCALIZED_KEY_RARITY_FORMAT, rarity));

        ePocketPonyRarity.SetMultiRampColor(rarity, m_RarityPlaque);
        // The shadow always uses the NONE ramp, whatever the rarity.
        ePocketPonyRarity.SetMultiRampColor(ePocketPonyRarity.NONE, m_RarityPlaqueShadow);

        if(rarity == ePocketPonyRarity.LEGENDARY || rarity == ePocketPonyRarity.RAINBOW)
        {
            m_RarityPlateSparkles.Play();
        }

        m_NameBounce.transform.position = m_NameStartPosition;
        m_RarityPlateBounce.transform.position = m_PlateStartPosition;
        // The shine texture starts at offset (1, 0.25), the starting point of the sweep that
        // UpdateShine plays.
        m_PlateRenderer.material.SetTextureOffset(SHADER_PROPERTY_SHINE_TEXTURE, SHINE_OFFSET_START);

        // m_IsGlowing is cleared below, so a call during a glow stops the glow.
        m_GlowColor.a = 0f;
        m_GlowAsset.material.color = m_GlowColor;

        // Movement params.
        m_NameHasReached = false;
        m_NameBounceDone = false;
        m_PlateHasReached = false;
        m_PlateBounceDone = false;

        // Anim params.
        m_IsMoving = false;
        m_IsShining = false;
        m_IsGlowing = false;
    }

    /// <summary>
    /// Resets object back to original spots.
    /// </summary>
    public void Reset()
    {
        m_NameBounce.transform.position = m_NameStartPosition;
        m_RarityPlateBounce.transform.position = m_PlateStartPosition;
        m_GlowAsset.gameObject.SetActive(false);
    }

    public void Show(System.Action onDone)
    {
        m_OnDone = onDone;

        // Initialize end positions.
        m_NameEndPosition = m_NameStartPosition;
        // End x is the start x shifted by the centre x of the text bounds, measured now while the
        // name sits at its start position. If the renderer moves with the bounce transform, the
        // text centre ends at world x 0.
        m_NameEndPosition.x -= m_NameText.TextRenderer.bounds.center.x;

        m_PlateEndPosition = m_PlateStartPosition;
        m_PlateEndPosition.x -= m_RarityPlaque.MeshRenderer.bounds.center.x;

        // Initialize bounce
        m_NameBounce.Initialize(true);
        m_RarityPlateBounce.Initialize(true);

        // Hide plate renderer.
        m_PlateRenderer.enabled = false;

        // Movement starts from m_Time 0, so the name and plate delays count from this call.
        m_Time = 0f;

        m_IsMoving = true;
    }

    private void UpdateMovement()
    {
        if(!m_NameHasReached && m_Time > m_NameDelay)
        {
            // With the defaults (delay 0, time 1), the name is halfway at m_Time 0.5. The plate
            // (delay 0.25, time 1) is halfway at 0.75 and arrives after 1.25.
            m_NameBounce.transform.position = Vector3.Lerp(m_NameStartPosition, m_NameEndPosition, Mathf.Clamp01((m_Time - m_NameDelay) / m_NameTimeToReach));

            // Once past the end time, the position is snapped and the bounce starts, and the
            // reached flag keeps this block from running again.
            if(m_Time > m_NameDelay + m_NameTimeToReach)
            {
                m_NameHasReached = true;
                m_NameBounce.transform.position = m_NameEndPosition;

                m_NameBounce.StartBounce(OnNameBounceDone);
            }
        }

        if(!m_PlateHasReached && m_Time > m_PlateDelay)
        {
            m_RarityPlateBounce.transform.position = Vector3.Lerp(m_PlateStartPosition, m_PlateEndPosition, Mathf.Clamp01((m_Time - m_PlateDelay) / m_PlateTimeToReach));

            if(m_Time > m_PlateDelay + m_PlateTimeToReach)
            {
                m_PlateHasReached = true;
                m_RarityPlateBounce.transform.position = m_PlateEndPosition;

                m_RarityPlateBounce.StartBounce(OnPlateBounceDone);
            }
        }

        // Movement stops only after both have arrived; the bounces then continue on their own
        // callbacks.
        if(m_NameHasReached && m_PlateHasReached)
        {
            m_IsMoving = false;
        }
    }

    private void OnNameBounceDone()
    {
        m_NameBounceDone = true;

        if(m_PlateBounceDone)
        {
            ShineText();
        }
    }

    private void OnPlateBounceDone()
    {
        m_PlateBounceDone = true;

        if(m_NameBounceDone)
        {
            ShineText();
        }
    }

    private void ShineText()
    {
        // The plate renderer shows a screenshot of the listed renderers, taken now that both
        // objects have settled after bouncing.
        CameraUtilities.TakeScreenshot(m_PlateCamera, m_GameObjectsToScreenshot, m_PlateRenderer, ref m_RenderTexture, "MB_RarityPlate", SCREENSHOT_LAYER);
        m_PlateRenderer.enabled = true;
        m_Time = 0f;
        m_IsShining = true;
        m_Sparkle_Plate.Play();

        // The name sparkle sits at the maximum corner of the text bounds plus m_GlowOffset, the
        // same spot the glow uses later.
        m_Sparkle_Name.transform.position = m_NameText.TextRenderer.bounds.max + m_GlowOffset;
        m_Sparkle_Name.Play();
    }

    private void UpdateShine()
    {
        // Vector2.Lerp clamps its input, so the offset moves from (1, 0.25) to (-1, 0.25) and then
        // stays there. With m_TimeToShine 0.5, at m_Time 0.25 the offset is (0, 0.25).
        m_ShineOffset = Vector2.Lerp(SHINE_OFFSET_START, SHINE_OFFSET_END, m_Time / m_TimeToShine);

        m_PlateRenderer.material.SetTextureOffset(SHADER_PROPERTY_SHINE_TEXTURE, m_ShineOffset);

        if(m_Time > m_TimeToShine)
        {
            m_IsShining = false;

            OnShineDone();
        }
    }

    private void OnShineDone()
    {
        // The screenshot plate is hidden again once the sweep ends.
        m_PlateRenderer.enabled = false;

        m_GlowAsset.transform.position = m_NameText.TextRenderer.bounds.max + m_GlowOffset;
        m_GlowAsset.gameObject.SetActive(true);
        m_Time = 0f;
        m_IsGlowing = true;
    }

    private void UpdateGlow()
    {
        // Reads the current material colour so only the alpha changes.
        m_GlowColor = m_GlowAsset.material.color;
        // The inner Lerp clamps the angle to 0..π, so alpha follows a sine hump: 0 at the start,
        // m_TargetAlpha at half of m_TimeToGlow, and 0 again at the end. With 0.5 s and a target
        // of 1, alpha is 1 at m_Time 0.25.
        m_GlowColor.a = Mathf.Lerp(0f, m_TargetAlpha, Mathf.Sin(Mathf.Lerp(0f, Mathf.PI, m_Time / m_TimeToGlow)));
        m_GlowAsset.material.color = m_GlowColor;

        if(m_Time > m_TimeToGlow)
        {
            m_IsGlowing = false;

            OnGlowDone();
        }
    }

    private void OnGlowDone()
    {
        m_GlowAsset.gameObject.SetActive(false);

        m_GlowColor.a = 0f;
        m_GlowAsset.material.color = m_GlowColor;

        if(m_OnDone != null)
        {
            m_OnDone.Invoke();
            // Cleared after invoking, so the callback fires once per Show.
            m_OnDone = null;
        }
    }
}
