/*
 * Keeps the hint still at its position for one second per pass, standing for a press and hold.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.GUIControl
{
    /// <summary>
    /// A finger pressing and holding on a position.
    /// </summary>
    public class TapHoldHint : Hint
    {
        private const float HOLD_TIME = 1.0f;

        public void InitHint(string ID, Vector3 position, int numberRepetitions, float delay, Action onHintDone, string layer)
        {
            Init(ID, position, numberRepetitions, delay, onHintDone, layer);
        }

        protected override IEnumerator PlayOnce()
        {
            // Each pass only waits, so the hold lasts HOLD_TIME in scaled game time.
            yield return new WaitForSeconds(HOLD_TIME);
        }
    }
}
