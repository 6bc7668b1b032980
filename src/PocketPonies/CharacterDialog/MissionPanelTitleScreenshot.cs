using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// A mission panel title drawn once into a texture that the panels show, rather than each panel drawing
  /// its own text.
  /// </summary>
  public class MissionPanelTitleScreenshot : MonoBehaviour
  {
    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private Transform m_Title;
    [SerializeField]
    private Renderer m_Target;

    private RenderTexture m_RenderTexture;

    public void Initialize()
    {
      CameraUtilities.TakeScreenshot(m_Camera, m_Title, m_Target, ref m_RenderTexture, name, "Screenshot");
    }
  }
}
