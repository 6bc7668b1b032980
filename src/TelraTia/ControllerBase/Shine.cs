using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.ControllerBase
{
    /// <summary>
    /// A gleam that sweeps once over its object: shown for its duration after a delay, then hidden, and the
    /// caller is told it is done.
    /// </summary>
    public class Shine : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Gleam = null;
        [SerializeField]
        private float m_Duration = 0.5f;

        public void StartShine(float delay, Action onDone)
        {
            StopAllCoroutines();
            StartCoroutine(Sweep(delay, onDone));
        }

        private IEnumerator Sweep(float delay, Action onDone)
        {
            yield return new WaitForSeconds(delay);
            SetGleam(true);
            yield return new WaitForSeconds(m_Duration);
            SetGleam(false);

            if (onDone != null)
            {
                onDone();
            }
        }

        private void SetGleam(bool isShown)
        {
            if (m_Gleam != null)
            {
                m_Gleam.SetActive(isShown);
            }
        }
    }
}
