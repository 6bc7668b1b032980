using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A location's animated background: readied when the location loads, played once it shows.
    /// </summary>
    public class LocationBackgroundController : MonoBehaviour
    {
        [SerializeField]
        private TimelineAnimationStarter m_Timeline;

        public void Initialize()
        {
            m_Timeline.PrewarmEvents();
        }

        public void StartPlaying()
        {
            m_Timeline.Play();
        }
    }
}
