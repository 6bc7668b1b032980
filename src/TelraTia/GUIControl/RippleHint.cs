using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.GUIControl
{
    /// <summary>
    /// A ripple growing over a position, as a tap prompt.
    /// </summary>
    public class RippleHint : Hint
    {
        private const float RIPPLE_TIME = 0.5f;

        /// <summary>
        /// zDepth float.MinValue keeps the z of the position.
        /// </summary>
        public void InitHint(string ID, Vector3 position, int numberRepetitions, float delay, Action onHintDone, string layer, float zDepth)
        {
            if (zDepth != float.MinValue)
            {
                position.z = zDepth;
            }
            Init(ID, position, numberRepetitions, delay, onHintDone, layer);
        }

        protected override IEnumerator PlayOnce()
        {
            return Animate(RIPPLE_TIME, ratio => transform.localScale = Vector3.one * ratio);
        }
    }
}
