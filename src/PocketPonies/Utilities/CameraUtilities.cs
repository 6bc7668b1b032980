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
    public static void AssignRenderTexture(ref RenderTexture renderTexture, string textureName, int width, int height, int depth = 24, RenderTextureFormat format = RenderTextureFormat.Default)
    {
      if (renderTexture != null && renderTexture.width == width && renderTexture.height == height)
      {
        return;
      }

      if (renderTexture != null)
      {
        renderTexture.Release();
      }

      renderTexture = new RenderTexture(width, height, depth, format);
      renderTexture.name = textureName;
    }

    private const string SCREENSHOT_NAME = "Screenshot";
    private const string SCREENSHOT_LAYER = "Screenshot";

    /// <summary>
    /// How a screenshot's size is rounded to a power of two: not at all, to the closest, to the next one up.
    /// </summary>
    public enum ePowerOfTwo
    {
      NONE,
      CLOSEST,
      HIGHER
    }

    /// <summary>
    /// Renders only the given renderers (moved to the named layer for the moment) through the camera
    /// into a render texture of the camera's size, and shows that texture on the target renderer.
    /// The camera is left drawing into the texture.
    /// </summary>
    public static void TakeScreenshot(Camera camera, List<Renderer> renderers, Renderer target, ref RenderTexture renderTexture, string textureName = SCREENSHOT_NAME, string layerName = SCREENSHOT_LAYER)
    {
      camera.targetTexture = null;
      AssignRenderTexture(ref renderTexture, textureName, camera.pixelWidth, camera.pixelHeight);
      Render(camera, renderers, target, renderTexture, layerName);
    }

    /// <summary>
    /// The same for every renderer under root but the ignored ones, into a texture (of the format) of the
    /// camera's size times scale, rounded to a power of two as asked, shown through the target's texture
    /// property.
    /// </summary>
    public static void TakeScreenshot(Camera camera, Transform root, Renderer target, ref RenderTexture renderTexture, string textureName, string layerName,
                                      float scale = 1f, ePowerOfTwo powerOfTwo = ePowerOfTwo.NONE, string textureProperty = "_MainTex",
                                      List<Renderer> ignoredRenderers = null, RenderTextureFormat format = RenderTextureFormat.Default)
    {
      camera.targetTexture = null;
      AssignRenderTexture(ref renderTexture, textureName, Size(camera.pixelWidth * scale, powerOfTwo), Size(camera.pixelHeight * scale, powerOfTwo), 24, format);
      List<Renderer> renderers = new List<Renderer>(root.GetComponentsInChildren<Renderer>());
      if (ignoredRenderers != null)
      {
        renderers.RemoveAll(ignoredRenderers.Contains);
      }
      Render(camera, renderers, target, renderTexture, layerName, textureProperty);
    }

    private static int Size(float size, ePowerOfTwo powerOfTwo)
    {
      int rounded = Mathf.Max(1, Mathf.RoundToInt(size));
      if (powerOfTwo == ePowerOfTwo.NONE)
      {
        return rounded;
      }

      int higher = 1;
      while (higher < rounded)
      {
        higher *= 2;
      }
      // The closest of the power below and the one above (the one above on a tie).
      return powerOfTwo == ePowerOfTwo.CLOSEST && rounded - higher / 2 < higher - rounded ? higher / 2 : higher;
    }

    private static void Render(Camera camera, List<Renderer> renderers, Renderer target, RenderTexture renderTexture, string layerName, string textureProperty = "_MainTex")
    {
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
      target.material.SetTexture(textureProperty, renderTexture);
    }

    /// <summary>
    /// Puts the main camera back at its rest place, where a screen expects it (the map scrolls it away).
    /// </summary>
    public static void ResetCamera()
    {
      CameraManager.Instance.MainCamera.transform.localPosition = CameraManager.CAMERA_REST_POSITION;
    }
  }
}
