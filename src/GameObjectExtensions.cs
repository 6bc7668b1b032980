using UnityEngine;

/// <summary>
/// Unity 3's SetActiveRecursively for the flow code: activating or deactivating an object also does its children;
/// and moving an object with all its children to a layer.
/// </summary>
public static class GameObjectExtensions
{
  public static void SetActiveRecursivelyPre4(this GameObject gameObject, bool state)
  {
    foreach (Transform child in gameObject.transform)
    {
      child.gameObject.SetActiveRecursivelyPre4(state);
    }

    gameObject.SetActive(state);
  }

  public static void ChangeLayersRecursively(this GameObject gameObject, string layerName)
  {
    gameObject.ChangeLayersRecursively(LayerMask.NameToLayer(layerName));
  }

  public static void ChangeLayersRecursively(this GameObject gameObject, int layer)
  {
    gameObject.layer = layer;
    foreach (Transform child in gameObject.transform)
    {
      child.gameObject.ChangeLayersRecursively(layer);
    }
  }
}
