using System;
using System.Collections.Generic;

namespace PocketPonies.Challenge.Payoff.StateMachine
{
    /// <summary>
    /// The rewards: the bits and gems picked up are paid (once, counted up on the top bar) and each pony's XP
    /// bar fills with its earned XP (at once after a skip); once all are full, the end. (A resumed payoff has
    /// no bits or gems left to pay.)
    /// </summary>
    public class PayoffRewardsState : PayoffState
    {
        private bool m_HasPaidCurrency;

        protected override ePayoffStateId Id { get { return ePayoffStateId.REWARDS_STATE; } }

        public override void OnBegin()
        {
            base.OnBegin();

            if (!m_HasPaidCurrency)
            {
                m_HasPaidCurrency = true;
                PayCurrency(m_PayoffContext.PayoffDefinition.CollectedCurrency);
            }

            if (m_PayoffContext.CompletedPonies >= m_PayoffContext.Ponies.Count)
            {
                GoTo(ePayoffStateId.END_STATE);
                return;
            }

            m_PayoffContext.OnAllPedestalsDoneCallback += OnAllPedestalsDone;
            for (int i = 0; i < m_PayoffContext.Ponies.Count; i++)
            {
                m_PayoffContext.Ponies[i].Play(m_PayoffContext.IsSkipped);
            }
        }

        public override void OnEnd()
        {
            m_PayoffContext.OnAllPedestalsDoneCallback -= OnAllPedestalsDone;
            base.OnEnd();
        }

        private void OnAllPedestalsDone()
        {
            GoTo(ePayoffStateId.END_STATE);
        }

        private void PayCurrency(Dictionary<Type, int> collectedCurrency)
        {
            foreach (KeyValuePair<Type, int> currency in collectedCurrency)
            {
                if (currency.Key == typeof(BitCurrency))
                {
                    SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.ChallengePayoff, currency.Value);
                }
                else if (currency.Key == typeof(GemCurrency))
                {
                    SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.ChallengePayoff, currency.Value);
                }
            }
        }
    }
}
