/*
 * Defines an attack action and its saved settings. DoAction fires the attack events, then starts a
 * timer; ActionUpdate returns true until that timer finishes, at which point the shake is turned
 * off. AttackData records whether the attack hits a single target and whether it picks the closest
 * one, and saves both as bool strings in a Hashtable.
 */
using System;
using System.Collections;
using UnityEngine;
using PocketPonies.Matching;

namespace PocketPonies.Challenge.GamePieces
{
    public class Attack : Attack<AttackData>
    {
    }

    public class Attack<T> : DamageableAction<T> where T : AttackData
    {
        /// <summary>
        /// Seconds the action stays busy after DoAction; subclasses can override the 0.5 default.
        /// </summary>
        protected virtual float AttackTime { get { return 0.5f; } }
        Timer m_AttackTimer = new Timer(0.0f, false);

        #region GamePieceAction Overrides
        public override void DoAction()
        {
            base.DoAction();

            FireAttackEvents();
            
            m_AttackTimer.m_OnDone = OnAttackTimerDone;
            m_AttackTimer.Start(AttackTime);
        }

        public override bool ActionUpdate()
        {
            m_AttackTimer.Update();
            // True only while the timer is running, so the action counts as busy until AttackTime
            // has elapsed.
            return m_AttackTimer.IsStarted && !m_AttackTimer.IsDone;
        }
        #endregion

        #region Methods
        protected virtual void FireAttackEvents()
        {
            // Nothing is fired when the owner has no damage data or its FrontLinePower is zero or
            // less. OnAttackTimerDone still sends the shake-off event in that case.
            if (m_DamageData != null && m_DamageData.FrontLinePower > 0)
            {
                GameEvents.Fire(GameEvent.ActionAttackPonies, m_Owner, new object[] { Data.AttackSingleTarget, Data.AttackClosestTarget, m_DamageData.FrontLinePower });
                GameEvents.Fire(GameEvent.TriggerEffectOnGamePiece, m_Owner, new object[] { typeof(ShakeEffect), true });
            }
        }

        protected virtual void OnAttackTimerDone()
        {
            GameEvents.Fire(GameEvent.TriggerEffectOnGamePiece, m_Owner, new object[] { typeof(ShakeEffect), false });
        }
        #endregion
    }

    [System.Serializable]
    public class AttackData : GamePieceActionData
    {
        #region Constants
        private const string SAVE_KEY_ATTACK_SINGLE_TARGETS = "AttackSingleTarget";
        private const string SAVE_KEY_ATTACK_CLOSEST_TARGETS = "AttackClosestTarget";
        #endregion

        #region Properties
        public bool AttackSingleTarget { get { return m_AttacksSingleTarget; } }
        public bool AttackClosestTarget { get { return m_AttackClosestTarget; } }
        #endregion

        #region Inspector Values
        [SerializeField]
        bool m_AttacksSingleTarget = true;
        [SerializeField]
        bool m_AttackClosestTarget = true;
        #endregion

        #region Base Overrides
        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();
            if (hashtable != null)
            {
                // Values are stored as the text "True" or "False", which Deserialize parses back.
                hashtable.Add(SAVE_KEY_ATTACK_SINGLE_TARGETS, m_AttacksSingleTarget.ToString());
            }
            if (hashtable != null)
            {
                hashtable.Add(SAVE_KEY_ATTACK_CLOSEST_TARGETS, m_AttackClosestTarget.ToString());
            }

            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            base.Deserialize(hashtable, serializationVersion);
            if (hashtable != null)
            {
                if (hashtable.ContainsKey(SAVE_KEY_ATTACK_SINGLE_TARGETS))
                {
                    // bool.TryParse sets the field to false when the stored text is not a bool.
                    bool.TryParse(hashtable[SAVE_KEY_ATTACK_SINGLE_TARGETS].ToString(), out m_AttacksSingleTarget);
                }

                // The closest-target flag is read only for single-target attacks; otherwise it is
                // forced to false, whatever was saved.
                if (m_AttacksSingleTarget)
                {
                    if (hashtable.ContainsKey(SAVE_KEY_ATTACK_CLOSEST_TARGETS))
                    {
                        bool.TryParse(hashtable[SAVE_KEY_ATTACK_CLOSEST_TARGETS].ToString(), out m_AttackClosestTarget);
                    }
                }
                else
                {
                    m_AttackClosestTarget = false;
                }
            }
        }
        #endregion
    }
}
