/*
 * Prepares and plays the reveal of a pony reward. Setup builds the pony and takes a screenshot of
 * it at 1.25x scale through the pony camera. It leaves the pony material fully transparent with
 * its _SaturationRatio at 1, and the screen glow transparent but enabled. Show then fades both in,
 * starts the bounce and, for legendary or rainbow rarity, the sparkles. Update drives a timed fade
 * from white: after m_WhiteDelay, the shader ratio and the glow alpha fall together toward 0. This
 * lasts until the bounce finishes and OnRevealDone stops the fade and hides the glow.
 */
using System.Collections.Generic;
using UnityEngine;

using PocketPonies;
using PocketPonies.Utilities;

public class MysteryBoxPonyAsset : PocketPony
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    private const string SHADER_PROPERTY_RATIO = "_SaturationRatio";

    /// <summary>
    /// Glow fade-in time used by Show; the pony itself fades in over m_FadeInTime instead.
    /// </summary>
    private const float GLOW_FADE_TIME = 0.1f;

    private const float RENDERER_SCALE_MULTIPLIER = 1.25f;

    private static readonly HashSet<ePocketPonyRarity> SPARKLING_RARITIES = new HashSet<ePocketPonyRarity>() { ePocketPonyRarity.LEGENDARY, ePocketPonyRarity.RAINBOW };

    [Header("Setup"), SerializeField]
    private Camera m_PonyCamera;

    [SerializeField]
    private DioramaPonyRevealReward m_PonyReward;

    [SerializeField, Header("Reveal")]
    private Renderer m_ScreenGlow;

    [SerializeField]
    private BouncyScale m_PonyRewardBounce;

    [SerializeField]
    private float m_FadeInTime = 0.15f;

    [SerializeField]
    private float m_WhiteDelay = 0.35f;

    [SerializeField]
    private float m_FadeFromWhiteTime = 0.15f;

    /// <summary>
    /// Reused colour scratch. After Setup it holds the glow's colour, so Update only changes the
    /// alpha on top of that RGB.
    /// </summary>
    private Color m_ColorBuffer = Color.white;

    private Dictionary<Material, Material> m_SharedMaterial = new Dictionary<Material, Material>();

    protected Renderer PonyRenderer { get { return m_PonyReward.PonyRenderer; } }

    private bool m_IsActive;

    private float m_Time;

    private float m_Ratio;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    private void Update()
    {
        // While paused, m_Time stops, so the fade resumes where it left off.
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        if(m_IsActive)
        {
            m_Time += Time.deltaTime;

            if(m_Time > m_WhiteDelay)
            {
                // The ratio runs from 0 to 1 over m_FadeFromWhiteTime once the delay has passed.
                // With the defaults 0.35 and 0.15, at m_Time 0.425 the ratio is 0.5, so the shader
                // ratio and the glow alpha are both 0.5.
                m_Ratio = Mathf.Clamp01((m_Time - m_WhiteDelay) / m_FadeFromWhiteTime);

                PonyRenderer.material.SetFloat(SHADER_PROPERTY_RATIO, 1 - m_Ratio);

                m_ColorBuffer.a = 1 - m_Ratio;
                m_ScreenGlow.material.color = m_ColorBuffer;
            }
        }
    }

    // ---------------------------------------------------
    // Public Methods
    // ---------------------------------------------------

    public void Initialize()
    {
        PonyRenderer.enabled = false;

        m_ScreenGlow.enabled = false;
    }

    public void Setup(ePocketPonyId ponyId)
    {
        // Initialize pony
        Initialize(ponyId, m_SharedMaterial);

        // Initialize bounce
        m_PonyRewardBounce.Initialize(true);

        // The screenshot is taken while the base is enlarged, and the division restores its scale
        // afterwards, so the order of these three lines matters.
        m_PonyBase.transform.localScale *= RENDERER_SCALE_MULTIPLIER;
        m_PonyReward.TakeScreenshot(m_PonyCamera, m_PonyBase.transform, CameraUtilities.ePowerOfTwo.CLOSEST);
        m_PonyBase.transform.localScale /= RENDERER_SCALE_MULTIPLIER;

        // Reset pony renderer object.
        PonyRenderer.transform.localPosition = Vector3.zero;
        m_ColorBuffer = PonyRenderer.material.color;
        m_ColorBuffer.a = 0;
        PonyRenderer.material.color = m_ColorBuffer;
        PonyRenderer.material.SetFloat(SHADER_PROPERTY_RATIO, 1);

        // Turn on and setup glow object.
        m_ColorBuffer = m_ScreenGlow.material.color;
        m_ColorBuffer.a = 0;
        m_ScreenGlow.material.color = m_ColorBuffer;
        m_ScreenGlow.enabled = true;

        Vector3 t_Position = m_PonyReward.transform.position;
        // Aligns the reward horizontally with the pony camera; y and z keep their values.
        t_Position.x = m_PonyCamera.transform.position.x;
        m_PonyReward.transform.position = t_Position;

        ParticleSystem.ShapeModule t_SparkleShape = m_PonyReward.PonySparkles.shape;
        t_SparkleShape.scale = m_PonySprite.MeshRenderer.bounds.size;

        t_Position = m_PonyReward.PonySparkles.transform.position;
        // Shifts the sparkles by the gap between the sprite's pivot and its bounds centre. A pivot
        // at y 2 with a centre at 2.5 moves them up by 0.5.
        t_Position.y -= m_PonySprite.transform.position.y - m_PonySprite.MeshRenderer.bounds.center.y;
        m_PonyReward.PonySparkles.transform.position = t_Position;
    }

    public void Reset()
    {
        PonyRenderer.enabled = false;

        m_PonyRewardBounce.Initialize(true);
    }

    public void Show()
    {
        PonyRenderer.enabled = true;

        m_PonyRewardBounce.StartBounce(OnRevealDone);

        if(SPARKLING_RARITIES.Contains(Rarity))
        {
            m_PonyReward.PonySparkles.gameObject.SetActive(true);
        }

        // m_Time restarts before m_IsActive is set, so Update's white delay counts from this Show.
        m_Time = 0;
        StartCoroutine(FadeUtilities.FadeRenderer(PonyRenderer, 1, m_FadeInTime));
        StartCoroutine(FadeUtilities.FadeRenderer(m_ScreenGlow, 1, GLOW_FADE_TIME));
        m_IsActive = true;
    }

    private void OnRevealDone()
    {
        // Called by the bounce when it finishes, and stops Update's fade wherever it has reached.
        m_IsActive = false;

        m_ScreenGlow.enabled = false;
    }
}
