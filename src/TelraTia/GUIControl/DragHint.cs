/*
 * Moves the hint in a straight line from the start position to the end position over one second
 * per pass, repeated as Init sets up.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.GUIControl
{
    /// <summary>
    /// A finger dragging from a start position to an end position.
    /// </summary>
    public class DragHint : Hint
    {
        private const float DRAG_TIME = 1.0f;

        private Vector3 m_StartPosition;
        private Vector3 m_EndPosition;

        public void InitHint(string ID, Vector3 startPosition, Vector3 endPosition, int numberRepetitions, float delay, Action onHintDone, string layer)
        {
            Init(ID, startPosition, numberRepetitions, delay, onHintDone, layer);
            m_StartPosition = startPosition;
            m_EndPosition = endPosition;
        }

        protected override IEnumerator PlayOnce()
        {
            // Both ends are fixed at InitHint, so moving the targets later needs a new InitHint
            // call.
            return Animate(DRAG_TIME, ratio => transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, ratio));
        }
    }
}
