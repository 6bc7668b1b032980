using System;
using System.Collections;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Brings the slot upsell in once the prep panel has moved (its intro starts after the intro
    /// delay), and out again (the exit takes the outro time).
    /// </summary>
    public class ChallengePrepUpsellTransition : MonoBehaviour
    {
        [SerializeField] private float m_IntroDelay = 0.5f;
        [SerializeField] private float m_OutroTime = 0.3f;

        public void Initialize(Action onIntro)
        {
            StartCoroutine(CallAfter(m_IntroDelay, onIntro));
        }

        public void FinishUpsell(Action onComplete)
        {
            StartCoroutine(CallAfter(m_OutroTime, onComplete));
        }

        private IEnumerator CallAfter(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
