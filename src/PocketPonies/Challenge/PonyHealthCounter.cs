/*
 * Shows a signed number over a pony for a set time. Show writes the text and colour, turns the
 * text object on and starts the countdown. Update counts down each frame and hides the text when
 * the time reaches zero. Initialize must run first so the text starts hidden with no time left.
 */
using TMPro;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The number that pops up over a pony when its health changes, in the colour of what changed it.
    /// </summary>
    public class PonyHealthCounter : MonoBehaviour
    {
        private const string GAIN_FORMAT = "+{0}";
        private const string LOSS_FORMAT = "-{0}";

        [SerializeField]
        private TextMeshPro m_Counter = null;
        [SerializeField]
        private float m_ShowTime = 1.0f;

        private float m_TimeLeft;

        public void Initialize()
        {
            m_TimeLeft = 0.0f;
            m_Counter.gameObject.SetActive(false);
        }

        public void Show(eElementId elementId, int amount, bool isLoss)
        {
            // Mathf.Abs drops the amount's own sign, so only isLoss decides it: Show(e, -5, true)
            // and Show(e, 5, true) both read "-5".
            m_Counter.SetText(string.Format(isLoss ? LOSS_FORMAT : GAIN_FORMAT, Mathf.Abs(amount)));
            // An element with no colour entry keeps whatever colour the text last had.
            if (eElementId.TEXT_COLOURS.ContainsKey(elementId))
            {
                m_Counter.color = eElementId.TEXT_COLOURS[elementId];
            }
            m_Counter.gameObject.SetActive(true);
            // A second Show before the time runs out restarts the full time rather than adding to
            // it.
            m_TimeLeft = m_ShowTime;
        }

        private void Update()
        {
            if (m_TimeLeft > 0.0f)
            {
                m_TimeLeft -= Time.deltaTime;
                // The countdown only runs while time is left, so the hide happens once per Show.
                if (m_TimeLeft <= 0.0f)
                {
                    m_Counter.gameObject.SetActive(false);
                }
            }
        }
    }
}
