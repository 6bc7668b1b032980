using System;
using System.Collections.Generic;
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
