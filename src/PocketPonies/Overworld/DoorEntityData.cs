using System;
using System.Collections;
using System.Collections.Generic;
using PocketPonies.Utilities;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.Overworld
{
  /// <summary>
  /// A door of a location: the location it leads to, the missions that open it, where the pony walks and
  /// where the circle transition closes when it goes through. An edge door lies at the side of the location.
  /// </summary>
  [Serializable]
  public class DoorEntityData : EntityData
  {
    private const string KEY_NEXT_LOCATION_ID = "NextLocationId";
    private const string KEY_REQUIRED_MISSION_IDS = "RequiredMissionIds";
    private const string KEY_IS_LOCATION_EDGE_DOOR = "IsLocationEdgeDoor";
    private const string KEY_IS_FACING_LEFT = "IsFacingLeft";
    private const string KEY_CIRCLE_TRANSITION_ORIGIN = "CircleTransitionOrigin";
    private const string KEY_WALK_OFF_SCREEN_BEFORE_CIRCLE_TRANSITION = "WalkOffScreenBeforeCircleTransition";
    private const string KEY_TRANSITION_START_TARGET_POSITION = "TransitionStartTargetPosition";
    private const string KEY_TRANSITION_END_TARGET_POSITION = "TransitionEndTargetPosition";

    [SerializeField]
    private string m_NextLocationId;
    [SerializeField]
    private List<string> m_RequiredMissionIds = new List<string>();
    [SerializeField]
    private bool m_IsLocationEdgeDoor;
    [SerializeField]
    private bool m_IsFacingLeft;
    [SerializeField]
    private Vector3 m_CircleTransitionOrigin;
    [SerializeField]
    private bool m_WalkOffScreenBeforeCircleTransition;
    [SerializeField]
    private Vector3 m_TransitionStartTargetPosition;
    [SerializeField]
    private Vector3 m_TransitionEndTargetPosition;

    /// <summary>
    /// Reads the door from its location's data: each field under its name, a position as "x,y,z"; one left out
    /// keeps its default (no required missions: open from the start).
    /// </summary>
    public DoorEntityData(Hashtable table) : base(table)
    {
      table.TryGetValue(KEY_NEXT_LOCATION_ID, ref m_NextLocationId);
      ArrayList missionIds = table[KEY_REQUIRED_MISSION_IDS] as ArrayList;
      if (missionIds != null)
      {
        foreach (object missionId in missionIds)
        {
          m_RequiredMissionIds.Add(missionId.ToString());
        }
      }
      table.TryGetValue(KEY_IS_LOCATION_EDGE_DOOR, ref m_IsLocationEdgeDoor);
      table.TryGetValue(KEY_IS_FACING_LEFT, ref m_IsFacingLeft);
      table.TryGetValue(KEY_WALK_OFF_SCREEN_BEFORE_CIRCLE_TRANSITION, ref m_WalkOffScreenBeforeCircleTransition);
      m_CircleTransitionOrigin = SaveUtilities.ParseVector3(table[KEY_CIRCLE_TRANSITION_ORIGIN] as string, Vector3.zero);
      m_TransitionStartTargetPosition = SaveUtilities.ParseVector3(table[KEY_TRANSITION_START_TARGET_POSITION] as string, Vector3.zero);
      m_TransitionEndTargetPosition = SaveUtilities.ParseVector3(table[KEY_TRANSITION_END_TARGET_POSITION] as string, Vector3.zero);
    }

    public string NextLocationId { get { return m_NextLocationId; } }
    public bool IsLocationEdgeDoor { get { return m_IsLocationEdgeDoor; } }
    /// <summary>
    /// Which way the pony faces once it has come through the door.
    /// </summary>
    public bool IsFacingLeft { get { return m_IsFacingLeft; } }
    public Vector3 CircleTransitionOrigin { get { return m_CircleTransitionOrigin; } }
    public bool WalkOffScreenBeforeCircleTransition { get { return m_WalkOffScreenBeforeCircleTransition; } }
    public Vector3 TransitionStartTargetPosition { get { return m_TransitionStartTargetPosition; } }
    public Vector3 TransitionEndTargetPosition { get { return m_TransitionEndTargetPosition; } }

    /// <summary>
    /// The door is open once every mission it requires is completed.
    /// </summary>
    public bool AreRequirementsMet()
    {
      return m_RequiredMissionIds.TrueForAll(missionId => MissionProgressionManager.Instance.GetMissionProgression(missionId).IsCompleted);
    }
  }
}
