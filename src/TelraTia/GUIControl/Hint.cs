using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.GUIControl
{
    /// <summary>
    /// A hint that HintManager keeps in its pool: it is set up by its InitHint, then plays its
    /// animation the asked number of times with a delay between plays, and calls its done action.
    /// </summary>
    public abstract class Hint : MonoBehaviour
    {
        #region Fields
        protected string m_HintID;
        protected int m_NumberRepetitions;
        protected float m_Delay;
        protected Action m_OnHintDone;
        private bool m_IsPlayingHint;
        #endregion

        #region Properties
        public string HintID
        {
            get { return m_HintID; }
        }

        public bool IsPlayingHint
        {
            get { return m_IsPlayingHint; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts the hint, from the start if it was already playing.
        /// </summary>
        public void PlayHint()
        {
            StopAllCoroutines();
            m_IsPlayingHint = true;
            gameObject.SetActive(true);
            StartCoroutine(PlayRoutine());
        }

        /// <summary>
        /// Stops the hint at once, without its done action.
        /// </summary>
        public virtual void ForceStopHint()
        {
            Hide();
        }
        #endregion

        #region Protected Methods
        protected void Init(string ID, Vector3 position, int numberRepetitions, float delay, Action onHintDone, string layer)
        {
            m_HintID = ID;
            m_NumberRepetitions = numberRepetitions;
            m_Delay = delay;
            m_OnHintDone = onHintDone;
            gameObject.layer = LayerMask.NameToLayer(layer);
            transform.position = position;
        }

        /// <summary>
        /// Plays the animation numberRepetitions times (0 or less: until stopped), waiting the delay
        /// between plays, then ends the hint.
        /// </summary>
        protected virtual IEnumerator PlayRoutine()
        {
            for (int played = 0; m_NumberRepetitions <= 0 || played < m_NumberRepetitions; played++)
            {
                if (played > 0)
                {
                    yield return new WaitForSeconds(m_Delay);
                }
                yield return PlayOnce();
            }
            EndHint();
        }

        /// <summary>
        /// One play of the hint's animation.
        /// </summary>
        protected abstract IEnumerator PlayOnce();

        /// <summary>
        /// Calls step each frame with the ratio of the duration spent, ending with 1.
        /// </summary>
        protected IEnumerator Animate(float duration, Action<float> step)
        {
            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                step(time / duration);
                yield return null;
            }
            step(1f);
        }

        /// <summary>
        /// Hides the hint and calls its done action once.
        /// </summary>
        protected void EndHint()
        {
            Hide();
            Action onDone = m_OnHintDone;
            m_OnHintDone = null;
            if (onDone != null)
            {
                onDone();
            }
        }

        private void Hide()
        {
            StopAllCoroutines();
            m_IsPlayingHint = false;
            gameObject.SetActive(false);
        }
        #endregion
    }
}
