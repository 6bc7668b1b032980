using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A pony's health bar: healing stops at full health, and its swap bounce plays when a new pony takes
    /// the slot.
    /// </summary>
    public class PonyHealthBar : HealthBar
    {
        [SerializeField]
        private SwapBouncyScale m_SwapBounce = null;

        public SwapBouncyScale SwapBounce { get { return m_SwapBounce; } }

        public void Heal(int amount)
        {
            SetTarget(Mathf.Min(CurrentValue + amount, MaxValue), false);
        }
    }
}
