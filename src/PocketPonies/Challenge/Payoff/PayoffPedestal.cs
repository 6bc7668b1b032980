using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.Payoff
{
    /// <summary>
    /// A pony of the team on the payoff screen: the pony, and its XP bar filling from the XP it had within
    /// its level to that plus the XP it earned. It is done once the bar is full to it (an empty slot is
    /// hidden and done at once); the fill can pause with the screen.
    /// </summary>
    public class PayoffPedestal : MonoBehaviour
    {
        [SerializeField]
        private DisplayPony m_Pony;

        [SerializeField]
        private XPBar m_XPBar;

        private int m_TargetXP;
        private Action m_OnDone;
        private bool m_IsPlaying;
        private bool m_IsDone;

        public DisplayPony Pony { get { return m_Pony; } }

        public void Initialize(ePocketPonyId ponyId, Dictionary<Material, Material> sharedMaterials, int earnedXP, int previousXP, Action onDone)
        {
            m_OnDone = onDone;
            m_IsPlaying = false;
            m_IsDone = false;

            if (ponyId == ePocketPonyId.NONE)
            {
                gameObject.SetActive(false);
                return;
            }

            m_Pony.Initialize(ponyId, sharedMaterials);
            m_TargetXP = previousXP + earnedXP;
            m_XPBar.Initialize(m_Pony.Level, m_Pony.EarnsDoubleXP, m_Pony.IsMaxLevel, m_Pony.RequiredXP - m_Pony.PreviousRequiredXP, OnXPFilled);
            m_XPBar.UpdateColour(m_Pony.Element, sharedMaterials);
            m_XPBar.SetTarget(previousXP, true);
        }

        /// <summary>
        /// Fills the bar with the earned XP (at once when immediate); a bar filling already is finished at
        /// once when immediate.
        /// </summary>
        public void Play(bool immediate)
        {
            if (m_IsDone || (m_IsPlaying && !immediate))
            {
                return;
            }

            m_IsPlaying = true;
            if (!gameObject.activeSelf)
            {
                OnXPFilled();
                return;
            }

            m_XPBar.enabled = true;
            m_XPBar.SetTarget(m_TargetXP, immediate);
        }

        public void Pause()
        {
            m_XPBar.enabled = false;
        }

        public void Resume()
        {
            m_XPBar.enabled = true;
        }

        private void OnXPFilled()
        {
            if (m_IsPlaying && !m_IsDone)
            {
                m_IsDone = true;
                m_OnDone();
            }
        }
    }
}
