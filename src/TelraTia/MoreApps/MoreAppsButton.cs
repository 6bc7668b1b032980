using UnityEngine;

namespace TelraTia.MoreApps
{
    /// <summary>
    /// The more apps button a screen shows, for its placement.
    /// </summary>
    public class MoreAppsButton : MonoBehaviour
    {
        public string Placement { get; set; }
    }
}
