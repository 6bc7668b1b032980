/*
 * Sweeps this shine object from a start position to an end position over m_TimeToShine seconds and
 * plays a sparkle once per sweep. After each sweep it either stops or waits a random delay and
 * sweeps again. A Timer gates each sweep: its completion resets m_ShineTimer to 0, and Update
 * moves the object only while that value is below m_TimeToShine. The sprite-based Initialize
 * derives the sweep path and mask size from a renderer's bounds. The general Initialize then
 * builds or refreshes the mask and can start looping.
 */
using UnityEngine;

public class MaskedShineEffect : RenderTextureMask
{
    private const float SCREENSHOT_BUFFER = 5.0f;
    private const float SCALE_BUFFER_FACTOR = 1.5f;
    private const float DEFAULT_START_DELAY = 2.0f;

    [Header("VFX")]
    [SerializeField]
    private ParticleSystem m_Sparkle = null;
    private bool m_HasSparklePlayed = false;
    private float m_ShineTimer = 0.0f;
    private bool m_CanPlay = false;
    private bool m_IsOneShot = false;
    private bool m_UseWorldPosition = false;

    [Header("Shine Movement")]
    [SerializeField]
    private Vector3 m_StartPos = Vector3.zero;
    [SerializeField]
    private Vector3 m_EndPos = Vector3.zero;
    [SerializeField]
    private float m_TimeToShine = 1.0f;
    [SerializeField]
    private MinMaxFloat m_ShineDelay = new MinMaxFloat(0, 1);
    [SerializeField]
    private float m_SparkleRatio = 0.8f;

    [Header("Pause")]
    [SerializeField]
    private bool m_IsHandlingPauseManager = true;

    private Timer m_DelayTimer = new Timer(0, false);
    private System.Action m_OnShineDone;

    private void Awake()
    {
        // Starting at the full duration keeps the object still until the first delay completes.
        m_ShineTimer = m_TimeToShine;
    }

    protected void Update()
    {
        if ((PauseManager.Instance.IsPaused && m_IsHandlingPauseManager)
            || !m_CanPlay)
        {
            return;
        }

        // The delay timer only ticks here, after the pause and m_CanPlay checks, so waiting also
        // stops while paused or stopped.
        m_DelayTimer.Update();

        if (m_ShineTimer < m_TimeToShine)
        {
            m_ShineTimer += Time.deltaTime;

            // The clamp keeps the final frame exactly on m_EndPos even when deltaTime overshoots.
            float currentTimePercent = Mathf.Clamp01(m_ShineTimer / m_TimeToShine);

            if (m_UseWorldPosition == true)
            {
                transform.position = Vector3.LerpUnclamped(
                    m_StartPos,
                    m_EndPos,
                    currentTimePercent);
            }
            else
            {
                transform.localPosition = Vector3.LerpUnclamped(
                    m_StartPos,
                    m_EndPos,
                    currentTimePercent);
            }

            if (m_Sparkle != null)
            {
                if (m_HasSparklePlayed == false
                    && currentTimePercent >= m_SparkleRatio)
                {
                    m_Sparkle.Play();
                    m_HasSparklePlayed = true;
                }
            }


            if (m_ShineTimer >= m_TimeToShine)
            {
                if (m_IsOneShot == true)
                {
                    m_CanPlay = false;
                    m_HasSparklePlayed = false;
                }
                else
                {
                    m_HasSparklePlayed = false;
                    // Looping leaves m_CanPlay set, so the object sits at m_EndPos until the
                    // random delay ends. m_OnShineDone fires again at the end of every sweep.
                    m_DelayTimer.Start(m_ShineDelay.GetRandomValue());
                }

                if (m_OnShineDone != null)
                {
                    m_OnShineDone();
                }
            }
        }
    }

    public void Initialize(AlriLix spriteTarget, Transform maskAnchor, bool loopShine = true, bool useWorldPosition = false)
    {
        Bounds meshBounds = spriteTarget.MeshRenderer.bounds;
        // Example: bounds from x 0 to 2 give a scale x of 3, so the shine starts at -1.5 and ends
        // at 3.5, just clear of the sprite on both sides.
        transform.localScale = meshBounds.size * SCALE_BUFFER_FACTOR;

        m_StartPos = spriteTarget.transform.position;
        m_StartPos.x = meshBounds.min.x - transform.localScale.x / 2;
        m_StartPos.z -= 1;
        m_EndPos = m_StartPos;
        m_EndPos.x = meshBounds.max.x + transform.localScale.x / 2;

        m_MaskAnchor = maskAnchor;
        m_OverrideTextureSize = true;
        // The mask's texture size gets 5 units of extra room on each axis beyond the sprite's
        // bounds.
        m_TextureSize = meshBounds.size + Vector3.one * SCREENSHOT_BUFFER;

        Initialize(loopShine, useWorldPosition, DEFAULT_START_DELAY);
    }

    public void Initialize(
        bool loopShine = true,
        bool useWorldPosition = false,
        float startDelay = DEFAULT_START_DELAY,
        bool updateWorldSpaceMask = false,
        bool createMask = true)
    {
        if (createMask == true)
        {
            CreateMask();
        }
        else
        {
            Refresh();
        }

        m_UseWorldPosition = useWorldPosition;
        m_UpdateWorldSpaceMask = updateWorldSpaceMask;

        if (m_UseWorldPosition == true)
        {
            transform.position = m_StartPos;
        }
        else
        {
            transform.localPosition = m_StartPos;
        }

        if (loopShine == true)
        {
            Play(false, startDelay);
        }
    }

    public void Play(bool isOneShot, float startDelay = DEFAULT_START_DELAY, System.Action onDone = null)
    {
        m_OnShineDone = onDone;

        if (m_UseWorldPosition == true)
        {
            transform.position = m_StartPos;
        }
        else
        {
            transform.localPosition = m_StartPos;
        }

        m_CanPlay = true;
        // Each Play replaces the delay completion with a reset of m_ShineTimer, and that reset
        // starts the sweep after startDelay.
        m_DelayTimer.m_OnDone = () =>
        {
            m_ShineTimer = 0;
        };
        m_IsOneShot = isOneShot;
        m_DelayTimer.Start(startDelay);
    }
}
