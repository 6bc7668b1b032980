using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Overworld
{
  /// <summary>
  /// The player's pony on the overworld: the player's character (its rig), facing left or right; walks to
  /// target positions at a speed, one frame at a time, facing the way it goes.
  /// </summary>
  public class PlayableCharacterController : MonoBehaviour
  {
    public event Action OnPonyMoved;
    public event Action OnPonyMoveEnd;
    public event Action OnMidDoorTransition;

    private GameObject m_Rig;
    private bool m_IsFacingLeft;

    private readonly List<Vector3> m_Path = new List<Vector3>();
    private float m_Speed;
    private bool m_HasMidPoint;

    /// <summary>
    /// Shows the character's rig (once), facing as saved, in the location.
    /// </summary>
    public void Initialize(eOverworldPlayerId playerId, bool isFacingLeft, Location location, EntityData.eEntityLifetime lifetime)
    {
      if (m_Rig == null && AvatarProgression.Instance.AvatarResource != null)
      {
        m_Rig = Instantiate(AvatarProgression.Instance.AvatarResource, transform);
      }
      Face(isFacingLeft);
    }

    /// <summary>
    /// Keeps where the pony stands, and which way it faces, in the location.
    /// </summary>
    public void SaveCharacterProgression(eLocationId locationId)
    {
      AvatarProgression.Instance.Location = locationId;
      AvatarProgression.Instance.Position = transform.position;
      AvatarProgression.Instance.IsFacingLeft = m_IsFacingLeft;
    }

    /// <summary>
    /// Walks straight to the target at speed units a second.
    /// </summary>
    public void MoveToSpeed(Vector3 target, float speed, bool isWalking)
    {
      StartPath(speed, false, target);
    }

    /// <summary>
    /// Walks from start to end, which is the middle of the door transition, then on to the door.
    /// </summary>
    public void MoveToDoor(Vector3 start, Vector3 end, Vector3 door, float speed)
    {
      transform.position = start;
      StartPath(speed, true, end, door);
    }

    public void Stop()
    {
      m_Path.Clear();
    }

    private void StartPath(float speed, bool hasMidPoint, params Vector3[] points)
    {
      m_Path.Clear();
      m_Path.AddRange(points);
      m_Speed = speed;
      m_HasMidPoint = hasMidPoint;
      if (points[0].x != transform.position.x)
      {
        Face(points[0].x < transform.position.x);
      }

      if (OnPonyMoved != null)
      {
        OnPonyMoved();
      }
    }

    private void Face(bool isFacingLeft)
    {
      m_IsFacingLeft = isFacingLeft;
      Vector3 scale = transform.localScale;
      scale.x = Mathf.Abs(scale.x) * (isFacingLeft ? -1f : 1f);
      transform.localScale = scale;
    }

    private void Update()
    {
      if (m_Path.Count == 0)
      {
        return;
      }

      transform.position = Vector3.MoveTowards(transform.position, m_Path[0], m_Speed * Time.deltaTime);

      if (transform.position == m_Path[0])
      {
        m_Path.RemoveAt(0);

        if (m_Path.Count > 0 && m_HasMidPoint && OnMidDoorTransition != null)
        {
          OnMidDoorTransition();
        }
        else if (m_Path.Count == 0 && OnPonyMoveEnd != null)
        {
          OnPonyMoveEnd();
        }
      }
    }
  }
}
