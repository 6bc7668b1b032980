using System;
using UnityEngine;

namespace TelraTia.MoreApps
{
    /// <summary>
    /// The "more apps" cross-promotion: a screen shows its button for a placement, made from the button's
    /// prefab under the screen (once; a prefab the build does not hold shows nothing). OnMoreAppsFinished is
    /// raised when the more apps page the button opens is closed.
    /// </summary>
    public class MoreAppsManager : Singleton<MoreAppsManager>
    {
        public event Action OnMoreAppsFinished;

        public void ShowMoreAppsButton(string placement, string prefabPath, Transform parent)
        {
            if (parent.GetComponentInChildren<MoreAppsButton>() != null)
            {
                return;
            }

            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            if (prefab != null)
            {
                UnityEngine.Object.Instantiate(prefab, parent).GetComponentInChildren<MoreAppsButton>().Placement = placement;
            }
        }
    }
}
