using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The scene parts of a location: its animated background.
    /// </summary>
    public class LocationInfo : MonoBehaviour
    {
        [SerializeField]
        private LocationBackgroundController m_BackgroundController;

        public LocationBackgroundController BackgroundController { get { return m_BackgroundController; } }
    }
}
