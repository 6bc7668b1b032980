using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's touch input: each frame the device touches go to the registered handlers (began, moved,
/// ended); while IsHandlingTouches is false, touches are ignored.
/// </summary>
public class TouchManager : SingletonComponent<TouchManager>
{
  private List<TouchHandler> m_Handlers = new List<TouchHandler>();

  public bool IsHandlingTouches { get; set; } = true;

  public void Register(TouchHandler handler)
  {
    m_Handlers.Add(handler);
  }

  private void Update()
  {
    if (!IsHandlingTouches)
    {
      return;
    }

    foreach (Touch touch in Input.touches)
    {
      TouchEvent evt = new TouchEvent { position = touch.position, deltaPosition = touch.deltaPosition };
      foreach (TouchHandler handler in m_Handlers)
      {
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
