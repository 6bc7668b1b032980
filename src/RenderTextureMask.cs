using UnityEngine;

/// <summary>
/// Masks this object's picture with a render texture of what lies around the mask anchor.
/// CreateMask makes the texture (sized from the renderer's bounds, or from m_TextureSize when
/// overridden, in the pixels they cover on the screen) and hands it to the material; Refresh
/// renders it again, each frame when m_UpdateWorldSpaceMask is set. The picture itself needs a
/// device: here the texture stays blank.
/// </summary>
public class RenderTextureMask : MonoBehaviour
{
    private const string MASK_TEXTURE_PROPERTY = "_MaskTex";

    [Header("Mask")]
    [SerializeField]
    protected Transform m_MaskAnchor = null;
    [SerializeField]
    protected bool m_OverrideTextureSize = false;
    [SerializeField]
    protected Vector3 m_TextureSize = Vector3.one;
    [SerializeField]
    protected bool m_UpdateWorldSpaceMask = false;

    private RenderTexture m_MaskTexture;

    protected void LateUpdate()
    {
        if (m_UpdateWorldSpaceMask)
        {
            Refresh();
        }
    }

    public void CreateMask()
    {
        if (m_MaskTexture != null)
        {
            m_MaskTexture.Release();
        }

        Renderer maskRenderer = GetComponent<Renderer>();
        Vector3 size = m_OverrideTextureSize || maskRenderer == null ? m_TextureSize : maskRenderer.bounds.size;
        // The pixels a unit covers on the screen, as the main camera sees the world.
        float pixelsPerUnit = Screen.height / (2f * CameraManager.Instance.MainCamera.orthographicSize);
        m_MaskTexture = new RenderTexture(Mathf.Max(1, Mathf.CeilToInt(size.x * pixelsPerUnit)), Mathf.Max(1, Mathf.CeilToInt(size.y * pixelsPerUnit)), 0);
        m_MaskTexture.Create();
        Refresh();
    }

    public void Refresh()
    {
        Renderer maskRenderer = GetComponent<Renderer>();
        if (m_MaskTexture != null && m_MaskAnchor != null && maskRenderer != null)
        {
            maskRenderer.material.SetTexture(MASK_TEXTURE_PROPERTY, m_MaskTexture);
        }
    }
}
