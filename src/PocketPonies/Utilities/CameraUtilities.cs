using System.Collections.Generic;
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

    /// <summary>
    /// Renders only the given renderers (moved to the named layer for the moment) through the camera
    /// into a render texture of the camera's size, and shows that texture on the target renderer.
    /// The camera is left drawing into the texture.
    /// </summary>
    public static void TakeScreenshot(Camera camera, List<Renderer> renderers, Renderer target, ref RenderTexture renderTexture, string textureName, string layerName)
    {
      camera.targetTexture = null;
      AssignRenderTexture(ref renderTexture, textureName, camera.pixelWidth, camera.pixelHeight);

      int layer = LayerMask.NameToLayer(layerName);
      int[] layers = new int[renderers.Count];
      for (int i = 0; i < renderers.Count; i++)
      {
        layers[i] = renderers[i].gameObject.layer;
        renderers[i].gameObject.layer = layer;
      }

      int cullingMask = camera.cullingMask;
      camera.cullingMask = 1 << layer;
      camera.targetTexture = renderTexture;
      camera.Render();
      camera.cullingMask = cullingMask;

      for (int i = 0; i < renderers.Count; i++)
      {
        renderers[i].gameObject.layer = layers[i];
      }
      target.material.mainTexture = renderTexture;
    }
  }
}
