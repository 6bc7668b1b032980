using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The look of a location's board (a prefab per location): its belts, the pony slots' bases in the
    /// ponies' element colours, its music (a master's challenge plays the master track instead) and its
    /// turn timer.
    /// </summary>
    public class BoardVisuals : MonoBehaviour
    {
        [SerializeField]
        private List<ConveyorBelt> m_Belts = new List<ConveyorBelt>();
        [SerializeField]
        private List<AlriLix> m_SlotBases = new List<AlriLix>();
        [SerializeField]
        private AudioClip m_Music = null;

        public List<ConveyorBelt> Belts { get { return m_Belts; } }

        public void Initialize(List<string> ponyIds, AudioClip masterMusic)
        {
            for (int i = 0; i < m_SlotBases.Count && i < ponyIds.Count; ++i)
            {
                PocketPonyData ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyIds[i]);
                eElementId.SetMultiRampColor(ponyData != null ? ponyData.Element : eElementId.NONE, m_SlotBases[i]);
            }

            AudioManager.Instance.PlayMusic(masterMusic != null ? masterMusic : m_Music, true);
        }

        /// <summary>
        /// Scrolls every belt by that distance.
        /// </summary>
        public void Move(float distance)
        {
            for (int i = 0; i < m_Belts.Count; ++i)
            {
                m_Belts[i].Move(distance);
            }
        }
    }
}
