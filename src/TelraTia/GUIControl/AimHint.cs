/*
 * Moves the hint from the start position to the aiming guide's position over one second per pass,
 * turned to match the guide's rotation.
 */
using System;
using System.Collections;
using PocketPonies.Challenge;
using UnityEngine;

namespace TelraTia.GUIControl
{
    /// <summary>
    /// A finger aiming from a start position along the aiming guide, taking its position and angle.
    /// </summary>
    public class AimHint : Hint
    {
        private const float AIM_TIME = 1.0f;

        private Vector3 m_AimStartPosition;
        private AimingGuide m_AimingGuide;

        public void InitHint(string ID, Vector3 aimStartPos, AimingGuide aimingGuide, int numberRepetitions, float delay, Action onHintDone, string layer)
        {
            Init(ID, aimStartPos, numberRepetitions, delay, onHintDone, layer);
            m_AimStartPosition = aimStartPos;
            m_AimingGuide = aimingGuide;
        }

        protected override IEnumerator PlayOnce()
        {
            // Rotation is copied once per pass, so turning the guide mid-pass shows only on the
            // next pass.
            transform.rotation = m_AimingGuide.transform.rotation;
            // The guide's position is read each time Animate calls the lambda, so the finger
            // follows a guide that moves.
            return Animate(AIM_TIME, ratio => transform.position = Vector3.Lerp(m_AimStartPosition, m_AimingGuide.transform.position, ratio));
        }
    }
}
