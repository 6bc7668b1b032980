using UnityEngine;

namespace PocketPonies.Utilities
{
  /// <summary>
  /// Render texture and screenshot helpers.
  /// </summary>
  public static class CameraUtilities
  {
    /// <summary>
    /// Makes the render texture anew when it is missing or of another size.
    /// </summary>
    public static void AssignRenderTexture(ref RenderTexture renderTexture, string textureName, int width, int height, int depth = 24)
    {
      if (renderTexture != null && renderTexture.width == width && renderTexture.height == height)
      {
        return;
      }

      if (renderTexture != null)
      {
        renderTexture.Release();
      }

      renderTexture = new RenderTexture(width, height, depth);
      renderTexture.name = textureName;
    }
  }
}
