using UnityEngine;

/// <summary>
/// Unity 3's SetActiveRecursively for the flow code: activating or deactivating an object also does its children.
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
}
