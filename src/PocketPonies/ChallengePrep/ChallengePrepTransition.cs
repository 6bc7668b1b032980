using System;
using System.Collections;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Moves the prep panel between the pony selection and the boost selection (the boost shelf up by
    /// the boosts offset) over the duration, then tells whether the boosts are showing. For the slot
    /// upsell the panel moves the same way but the boost shelf stays hidden.
    /// </summary>
    public class ChallengePrepTransition : MonoBehaviour
    {
        [SerializeField] private Transform m_Panel = null;
        [SerializeField] private GameObject m_BoostShelf = null;
        [SerializeField] private Vector3 m_BoostsOffset = new Vector3(0f, 400f, 0f);
        [SerializeField] private float m_Duration = 0.5f;

        private Vector3 m_PoniesPosition;
        private Action<bool> m_OnPanelAnimationComplete;
        private Coroutine m_Move;

        private Transform Panel { get { return m_Panel != null ? m_Panel : transform; } }

        /// <summary>
        /// The panel's place now is the pony selection's.
        /// </summary>
        public void Initialize()
        {
            m_PoniesPosition = Panel.localPosition;
        }

        public void RegisterToPanelAnimation(Action<bool> onPanelAnimationComplete)
        {
            m_OnPanelAnimationComplete += onPanelAnimationComplete;
        }

        public void Play(bool isShowingBoosts, bool isUpsell)
        {
            if (m_BoostShelf != null)
            {
                m_BoostShelf.SetActive(isShowingBoosts && !isUpsell);
            }

            if (m_Move != null)
            {
                StopCoroutine(m_Move);
            }
            m_Move = StartCoroutine(Move(isShowingBoosts));
        }

        private IEnumerator Move(bool isShowingBoosts)
        {
            Vector3 from = Panel.localPosition;
            Vector3 to = isShowingBoosts ? m_PoniesPosition + m_BoostsOffset : m_PoniesPosition;
            for (float time = 0f; time < m_Duration; time += Time.deltaTime)
            {
                Panel.localPosition = Vector3.Lerp(from, to, time / m_Duration);
                yield return null;
            }
            Panel.localPosition = to;
            m_Move = null;

            if (m_OnPanelAnimationComplete != null)
            {
                m_OnPanelAnimationComplete(isShowingBoosts);
            }
        }
    }
}
