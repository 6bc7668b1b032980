using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A door to another location. It opens once its requirements are met (its reveal plays once, the first
    /// time the location shows it open); the player reaching an open door reloads the overworld at the
    /// location it leads to, through the door transition.
    /// </summary>
    public class DoorEntity : EntityBase
    {
        private const string DOOR_ID_FORMAT = "{0}_TO_{1}";

        [SerializeField]
        private TimelineAnimationStarter m_RevealTimeline;

        public DoorEntityData Data { get { return (DoorEntityData)EntityData; } }

        /// <summary>
        /// Plays the door's reveal when it is open and its reveal was not yet seen, then calls onDone; false
        /// (nothing started) otherwise.
        /// </summary>
        public bool PlayDoorReveal(Action onDone)
        {
            string doorId = string.Format(DOOR_ID_FORMAT, m_Location.LocationData.LocationId, Data.NextLocationId);
            if (SaveManager.Instance.HasCompletedDoorReveal(doorId) || !Data.AreRequirementsMet())
            {
                return false;
            }

            m_RevealTimeline.Play(delegate
            {
                SaveManager.Instance.SaveDoorReveal(doorId, true);
                onDone();
            });
            return true;
        }

        protected override void OnPlayerArrived()
        {
            if (!Data.AreRequirementsMet())
            {
                return;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(FlowConstants.PARAMETER_LOCATION_ID, Data.NextLocationId);
            parameters.Add(FlowConstants.PARAMETER_DOOR_DATA, Data);
            FlowManager.Instance.TriggerAction(OverworldView.FLOW_ACTION_RELOAD, parameters);
        }
    }
}
