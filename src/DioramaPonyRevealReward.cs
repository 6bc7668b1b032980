using PocketPonies.Utilities;
using UnityEngine;

/// <summary>
/// A won pony shown as a picture: a screenshot of the pony drawn on PonyRenderer, with its god rays,
/// sparkles and shine. It flies from the mystery box onto its diorama, stands in for a diorama pony
/// while the diorama completes, or highlights the pony on offer.
/// </summary>
public class DioramaPonyRevealReward : MonoBehaviour
{
    private const string SCREENSHOT_NAME = "DioramaPonyRevealReward";
    private const string SCREENSHOT_LAYER = "Screenshot";

    [SerializeField]
    private Camera m_ScreenshotCamera;
    [SerializeField]
    private Renderer m_PonyRenderer;
    [SerializeField]
    private ParticleSystem m_PonySparkles;
    [SerializeField]
    private GameObject m_GodRays;
    [SerializeField]
    private MaskedShineEffect m_ShineEffect;

    private RenderTexture m_RenderTexture;

    public Renderer PonyRenderer { get { return m_PonyRenderer; } }

    public ParticleSystem PonySparkles { get { return m_PonySparkles; } }

    public GameObject GodRays { get { return m_GodRays; } }

    public MaskedShineEffect ShineEffect { get { return m_ShineEffect; } }

    private void OnDestroy()
    {
        if (m_RenderTexture != null)
        {
            m_RenderTexture.Release();
            m_RenderTexture = null;
        }
    }

    /// <summary>
    /// Draws what lies under root, seen through the camera, onto the pony renderer.
    /// </summary>
    public void TakeScreenshot(Camera camera, Transform root, CameraUtilities.ePowerOfTwo powerOfTwo)
    {
        CameraUtilities.TakeScreenshot(camera, root, m_PonyRenderer, ref m_RenderTexture, SCREENSHOT_NAME, SCREENSHOT_LAYER, 1f, powerOfTwo);
    }

    /// <summary>
    /// The same through this reward's own camera, put in front of root at depth cameraZ.
    /// </summary>
    public void TakeScreenshot(Transform root, float cameraZ, CameraUtilities.ePowerOfTwo powerOfTwo)
    {
        Vector3 position = root.position;
        position.z = cameraZ;
        m_ScreenshotCamera.transform.position = position;
        TakeScreenshot(m_ScreenshotCamera, root, powerOfTwo);
    }
}
