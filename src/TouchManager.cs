using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's touch input: each frame the device touches go to the registered handlers; while
/// IsHandlingTouches is false, touches are ignored, but for the allowed handlers if any. A touch's beginning is offered to the handlers
/// nearest the camera first (their touchable's z); each that takes it (OnTouchBegan answers true) is
/// told its moves and end, and one that takes it and swallows touches keeps it from those behind.
/// While the FTUX narrator panel shows and swallows touches, it takes each touch before any handler.
/// Cancelled touches are told to no handler until they end. While some handlers are allowed (a
/// tutorial's), only they are told. A handler whose touchable is destroyed is told no more; one
/// registered while a touch is told (a view opened by a tap) is told from the next touch on.
/// </summary>
public class TouchManager : SingletonComponent<TouchManager>
{
  private List<TouchHandler> m_Handlers = new List<TouchHandler>();
  private HashSet<int> m_CancelledTouches = new HashSet<int>();
  private List<TouchHandler> m_AllowableTouches = new List<TouchHandler>();
  private Dictionary<int, List<TouchHandler>> m_TouchTakers = new Dictionary<int, List<TouchHandler>>();

  public bool IsHandlingTouches { get; set; } = true;

  public void Register(TouchHandler handler)
  {
    m_Handlers.Add(handler);
  }

  /// <summary>
  /// From now on only the allowed handlers are told of touches, even while touches are off.
  /// </summary>
  public void AddToAllowableTouches(TouchHandler handler)
  {
    m_AllowableTouches.Add(handler);
  }

  public void RemoveFromAllowableTouches(TouchHandler handler)
  {
    m_AllowableTouches.Remove(handler);
  }

  /// <summary>
  /// Every handler is told of touches again.
  /// </summary>
  public void ClearAllowableTouches()
  {
    m_AllowableTouches.Clear();
  }

  /// <summary>
  /// Drops the touches in progress: their moves and end reach no handler.
  /// </summary>
  public void CancelAllTouches()
  {
    foreach (Touch touch in Input.touches)
    {
      m_CancelledTouches.Add(touch.fingerId);
    }
  }

  private void Update()
  {
    if (!IsHandlingTouches && m_AllowableTouches.Count == 0)
    {
      return;
    }

    m_Handlers.RemoveAll(handler => handler.Touchable is Object touchable && touchable == null);
    foreach (Touch touch in Input.touches)
    {
      if (m_CancelledTouches.Contains(touch.fingerId))
      {
        if (touch.phase == TouchPhase.Ended)
        {
          m_CancelledTouches.Remove(touch.fingerId);
        }
        continue;
      }

      TouchEvent evt = new TouchEvent { position = touch.position, deltaPosition = touch.deltaPosition };
      if (touch.phase == TouchPhase.Began)
      {
        m_TouchTakers[touch.fingerId] = Take(evt);
        continue;
      }

      List<TouchHandler> takers;
      if (!m_TouchTakers.TryGetValue(touch.fingerId, out takers))
      {
        continue;
      }
      foreach (TouchHandler handler in takers)
      {
        if (!m_Handlers.Contains(handler) || !IsAllowed(handler))
        {
          continue;
        }
        if (touch.phase == TouchPhase.Moved)
        {
          handler.Touchable.OnTouchMoved(evt);
        }
        else if (touch.phase == TouchPhase.Ended)
        {
          handler.Touchable.OnTouchEnded(evt);
        }
      }
      if (touch.phase == TouchPhase.Ended)
      {
        m_TouchTakers.Remove(touch.fingerId);
      }
    }
  }

  /// <summary>
  /// The handlers that take a touch's beginning, offered it nearest the camera first until one that
  /// swallows touches takes it; none while the FTUX panel swallows it.
  /// </summary>
  private List<TouchHandler> Take(TouchEvent evt)
  {
    List<TouchHandler> takers = new List<TouchHandler>();
    if (!SingletonComponent<VisualFtuxManager>.IsInstanceNull && VisualFtuxManager.Instance.IsSwallowingTouches)
    {
      return takers;
    }
    foreach (TouchHandler handler in m_Handlers.OrderBy(Depth).ToArray())
    {
      if (IsAllowed(handler) && handler.Touchable.OnTouchBegan(evt))
      {
        takers.Add(handler);
        if (handler.m_SwallowsTouches)
        {
          break;
        }
      }
    }
    return takers;
  }

  private bool IsAllowed(TouchHandler handler)
  {
    return m_AllowableTouches.Count == 0 || m_AllowableTouches.Contains(handler);
  }

  /// <summary>
  /// How far the handler's touchable lies from the camera, which looks along z.
  /// </summary>
  private static float Depth(TouchHandler handler)
  {
    Component touchable = handler.Touchable as Component;
    return touchable == null ? 0f : touchable.transform.position.z;
  }
}
