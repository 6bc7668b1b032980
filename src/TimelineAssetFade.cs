using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A timeline fade of a set of renderers: their alpha follows the fade.
/// </summary>
public class TimelineAssetFade : TimelineBaseFadeEvent
{
  [SerializeField]
  private List<Renderer> m_Renderers = new List<Renderer>();

  protected override void OnFadeUpdate(float alpha)
  {
    foreach (Renderer fadedRenderer in m_Renderers)
    {
      Color color = fadedRenderer.material.color;
      color.a = alpha;
      fadedRenderer.material.color = color;
    }
  }
}
