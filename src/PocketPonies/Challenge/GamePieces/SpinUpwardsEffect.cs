/*
 * Adds spinning to the upwards effect. Collect resets the local rotation to m_InitialRotation, and
 * each OnUpdate turns it further by m_AngularVelocity degrees per second, scaled by the frame's
 * deltaTime.
 */
using System;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    public class SpinUpwardsEffect : UpwardsEffect
    {
        [SerializeField]
        [Header("Rotation")]
        protected Vector3 m_AngularVelocity = Vector3.zero;
        protected Quaternion m_InitialRotation = Quaternion.identity;

        public override void Collect(Action oncollected)
        {
            base.Collect(oncollected);
            transform.localRotation = m_InitialRotation;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            transform.localRotation = transform.localRotation * Quaternion.Euler(m_AngularVelocity * Time.deltaTime);
        }
    }
}
