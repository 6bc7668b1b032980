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

        /// <summary>
        /// What the player does once it arrives where it walks, kept so that a walk to another entity replaces it.
        /// </summary>
        private static Action s_OnArrived;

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
        /// The player walks along its walking line to the entity (rather than where it was going), then the entity
        /// acts.
        /// </summary>
        public void WalkPlayerTo()
        {
            PlayableCharacterController player = m_Location.Player;
            Vector3 target = player.transform.position;
            target.x = transform.position.x;

            player.Stop();
            player.OnPonyMoveEnd -= s_OnArrived;
            s_OnArrived = delegate
            {
                player.OnPonyMoveEnd -= s_OnArrived;
                OnPlayerArrived();
            };
            player.OnPonyMoveEnd += s_OnArrived;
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
