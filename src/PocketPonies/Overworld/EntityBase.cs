using System;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// An entity placed in a location (challenge, door, hidden item): the prefab instance that
    /// OverworldUtilities.CreateEntity makes from a template for each entity data. A tap on its button walks
    /// the player to it; once there, the entity does what it is for (OnPlayerArrived).
    /// </summary>
    public class EntityBase : MonoBehaviour
    {
        private const float WALK_SPEED = 600f;

        [SerializeField]
        protected UIButton m_Button;

        protected Location m_Location;

        public EntityData EntityData { get; private set; }

        /// <summary>
        /// Joins the entity to its data and its location (whose player walks to it).
        /// </summary>
        public virtual void Initialize(EntityData data, Location location)
        {
            m_Location = location;
            EntityData = data;
            m_Button.ButtonFiredResponse += OnButtonFired;
        }

        /// <summary>
        /// Drops the touch pressing the entity, so that its release does not send the player.
        /// </summary>
        public void CancelTouches()
        {
            m_Button.CancelButton();
        }

        /// <summary>
        /// The player walks along its walking line to the entity, then the entity acts.
        /// </summary>
        public void WalkPlayerTo()
        {
            PlayableCharacterController player = m_Location.Player;
            Vector3 target = player.transform.position;
            target.x = transform.position.x;

            Action onArrived = null;
            onArrived = delegate
            {
                player.OnPonyMoveEnd -= onArrived;
                OnPlayerArrived();
            };
            player.Stop();
            player.OnPonyMoveEnd += onArrived;
            player.MoveToSpeed(target, WALK_SPEED, true);
        }

        protected virtual void OnPlayerArrived()
        {
        }

        private void OnButtonFired()
        {
            WalkPlayerTo();
        }

        protected virtual void OnDestroy()
        {
            if (m_Button != null)
            {
                m_Button.ButtonFiredResponse -= OnButtonFired;
            }
        }
    }
}
