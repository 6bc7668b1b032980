using UnityEngine;

namespace PocketPonies.Overworld.Utilities
{
  /// <summary>
  /// OverworldUtilities.MainCameraToGUICameraWorldSpace as the extension its callers use, until
  /// OverworldUtilities is brought into the build (it declares it without "this").
  /// </summary>
  public static class CameraSpaceExtensions
  {
    public static Vector2 MainCameraToGUICameraWorldSpace(this Vector3 worldSpace)
    {
      Vector2 tempScreen = CameraManager.Instance.MainCamera.WorldToScreenPoint(worldSpace);
      return CameraManager.Instance.GUICamera.ScreenToWorldPoint(tempScreen);
    }
  }
}
