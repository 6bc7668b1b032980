using System;
using UnityEngine;

namespace PocketPonies.Overworld
{
  /// <summary>
  /// A door of a location: where the pony walks and where the circle transition closes when it goes through.
  /// </summary>
  [Serializable]
  public class DoorEntityData : EntityData
  {
    [SerializeField]
    private Vector3 m_CircleTransitionOrigin;
    [SerializeField]
    private bool m_WalkOffScreenBeforeCircleTransition;
    [SerializeField]
    private Vector3 m_TransitionStartTargetPosition;
    [SerializeField]
    private Vector3 m_TransitionEndTargetPosition;

    public Vector3 CircleTransitionOrigin { get { return m_CircleTransitionOrigin; } }
    public bool WalkOffScreenBeforeCircleTransition { get { return m_WalkOffScreenBeforeCircleTransition; } }
    public Vector3 TransitionStartTargetPosition { get { return m_TransitionStartTargetPosition; } }
    public Vector3 TransitionEndTargetPosition { get { return m_TransitionEndTargetPosition; } }
  }
}
