using UnityStandardAssets.ImageEffects;
using UnityEngine;
using PocketPonies.Utilities;
using UnityEngine.UI;
using TelraTia.Extensions;

/// <summary>
/// Renders the TextMesh alone into a render texture with a dedicated camera, blurs it, and shows
/// that texture on a quad placed just behind the text as its outline.
/// </summary>
public class TextOutline : LocalizedText
{
    /// <summary>
    /// The camera sits 5 units in front of the text's bounds centre, looking along +z, so with a
    /// far clip of 10 it covers 5 units either side of the text.
    /// </summary>
    private static readonly Vector3 CAMERA_OFFSET = new Vector3(0, 0, -5);

    private static readonly string TEXT_OUTLINE_LAYER_NAME = "TextOutline";

    private const float CAMERA_FAR_CLIPPING = 10;

    private const int BLUR_DOWNSAMPLE = 0;

    private const float BLUR_SIZE = 2;

    private const float DEFAULT_FONT_SIZE = 48;

    private const float DEFAULT_CHAR_SIZE = 10;

    private const int BLUR_ITERATIONS = 1;

    private const int DEFAULT_RT_SIZE = 512;

    /// <summary>
    /// Small z push so the outline quad sits just behind the text and doesn't z-fight with it.
    /// </summary>
    private static readonly Vector3 RENDERER_OFFSET = new Vector3(0, 0, 0.001f);

    #region COMPONENT VARIABLES

    [Header("Outline Components")]
    [SerializeField]
    private Color m_OutlineColor = Color.white;

    [SerializeField]
    protected Renderer m_OutlineRenderer = null;
    
    [SerializeField]
    private float m_Padding = 0.1f;

    [SerializeField]
    private Camera m_OutlineCamera = null;

    [SerializeField]
    private Vector3 m_RendererOffset = RENDERER_OFFSET;

    [SerializeField]
    private bool m_KeepLocalBlurValues = false;
    
    private TextMesh m_Text;
    
    private Renderer m_TextRenderer;
    
    private RenderTexture m_RenderTexture;

    private MeshFilter m_MeshFilter;

    private Mesh m_OutlineMesh;

    private Color32[] m_MeshColors;

    private Material m_OutlineMaterial;

    private BlurOptimized m_Blur;

    #endregion

    #region PUBLIC PROPERTIES

    public TextMesh Text
    {
        get
        {
            if (m_Text == null)
            {
                m_Text = GetComponent<TextMesh>();
            }
            return m_Text;
        }
    }
    
    public Renderer TextRenderer
    {
        get
        {
            if (m_TextRenderer == null)
            {
                m_TextRenderer = GetComponent<Renderer>();
            }
            return m_TextRenderer;
        }
    }
    
    public Color OutlineColor
    {
        get { return m_OutlineColor; }
        set
        {
            m_OutlineColor = value;

            UpdateOutlineColor();
        }
    }

    public Material OutlineMaterial { get { return m_OutlineMaterial; } }

    public BlurOptimized Blur
    {
        get
        {
            if (m_Blur == null)
            {
                m_Blur = GetComponentInChildren<BlurOptimized>();
            }
            return m_Blur;
        }
    }

    #endregion

    protected virtual void Awake()
    {
         // The camera must not hold a target texture outside CreateOutline; it is only assigned
         // for the single manual Render call and cleared again afterwards.
         m_OutlineCamera.targetTexture = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Releases the render texture and destroys the material and mesh copies made in
        // CreateOutline, which Unity does not free with the component.
        Clean();
    }

    /// <summary>
    /// Update the entire outline using both the TextMesh outline and your desired text color
    /// </summary>
    public void SetOutlineProperties(Color textColor, Color outlineColor, float padding)
    {
        SetOutlineProperties(textColor, outlineColor);

        // Padding is stored after the color update, so it only takes effect on the next
        // CreateOutline call.
        m_Padding = padding;
    }

    /// <summary>
    /// Update the entire outline using both the TextMesh outline and your desired text color
    /// </summary>
    public void SetOutlineProperties(Color textColor, Color outlineColor)
    {
        Text.color = textColor;

        OutlineColor = outlineColor;
    }
    
    /// <summary>
    /// Refreshes the text on the TextMesh and updates the outline accordingly
    /// </summary>
    public override void RefreshText()
    {
        base.RefreshText();

        CreateOutline();
    }

    public override void UpdateText(string text)
    {
        base.UpdateText(text);

        CreateOutline();
    }

    /// <summary>
    /// Creates the outline using the following steps:
    /// 1. Use the renderer to determine the padding and size to determine the camera's orthographic size and aspect ratio
    /// 2. Use the renderer's dimensions to determine the outline quad's position and size
    /// 3. Create a new camera view and render texture
    /// 4. Create a new GameObject at the same position as the renderer with the outline color and scaled appropriately
    /// </summary>
    protected virtual void CreateOutline()
    {
        if (Text != null && TextRenderer != null && m_OutlineRenderer != null)
        {
            // Forces a normal font style before the bounds are read, so the measured size and the
            // rendered outline match the plain glyphs.
            m_Text.fontStyle = FontStyle.Normal;

            //Bounds are the (world space) bounding box that surrounds the text mesh.
            //This checks the m_TextRenderer (as opposed to muscling through the openGL)
            //because weren't about to access the mesh itself.
            float width = m_TextRenderer.bounds.size.x;
            float height = m_TextRenderer.bounds.size.y;

            // Padding is a fraction of the text size: with 0.1, text 4 units wide gets a 4.4-unit
            // quad and camera view.
            float textQuadWidth = width * (1f + m_Padding);
            float textQuadHeight = height * (1f + m_Padding);

            // Empty text or zero-size bounds leave nothing to render, so the outline is left as it
            // was.
            if (textQuadWidth <= 0 || textQuadHeight <= 0)
            {
                return;
            }

            //Set this game object to be on the Text Outline layer so the text outline camera will see it and draw it to a Render Texture.
            int originalLayerMask = m_Text.gameObject.layer;
            // The layer must be switched before Render and restored afterwards, otherwise the
            // outline camera's culling mask would not pick up the text.
            m_Text.gameObject.layer = LayerMask.NameToLayer(TEXT_OUTLINE_LAYER_NAME);

            //Size our render texture to fit the text, rounding to the closest power of two.
            //Use 128 as a minimum size since that's what we populate materials with.
            int scaledWidth = Mathf.Max(Mathf.ClosestPowerOfTwo((int)width), 128);
            // Sizes come from world-space bounds truncated to int, so small text falls to the 128
            // floor; e.g. width 300 gives 256, width 40 gives 128.
            int scaledHeight = Mathf.Max(Mathf.ClosestPowerOfTwo((int)height), 128);

            // The render texture is only rebuilt when its size changes, so repeated text updates
            // at the same size reuse it.
            if (m_RenderTexture == null || scaledWidth != m_RenderTexture.width || scaledHeight != m_RenderTexture.height)
            {
                //Create a render texture to draw the Text Outline camera's view to.
                CameraUtilities.AssignRenderTexture(ref m_RenderTexture, "TextOutline", scaledWidth, scaledHeight, 0);
            }

            //Create a copy of the material on the renderer so we can adjust the texture - otherwise the texture 
            //setting we do on the source material will be /permanent/ on the source, regardless of play/edit mode.
            //We keep a reference to the source material and only create one instance at a time, since subsequent calls
            //to Instantiate on a Material just return the same material again.
            if (m_OutlineMaterial == null)
            {
                // The material and mesh are copied once and reused; Clean destroys both copies.
                m_OutlineMaterial = Instantiate(m_OutlineRenderer.sharedMaterial);

                m_OutlineRenderer.sharedMaterial = m_OutlineMaterial;
            }

            //Adjust the material's texture to be the render texture, which will carry the gaussian blur's image.
            m_OutlineRenderer.sharedMaterial.mainTexture = m_RenderTexture;

            //Put render results into render texture
            m_OutlineCamera.targetTexture = m_RenderTexture;

            //Move renderer to text position and scale it to match the text size
            m_OutlineRenderer.transform.position = m_TextRenderer.bounds.center + m_RendererOffset;

            // Lossy scale sets the world-space size, so the quad matches the padded text size
            // whatever its parents are scaled by.
            m_OutlineRenderer.transform.SetLossyScale(new Vector3(textQuadWidth, textQuadHeight, 1));

            //If we haven't already duplicated our mesh, do it now
            if (m_OutlineMesh == null)
            {
                m_MeshFilter = m_OutlineRenderer.GetComponent<MeshFilter>();

                m_OutlineMesh = Instantiate(m_MeshFilter.sharedMesh);

                m_MeshFilter.sharedMesh = m_OutlineMesh;

                // One color per vertex of the copied mesh; UpdateOutlineColor fills this buffer
                // and writes it back.
                m_MeshColors = new Color32[m_OutlineMesh.vertexCount];
            }

            //Update outline color
            UpdateOutlineColor();

            //Move camera to text position
            m_OutlineCamera.transform.position = m_TextRenderer.bounds.center + CAMERA_OFFSET;

            //Update the far clipping plane
            m_OutlineCamera.farClipPlane = CAMERA_FAR_CLIPPING;

            //By default, the orthographic size is half the camera view vertically.
            m_OutlineCamera.orthographicSize = textQuadHeight / 2;

            //Get the ratio of width to height and make sure the camera fits that ratio.
            //For example, 16:9 wide aspect results in approximately 1.777,
            //                but 4:3 tall results in approximately 0.75.
            m_OutlineCamera.aspect = textQuadWidth / textQuadHeight;

            //Only render the Text Outline layer so the main camera doesn't also see the TextMesh component (which would obscure the view).
            m_OutlineCamera.cullingMask = 1 << LayerMask.NameToLayer(TEXT_OUTLINE_LAYER_NAME);

            // A clear background keeps everything outside the glyphs transparent, so only the
            // blurred text shape shows on the quad.
            m_OutlineCamera.backgroundColor = Color.clear;

            // The blur is scaled before Render so that this frame's render already uses it.
            UpdateBlurValues(m_Text.characterSize, m_Text.fontSize, scaledWidth);

            m_OutlineCamera.Render();

            // Cleared so the camera never renders into the texture again until the next
            // CreateOutline.
            m_OutlineCamera.targetTexture = null;

            m_Text.gameObject.layer = originalLayerMask;
        }
    }

    /// <summary>
    /// Clean up all instantiated objects
    /// </summary>
    protected virtual void Clean()
    {
        if (m_RenderTexture != null)
        {
            m_RenderTexture.Release();

            m_RenderTexture = null;
        }

        if (m_OutlineMaterial != null)
        {
            Destroy(m_OutlineMaterial);

            m_OutlineMaterial = null;

            m_OutlineRenderer.sharedMaterial = null;
        }

        if (m_OutlineMesh != null)
        {
            Destroy(m_OutlineMesh);

            m_OutlineMesh = null;

            m_MeshFilter.sharedMesh = null;
        }
    }

    /// <summary>
    /// Update the blur amount based on character size and RT.width
    /// This is an adhoc solution found from trial and error across scale, fontsize and padding
    /// </summary>
    private void UpdateBlurValues(float characterSize, int fontSize, float rtWidth)
    {
        if (m_KeepLocalBlurValues)
        {
            return;
        }

        if (m_Blur == null)
        {
            // The lookup repeats the Blur property getter; the result is cached in m_Blur.
            m_Blur = GetComponentInChildren<BlurOptimized>();
        }

        if (m_Blur != null)
        {
            m_Blur.downsample = BLUR_DOWNSAMPLE;
            // Blur scales linearly with font and character size against the 48/10 baseline; e.g.
            // font size 96 at character size 10 gives a blurSize of 4.
            m_Blur.blurSize = BLUR_SIZE * (fontSize / DEFAULT_FONT_SIZE) * (characterSize / DEFAULT_CHAR_SIZE);
            // One iteration per 512 texels of width, rounded up: widths of 128 and 512 give 1 and
            // 1024 gives 2.
            m_Blur.blurIterations = Mathf.CeilToInt(BLUR_ITERATIONS * (rtWidth / DEFAULT_RT_SIZE));
        }
    }

    /// <summary>
    /// Applies the outline color to the vertex colors of the outline mesh
    /// </summary>
    private void UpdateOutlineColor()
    {
        if (m_OutlineMesh != null)
        {
            for (var i = 0; i < m_MeshColors.Length; i++)
            {
                m_MeshColors[i] = m_OutlineColor;
            }

            // colors32 must be assigned again for the mesh to pick up changes made to the array.
            m_OutlineMesh.colors32 = m_MeshColors;
        }
    }
}
