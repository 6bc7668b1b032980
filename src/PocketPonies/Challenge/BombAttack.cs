using System;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.VFX;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A bomb's blast reaching one pony after its delay: the pony takes the bomb's front-line power. It is
    /// updated by its owner until done.
    /// </summary>
    public class BombAttack
    {
        private float m_TimeLeft;
        private PonyController m_Pony;
        private Bomb m_Bomb;
        private Action<BombAttack> m_OnDone;

        public BombAttack(float delay, PonyController pony, Bomb bomb, Action<BombAttack> onDone)
        {
            m_TimeLeft = delay;
            m_Pony = pony;
            m_Bomb = bomb;
            m_OnDone = onDone;
        }

        public void Update()
        {
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0.0f)
            {
                m_Pony.Damage(m_Bomb.ElementId, m_Bomb.DamageableData.FrontLinePower, PonyVFXController.ePonyVFX.DAMAGE);
                m_OnDone(this);
            }
        }
    }
}
