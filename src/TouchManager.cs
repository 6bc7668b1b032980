using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's touch input: each frame the device touches go to the registered handlers (began, moved,
/// ended); while IsHandlingTouches is false, touches are ignored. Cancelled touches are told to no
/// handler until they end. While some handlers are allowed (a tutorial's), only they are told. A
/// handler whose touchable is destroyed is told no more; one registered while a touch is told (a view
/// opened by a tap) is told from the next touch on.
/// </summary>
public class TouchManager : SingletonComponent<TouchManager>
{
  private List<TouchHandler> m_Handlers = new List<TouchHandler>();
  private HashSet<int> m_CancelledTouches = new HashSet<int>();
  private List<TouchHandler> m_AllowableTouches = new List<TouchHandler>();

  public bool IsHandlingTouches { get; set; } = true;

  public void Register(TouchHandler handler)
  {
    m_Handlers.Add(handler);
  }

  /// <summary>
  /// From now on only the allowed handlers are told of touches.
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
    if (!IsHandlingTouches)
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
      foreach (TouchHandler handler in m_Handlers.ToArray())
      {
        if (m_AllowableTouches.Count > 0 && !m_AllowableTouches.Contains(handler))
        {
          continue;
        }
        if (touch.phase == TouchPhase.Began)
        {
          handler.Touchable.OnTouchBegan(evt);
        }
        else if (touch.phase == TouchPhase.Moved)
        {
          handler.Touchable.OnTouchMoved(evt);
        }
        else if (touch.phase == TouchPhase.Ended)
        {
          handler.Touchable.OnTouchEnded(evt);
        }
      }
    }
  }
}
