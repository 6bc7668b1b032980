using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.Payoff
{
    /// <summary>
    /// What a challenge earned, gathered through the game events while it is played: each pony's XP, the
    /// currencies picked up (XP aside), and the ponies that fainted and were not revived. When the
    /// challenge ends it takes the team's slots, notes each pony's XP within its level, gives the ponies
    /// their XP and gives the currencies other than bits and gems (boosts, boxes); the payoff screen shows
    /// it all and pays the bits and gems on the top bar.
    /// </summary>
    public class ChallengePayoffDefinition
    {
        private PonySlot[] m_PonySlots = new PonySlot[0];
        private readonly Dictionary<ePocketPonyId, int> m_TotalEarnedXP = new Dictionary<ePocketPonyId, int>();
        private readonly Dictionary<ePocketPonyId, int> m_PonyXP = new Dictionary<ePocketPonyId, int>();
        private readonly Dictionary<Type, int> m_CollectedCurrency = new Dictionary<Type, int>();
        private readonly List<ePocketPonyId> m_FaintedPonies = new List<ePocketPonyId>();

        #region Properties
        public PonySlot[] PonySlots { get { return m_PonySlots; } }

        /// <summary>
        /// The XP each pony earned in the challenge.
        /// </summary>
        public Dictionary<ePocketPonyId, int> TotalEarnedXP { get { return m_TotalEarnedXP; } }

        /// <summary>
        /// Each pony's XP within its level before the challenge's was given.
        /// </summary>
        public Dictionary<ePocketPonyId, int> PonyXP { get { return m_PonyXP; } }

        public Dictionary<Type, int> CollectedCurrency { get { return m_CollectedCurrency; } }
        #endregion

        #region Public Methods
        public void RegisterGameEvents()
        {
            GameEvents.Register(GameEvent.OnXPCollected, this);
            GameEvents.Register(GameEvent.OnCurrencyCollected, this);
            GameEvents.Register(GameEvent.OnPocketPonyFainted, this);
            GameEvents.Register(GameEvent.OnPocketPonyRevived, this);
        }

        public void UnregisterGameEvents()
        {
            GameEvents.Unregister(GameEvent.OnXPCollected, this);
            GameEvents.Unregister(GameEvent.OnCurrencyCollected, this);
            GameEvents.Unregister(GameEvent.OnPocketPonyFainted, this);
            GameEvents.Unregister(GameEvent.OnPocketPonyRevived, this);
        }

        /// <summary>
        /// The challenge ended: the team's slots are kept, each pony that earned XP has its XP within its
        /// level noted and the earned XP added (a level it reaches is bought later), and the currencies the
        /// payoff does not count up are given.
        /// </summary>
        public void Complete(List<PonySlot> ponySlots)
        {
            m_PonySlots = ponySlots.ToArray();

            foreach (KeyValuePair<ePocketPonyId, int> earned in m_TotalEarnedXP)
            {
                PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(earned.Key);
                int levelXP = progression.TotalExp - Singleton<PocketPonyLevellingManager>.Instance.GetXpForLevel(progression.Level);
                m_PonyXP[earned.Key] = levelXP;
                progression.SetLevel(progression.Level, levelXP + earned.Value);
                progression.Save();
            }

            foreach (KeyValuePair<Type, int> currency in m_CollectedCurrency)
            {
                if (currency.Key != typeof(BitCurrency) && currency.Key != typeof(GemCurrency))
                {
                    PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.ChallengePayoff, currency.Value, currency.Key);
                }
            }
        }

        /// <summary>
        /// The ponies that fainted and were not revived rest from the end of the challenge.
        /// </summary>
        public void SetFatigue()
        {
            for (int i = 0; i < m_FaintedPonies.Count; i++)
            {
                Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(m_FaintedPonies[i]).SetFatigue();
            }
        }
        #endregion

        #region Events
        private void OnXPCollected(object sender, params object[] args)
        {
            PonyController pony = sender as PonyController;
            if (pony != null && pony.Exists)
            {
                int xp;
                m_TotalEarnedXP.TryGetValue(pony.PonyId, out xp);
                m_TotalEarnedXP[pony.PonyId] = xp + (int)args[0];
            }
        }

        private void OnCurrencyCollected(object sender, params object[] args)
        {
            Type currencyType = sender as Type;
            if (currencyType != null && currencyType != typeof(XPCurrency))
            {
                int amount;
                m_CollectedCurrency.TryGetValue(currencyType, out amount);
                m_CollectedCurrency[currencyType] = amount + Mathf.FloorToInt((float)args[0]);
            }
        }

        private void OnPocketPonyFainted(object sender, params object[] args)
        {
            PonyController pony = sender as PonyController;
            if (pony != null && !m_FaintedPonies.Contains(pony.PonyId))
            {
                m_FaintedPonies.Add(pony.PonyId);
            }
        }

        private void OnPocketPonyRevived(object sender, params object[] args)
        {
            PonyController pony = sender as PonyController;
            if (pony != null)
            {
                m_FaintedPonies.Remove(pony.PonyId);
            }
        }
        #endregion
    }
}
