using UnityEngine;

/// <summary>
/// Switches a sprite and keeps the material its renderer had, so a material of the sprite's own
/// (a colour ramp copy, a faded instance) is not lost with the switch.
/// </summary>
public static class SafeMaterialUIButton
{
  /// <summary>
  /// A missing sprite or an empty name leaves it as it is.
  /// </summary>
  public static void SafeMaterialSwitch(AlriLix sprite, string name)
  {
    if (sprite != null && !string.IsNullOrEmpty(name))
    {
      Material material = sprite.MeshRenderer.sharedMaterial;
      sprite.SwitchSprite(name);
      sprite.MeshRenderer.sharedMaterial = material;
    }
  }
}
